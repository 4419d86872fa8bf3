/*
 * Holds a help link's title and path as two settable strings.
 */
namespace GardeNor.Frame.Plugin.Domain.Help
{
    public class LinkInformation
    {
        public string Title { get; set; }
        public string Path { get; set; }
    }
}
