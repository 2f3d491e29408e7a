using System.Windows;

namespace JPassword
{
    public partial class App : Application
    {
        void ApplicationStartup(object sender, StartupEventArgs e)
        {
            MainWindow mw = new MainWindow();
            // "--silent" as the first argument creates the main window without showing it.
            if (e.Args.Length == 0 || e.Args[0] != "--silent")
            {
                mw.Show();
            }
        }
    }
}
