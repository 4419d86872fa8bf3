/*
 * Answers the archive extractor's callbacks by asking the user through the engine's message
 * service. An error prompt's OK/Cancel answer becomes Ignore or Cancel, and an overwrite prompt's
 * Yes/No/Cancel answer becomes the matching overwrite result. When the service implements
 * IMessageService2, the overwrite prompt also shows an apply-to-all text and passes this
 * instance's key as the stored-result key.
 */
using System;
using _3S.CoDeSys.ProjectArchive;
using _3S.CoDeSys.Core;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.CoDeSys.Commissioning
{
    class ExtractProjectArchiveNotifyHandler : IExtractProjectArchiveNotifyHandler
    {
        /// <summary>
        /// The key is made once per handler instance in braces format, so every overwrite prompt
        /// from this instance shares one stored-result key, while another instance gets its own.
        /// </summary>
        private string _stStoredResultKey = Guid.NewGuid().ToString("B");

        public PromptErrorResult PromptError(string stItemOrFile, string stReason)
        {
            // The item fills placeholder {0} and the reason fills {1}; OK maps to Ignore and any
            // other answer maps to Cancel.
            return UserMessage.PromptWithCancel(string.Format(new Loc("Commissioning:CommissioningModel_ExtractProjectArchiveNotifyHandler_Prompt_Error").Text, stItemOrFile, stReason)) == PromptResult.OK ? PromptErrorResult.Ignore : PromptErrorResult.Cancel;
        }

        public PromptOverwriteResult PromptOverwrite(string stItemOrFile, string stAdditionalText)
        {
            // A non-null additional text resets the stored result for this handler's key before
            // prompting.
            if (stAdditionalText != null && SystemInstances.Engine.MessageService is IMessageService2)
            {
                ((IMessageService2)SystemInstances.Engine.MessageService).ResetStoredResult(_stStoredResultKey);
            }

            // Null is replaced only after the reset check above, so that check still sees the
            // caller's original null.
            if (stAdditionalText == null)
            {
                stAdditionalText = string.Empty;
            }

            PromptResult promptResult;
            if (SystemInstances.Engine.MessageService is IMessageService2)
            {
                // No is passed as the default result for both prompt variants.
                promptResult = ((IMessageService2)SystemInstances.Engine.MessageService).Prompt(
                    string.Format(new Loc("Commissioning:CommissioningModel_ExtractProjectArchiveNotifyHandler_Prompt_Overwrite").Text, stItemOrFile, stAdditionalText), PromptChoice.YesNoCancel, PromptResult.No, new Loc("Commissioning:CommissioningModel_ExtractProjectArchiveNotifyHandler_Apply_To_All").Text, _stStoredResultKey);
            }
            else
            {
                promptResult = SystemInstances.Engine.MessageService.Prompt(string.Format(new Loc("Commissioning:CommissioningModel_ExtractProjectArchiveNotifyHandler_Prompt_Overwrite").Text, stItemOrFile, stAdditionalText), PromptChoice.YesNoCancel, PromptResult.No);
            }

            // Cancel and Yes map directly, while No and any other prompt result become No.
            switch (promptResult)
            {
                case PromptResult.Cancel:
                    return PromptOverwriteResult.Cancel;
                case PromptResult.Yes:
                    return PromptOverwriteResult.Yes;
                default:
                    return PromptOverwriteResult.No;
            }
        }
    }
}
