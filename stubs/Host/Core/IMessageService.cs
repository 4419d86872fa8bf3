// Stand-in for the host's API: the message service the engine hands out (IMessageService and its
// later versions).
namespace _3S.CoDeSys.Core
{
    public interface IMessageService
    {
        void Error(string stMessage);
        void Warning(string stMessage);
        void Information(string stMessage);
        PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult);
        PromptResult Prompt(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection);
    }

    public interface IMessageService2 : IMessageService
    {
        PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey);
        void ResetStoredResult(string stStoredResultKey);
    }

    public interface IMessageService3 : IMessageService2
    {
        void Error(string stMessage, string stMessageKey, params object[] messageArguments);
        void Warning(string stMessage, string stMessageKey, params object[] messageArguments);
        void Information(string stMessage, string stMessageKey, params object[] messageArguments);
        PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey, params object[] messageArguments);
        PromptResult Prompt(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, string stMessageKey, params object[] messageArguments);
        PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, string stMessageKey, params object[] messageArguments);
    }

    public interface IMessageService4 : IMessageService3
    {
        int MultipleChoicePrompt(string stMessage, string[] options, int nInitialSelection, bool bCancellable, string stMessageKey, params object[] messageArguments);
    }
}
