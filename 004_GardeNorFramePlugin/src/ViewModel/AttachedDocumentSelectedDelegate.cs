/*
 * Callback reporting that a document, given by numeric id, was selected or deselected.
 */
namespace GardeNor.Frame.Plugin.ViewModel
{
    public delegate void AttachedDocumentSelectedDelegate(int documentId, bool isSelected);
}
