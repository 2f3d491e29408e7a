using System.Windows;

namespace JPassword
{
    public partial class App : Application
    {
        void ApplicationStartup(object sender, StartupEventArgs e)
        {
            MainWindow mw = new MainWindow();
            // "--silent" as the first argument, as the startup shortcut gives it, loads the main
            // window and its tray icon, then sends the window to the tray.
            if (e.Args.Length > 0 && e.Args[0] == "--silent")
            {
                mw.Loaded += (s, a) => mw.WindowHide();
            }
            mw.Show();
        }
    }
}
