/*
 * Gives each network type a fixed WPF color together with a matching brush of the same named
 * color, for drawing connections. The fields are public, static and not readonly, so any
 * assignment changes the color for all users.
 */
using System.Windows.Media;

namespace GardeNor.Frame.Plugin.Domain.Configuration {
    public  class NetworkColorCoding {
        public static Color CANopenColor = Colors.Purple;
        public static Color SerialLineColor = Colors.Black;
        public static Color EthernetColor = Colors.Blue;
        public static Color AsiConnectionColor = Colors.Gold;
        public static Color ProfibusColor = Colors.YellowGreen;
        public static Color USBColor = Colors.SandyBrown;
        public static Color UnknownPortManagerColor = Colors.DarkGray;

        /// <summary>
        /// Each brush must stay in step with its Color field above. If one is changed alone, the
        /// two will disagree.
        /// </summary>
        public static Brush CANopenColorBrush = Brushes.Purple;
        public static Brush SerialLineColorBrush = Brushes.Black;
        public static Brush EthernetColorBrush = Brushes.Blue;
        public static Brush AsiConnectionColorBrush = Brushes.Gold;
        public static Brush ProfibusColorBrush = Brushes.YellowGreen;
        public static Brush UnknownPortManagerColorBrush = Brushes.DarkGray;
        public static Brush USBColorBrush = Brushes.SandyBrown;
    }
}
