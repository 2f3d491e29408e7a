using JPassword.Core;
using MahApps.Metro.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace JPassword
{
    public partial class OneDriveLogin : MetroWindow
    {
        string start;
        string end;
        Action<OneDriveAuthResult> action;
        OneDrive drive;
        public OneDriveLogin(OneDrive drive, string start, string end, Action<OneDriveAuthResult> action)
        {
            this.start = start;
            this.end = end;
            this.action = action;
            this.drive = drive;

            InitializeComponent();
        }

        public void Browser()
        {
            browser.Navigate(start);
        }

        private void browserNavigated(object sender, NavigationEventArgs e)
        {
            // Contains, not equality, so the redirect matches with its query string; the callback
            // receives the full URI.
            if (e.Uri.ToString().Contains(end))
            {
                action(new OneDriveAuthResult(e.Uri));
                Close();
            }
        }

        /// <summary>
        /// Closing here without having reached the end URI, or before any page loaded, counts as a
        /// failed sign-in. This also runs after the Close above, but Source then holds the end URI.
        /// </summary>
        private void windowClosing(object sender, CancelEventArgs e)
        {
            if (browser.Source == null || !browser.Source.ToString().Contains(end))
            {
                drive.OnErrorLogin();
            }
        }
    }
}
