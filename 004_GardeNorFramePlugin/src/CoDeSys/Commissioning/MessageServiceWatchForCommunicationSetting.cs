/*
 * Wraps another IMessageService4 and forwards every call to it unchanged, with one exception: the
 * three-argument prompt with OK/Cancel choice. When that prompt's text exactly matches a known
 * invalid-communication-parameter message, the wrapper still shows it through the inner service.
 * If the user picks OK, it runs the supplied action. In both cases it reports Cancel to the
 * caller, so the caller's operation stops and the supplied action takes over the user's request to
 * fix the settings.
 */
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using System;

namespace GardeNor.Frame.Plugin.CoDeSys.Commissioning
{
    internal class MessageServiceWatchForCommunicationSetting : IMessageService4
    {
        /// <summary>
        /// The inner service that receives every call; the constructor does not check it for null.
        /// </summary>
        private IMessageService4 messageService;
        /// <summary>
        /// Invoked only when a matching communication-error prompt is answered with OK.
        /// </summary>
        private Action invalidCommunicationSettingsDelegate;

        /// <summary>
        /// Matching is exact and case-sensitive, so a message that differs in any character,
        /// including the \r\n line break or the quote characters, is not recognised and passes
        /// through unchanged.
        /// </summary>
        private static readonly string[] invalidCommunicationSettingsMessages = new string[6] 
            { 
              "Invalid communication parameters for the device.\r\nPlease go to the device dialog and fix the communication settings.",
              "Ungültige Kommunikationsparameter für das Gerät.\r\nBitte korrigieren Sie die Kommunikationseinstellungen im Geräteeditor.", 
              "Parámetro de comunicación no válido para el dispositivo.\r\nPor favor corrija la configuración de comunicación en el editor de dispositivo.", 
              "Paramètres de communication non valides pour l‘appareil.\r\nVeuillez corriger les paramètres de communication dans l’éditeur d‘appareil.",
              "Parametri di comunicazione non validi per il dispositivo.\r\nCorreggere le impostazioni di comunicazione nell’editor del dispositivo.", 
              "无效的设备通讯参数。\r\n请打开设备对话框修改通讯设置。"
            };

        /// <summary>
        /// Returns true on the first exact match; a null message never matches because Equals with
        /// null is false.
        /// </summary>
        private bool IsCommunicationErrorText(string message)
        {
            foreach (var item in invalidCommunicationSettingsMessages)
            {
                if (item.Equals(message))
                    return true;
            }
            return false;
        }

        public MessageServiceWatchForCommunicationSetting(IMessageService4 service, Action invalidCommunicationSettingsDelegate)
        {
            this.messageService = service;
            this.invalidCommunicationSettingsDelegate = invalidCommunicationSettingsDelegate;
        }  

        public void Error(string stMessage)
        {
            this.messageService.Error(stMessage);
        }

        public void Warning(string stMessage)
        {
            this.messageService.Warning(stMessage);
        }

        public void Information(string stMessage)
        {
            this.messageService.Information(stMessage);
        }

        public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult)
        {
            // Only the plain OKCancel overload is checked; other choices and the keyed or
            // stored-result overloads below are forwarded even when their text matches.
            if (choice == PromptChoice.OKCancel && IsCommunicationErrorText(stMessage))
            {
                // The dialog is still shown by the inner service, so the user sees the original
                // message before the action runs.
                if (this.messageService.Prompt(stMessage, choice, defaultResult) == PromptResult.OK)
                {
                    this.invalidCommunicationSettingsDelegate.Invoke();
                }
                // Cancel is returned even after OK, so the caller never continues with the invalid
                // settings itself.
                return PromptResult.Cancel;
            }

            return this.messageService.Prompt(stMessage, choice, defaultResult);
        }

        public PromptResult Prompt(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection)
        {
            return this.messageService.Prompt(stMessage, items, choice, defaultResult, out selection);
        }

        /// <summary>
        /// Stored-result prompts go through the IMessageService2 view of the inner service, without
        /// the communication-text check.
        /// </summary>
        public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey)
        {
            return ((IMessageService2)this.messageService).Prompt(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey);
        }

        public void ResetStoredResult(string stStoredResultKey)
        {
            this.messageService.ResetStoredResult(stStoredResultKey);
        }

        public void Error(string stMessage, string stMessageKey, params object[] messageArguments)
        {
            this.messageService.Error(stMessage, stMessageKey, messageArguments);
        }

        public void Warning(string stMessage, string stMessageKey, params object[] messageArguments)
        {
            this.messageService.Warning(stMessage, stMessageKey, messageArguments);
        }

        public void Information(string stMessage, string stMessageKey, params object[] messageArguments)
        {
            this.messageService.Information(stMessage, stMessageKey, messageArguments);
        }

        /// <summary>
        /// Prompts carrying a message key are forwarded without inspection, even with OKCancel
        /// choice.
        /// </summary>
        public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey, params object[] messageArguments)
        {
            return this.messageService.Prompt(stMessage, choice, defaultResult, stMessageKey, messageArguments);
        }

        public PromptResult Prompt(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, string stMessageKey, params object[] messageArguments)
        {
            return this.messageService.Prompt(stMessage, items, choice, defaultResult, out selection, stMessageKey, messageArguments);
        }

        public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, string stMessageKey, params object[] messageArguments)
        {
            return this.messageService.Prompt(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey, stMessageKey, messageArguments);
        }

        // The rest is for IMessageService4 support for better help for selection lists.
        
        public int MultipleChoicePrompt(string stMessage, string[] options, int nInitialSelection, bool bCancellable, string stMessageKey, params object[] messageArguments)
        {
            // Forwards the IMessageService4 multiple-choice prompt unchanged, returning whatever
            // index the inner service reports.
            return this.messageService.MultipleChoicePrompt(stMessage, options, nInitialSelection, bCancellable, stMessageKey, messageArguments);
        }
    }
}
