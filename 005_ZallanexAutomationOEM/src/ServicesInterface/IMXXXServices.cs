// Part of the maker's library Zallanex.Automation.OEM.ServicesInterface.
namespace Zallanex.Automation.OEM.ServicesInterface
{
    /// <summary>A service plug-in: the loader calls Init at start and InitAfterUI once the user interface exists.</summary>
    public interface IMXXXServices
    {
        void Init();

        void InitAfterUI();
    }
}
