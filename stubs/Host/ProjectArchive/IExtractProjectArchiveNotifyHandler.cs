// Stand-in for the host's API: asks the user what to do when extracting an archive fails or would
// overwrite a file.
namespace _3S.CoDeSys.ProjectArchive
{
    public enum PromptErrorResult { Ignore, Cancel }

    public enum PromptOverwriteResult { Yes, No, Cancel }

    public interface IExtractProjectArchiveNotifyHandler
    {
        PromptErrorResult PromptError(string stItemOrFile, string stReason);
        PromptOverwriteResult PromptOverwrite(string stItemOrFile, string stAdditionalText);
    }
}
