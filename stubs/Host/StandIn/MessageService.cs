// Stand-in for the host's API: the host shows messages in a box; here they go to the error
// output and are kept, in order. A prompt takes the answer stored under its key, else the next
// queued answer (the user's click), else the default.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core;

namespace _3S.CoDeSys.StandIn
{
    public class MessageService : IMessageService4
    {
        private readonly Dictionary<string, PromptResult> _storedResults = new Dictionary<string, PromptResult>();

        public List<string> Errors { get; } = new List<string>();

        /// <summary>Every message and prompt shown, as "Kind: text".</summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>Answers the next prompts take, first in first out.</summary>
        public Queue<PromptResult> Answers { get; } = new Queue<PromptResult>();

        /// <summary>Options the next multiple-choice prompts take (an index, or -1 for cancel), first in first out.</summary>
        public Queue<int> Choices { get; } = new Queue<int>();

        private void Show(string kind, string message)
        {
            Messages.Add(kind + ": " + message);
            Console.Error.WriteLine(kind + ": " + message);
        }

        public void Error(string message)
        {
            Errors.Add(message);
            Show("Error", message);
        }

        public void Warning(string message) { Show("Warning", message); }

        public void Information(string message) { Show("Information", message); }

        public PromptResult Prompt(string message, PromptChoice choice, PromptResult defaultResult)
        {
            Show("Prompt", message);
            return Answers.Count > 0 ? Answers.Dequeue() : defaultResult;
        }

        public PromptResult Prompt(string message, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection)
        {
            // Every item comes back selected and the list is never shown, unlike the host's
            // prompt, where the user ticks the items.
            selection = new bool[items == null ? 0 : items.Length];
            for (int i = 0; i < selection.Length; i++)
                selection[i] = true;
            return Prompt(message, choice, defaultResult);
        }

        public PromptResult Prompt(string message, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey)
        {
            PromptResult result;
            if (stStoredResultKey != null && _storedResults.TryGetValue(stStoredResultKey, out result))
                return result;
            result = Prompt(message, choice, defaultResult);
            if (stStoredResultKey != null && result != PromptResult.Cancel)
                _storedResults[stStoredResultKey] = result;
            return result;
        }

        public void ResetStoredResult(string stStoredResultKey)
        {
            _storedResults.Remove(stStoredResultKey);
        }

        public void Error(string message, string stMessageKey, params object[] messageArguments) { Error(Format(message, messageArguments)); }

        public void Warning(string message, string stMessageKey, params object[] messageArguments) { Warning(Format(message, messageArguments)); }

        public void Information(string message, string stMessageKey, params object[] messageArguments) { Information(Format(message, messageArguments)); }

        public PromptResult Prompt(string message, PromptChoice choice, PromptResult defaultResult, string stMessageKey, params object[] messageArguments)
        {
            return Prompt(Format(message, messageArguments), choice, defaultResult);
        }

        public PromptResult Prompt(string message, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, string stMessageKey, params object[] messageArguments)
        {
            return Prompt(Format(message, messageArguments), items, choice, defaultResult, out selection);
        }

        public PromptResult Prompt(string message, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, string stMessageKey, params object[] messageArguments)
        {
            return Prompt(Format(message, messageArguments), choice, defaultResult, stStoreResultText, stStoredResultKey);
        }

        /// <summary>
        /// bCancellable is not checked here, so a queued -1 comes back as cancel even when the
        /// prompt was not meant to be cancellable.
        /// </summary>
        public int MultipleChoicePrompt(string message, string[] options, int nInitialSelection, bool bCancellable, string stMessageKey, params object[] messageArguments)
        {
            Show("Prompt", Format(message, messageArguments) + " [" + string.Join(" | ", options) + "]");
            return Choices.Count > 0 ? Choices.Dequeue() : nInitialSelection;
        }

        private static string Format(string message, object[] messageArguments)
        {
            return messageArguments == null || messageArguments.Length == 0 ? message : string.Format(message, messageArguments);
        }
    }
}
