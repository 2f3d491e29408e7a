// Stand-in for MahApps.Metro's ThemeManager: puts an accent colour and a light or dark base into
// the application's resources (AccentBrush, WindowBackgroundBrush, WindowTextBrush), which the
// stand-in windows and the program's views use. Not the real library.
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro
{
    public class Accent
    {
        internal Color Color;
    }

    public class AppTheme
    {
        internal Color Background;
        internal Color Text;
    }

    public static class ThemeManager
    {
        /// <summary>
        /// The accent of a WPF colour name, such as Red or SteelBlue.
        /// </summary>
        public static Accent GetAccent(string name)
        {
            return new Accent { Color = (Color)ColorConverter.ConvertFromString(name) };
        }

        /// <summary>
        /// "BaseDark" gives light text on a dark background; any other name the light base.
        /// </summary>
        public static AppTheme GetAppTheme(string name)
        {
            if (name == "BaseDark")
            {
                return new AppTheme { Background = Color.FromRgb(0x25, 0x25, 0x25), Text = Colors.White };
            }
            return new AppTheme { Background = Colors.White, Text = Colors.Black };
        }

        public static void ChangeAppStyle(Application app, Accent accent, AppTheme theme)
        {
            app.Resources["AccentBrush"] = new SolidColorBrush(accent.Color);
            app.Resources["WindowBackgroundBrush"] = new SolidColorBrush(theme.Background);
            app.Resources["WindowTextBrush"] = new SolidColorBrush(theme.Text);
        }
    }
}
