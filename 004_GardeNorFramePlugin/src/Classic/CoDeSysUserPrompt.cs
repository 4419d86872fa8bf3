/*
 * Passes user questions and notices to the host engine's message service, so callers get the
 * host's standard dialogs through one interface. Each prompt method returns the answer the service
 * reports. The OK/Cancel prompt passes PromptResult.Cancel to the service and the Yes/No/Cancel
 * prompt passes PromptResult.No. A multiple-choice prompt needs the extended message service
 * interface and returns whatever integer that service gives back.
 */
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;

namespace GardeNor.Frame.Plugin.Classic
{
    public class CoDeSysUserPrompt : ICoDeSysUserPrompt
    {
        public void PromptError(string message)
        {
            SystemInstances.Engine.MessageService.Error(message);
        }

        public PromptResult PromptWithCancel(string message)
        {
            return SystemInstances.Engine.MessageService.Prompt(message, PromptChoice.OKCancel, PromptResult.Cancel);
        }

        public PromptResult PromptYesNoCancel(string message)
        {
            return SystemInstances.Engine.MessageService.Prompt(message, PromptChoice.YesNoCancel, PromptResult.No);
        }

        public void PromptInformation(string message)
        {
            SystemInstances.Engine.MessageService.Information(message);
        }
        public void PromptWarning(string message)
        {
            SystemInstances.Engine.MessageService.Warning(message);
        }

        //Since the code is not shared enough to warrant a new interface, I've decided to put this here.
        public int PromptMultipleChoice(string message, string[] options)
        {
            // The as cast yields null when the service does not implement IMessageService4. In
            // that case no dialog is shown and 0 is returned, so callers cannot tell that case
            // from a real answer of 0.
            var multipleChoicePrompt = (SystemInstances.Engine.MessageService as IMessageService4);

            return multipleChoicePrompt != null ? multipleChoicePrompt.MultipleChoicePrompt(message, options, 0, true, null, new object[0]) : 0;
        }
    }
}
