/*
 * Launches an external application from a path, either normally or modally.
 */
namespace GardeNor.Frame.Plugin.Domain.MachineWorkflows
{
    public interface IExternalApplicationService
    {
        void OpenExternalApplication(string path);

        void OpenExternalApplicationModal(string path);
    }
}
