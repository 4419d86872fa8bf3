/*
 * Checks that a Loc built from a "dictionary:key" string yields the text for that key, and null
 * for an unknown key.
 */
using GardeNor.Frame.Plugin.Localisation;
using Xunit;

namespace Tests.Part004
{
    public class LocalisationTests
    {
        [Fact]
        public void LocResolvesDictionaryAndKeyThroughTheLanguageFiles()
        {
            Assert.Equal("Project Files", new Loc("Project:FileType_ProjectFiles").Text);
            Assert.Null(new Loc("Project:NoSuchKey").Text);
        }
    }
}
