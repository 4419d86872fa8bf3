// Stand-in for the host's API: answers and choices of a prompt.
namespace _3S.CoDeSys.Core
{
    public enum PromptResult { OK, Cancel, Yes, No }

    public enum PromptChoice { OK, OKCancel, YesNo, YesNoCancel }
}
