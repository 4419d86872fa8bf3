/*
 * Gives system colours as hexadecimal ARGB strings for binding.
 */
namespace GardeNor.Frame.Plugin.Controls.OpenOrCreateProject
{
    public class SystemColorsProvider
    {
        public string SystemColorControl()
        {
            // For an opaque F0F0F0, ToArgb's value formats as "#FFF0F0F0".
            return string.Format("#{0:X}", System.Drawing.SystemColors.Control.ToArgb());
        }

        public string SystemColorGrayText()
        {
            return string.Format("#{0:X}", System.Drawing.SystemColors.GrayText.ToArgb());
        }
    }
}
