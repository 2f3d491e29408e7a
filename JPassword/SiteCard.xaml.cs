/*
 * Shows one site as label–value rows: only its non-blank fields, plus its group and any custom
 * fields, with labels taken from localized resources. Selecting a row copies its value to the
 * clipboard. The edit button hands the site and group to the main window's editor and closes the
 * card.
 */
using MahApps.Metro.Controls;
using PasswordFormat;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace JPassword
{
    public partial class SiteCard : MetroWindow
    {
        MainWindow window;
        Group group;
        Site site;
        /// <summary>
        /// Label-to-value rows bound to the list. The keys must stay unique, since Add throws on a
        /// duplicate.
        /// </summary>
        private Dictionary<string, string> OpenedSite
        {
            get;
            set;
        }
        public SiteCard(MainWindow window, Site site, Group group)
        {
            InitializeComponent();
            this.window = window;
            this.group = group;
            this.site = site;
            Title = site.Name;
            OpenedSite = new Dictionary<string, string>();
            if (!string.IsNullOrWhiteSpace(site.Name))
            {
                OpenedSite.Add(TryFindResource("lang_siteName").ToString(), site.Name);
            }
            if (!string.IsNullOrWhiteSpace(site.Address))
            {
                OpenedSite.Add(TryFindResource("lang_siteAddress").ToString(), site.Address);
            }
            if (!string.IsNullOrWhiteSpace(site.Login))
            {
                OpenedSite.Add(TryFindResource("lang_siteLogin").ToString(), site.Login);
            }
            if (!string.IsNullOrWhiteSpace(site.Password))
            {
                OpenedSite.Add(TryFindResource("lang_sitePassword").ToString(), site.Password);
            }
            if (!string.IsNullOrWhiteSpace(site.Mail))
            {
                OpenedSite.Add(TryFindResource("lang_siteMail").ToString(), site.Mail);
            }
            // Group is always added. A custom field whose key equals a localized label gets "_"
            // appended, as the save does for the built-in keys.
            OpenedSite.Add(TryFindResource("lang_siteGroup").ToString(), group.Name);
            if (site.CustomFields != null)
            {
                foreach (KeyValuePair<string, string> pair in site.CustomFields)
                {
                    // For example, a custom field named like the login label becomes that label
                    // plus "_". If that suffixed key is also taken, the indexer overwrites its
                    // value.
                    OpenedSite[OpenedSite.ContainsKey(pair.Key) ? pair.Key + "_" : pair.Key] = pair.Value;
                }
            }
            lbOpenedSite.ItemsSource = OpenedSite;
        }
        private void lbOpenedSiteClick(object sender, SelectionChangedEventArgs e)
        {
            if (lbOpenedSite.SelectedIndex != -1)
            {
                // The items are the dictionary's KeyValuePair entries, so Value is the string
                // shown in the row.
                dynamic row = lbOpenedSite.SelectedItem;
                Clipboard.SetText(row.Value);
            }
        }
        private void btnEditClick(object sender, RoutedEventArgs e)
        {
            if (window.IsHiden)
            {
                window.WindowShow();
            }
            // The add tab is selected and the current group and site are set before EditSite, so
            // the editor works on this site. The site list and open-site popups are then closed.
            window.tbiAddNew.IsSelected = true;
            window.CurrentGroup = group;
            window.CurrentSite = site;
            window.EditSite();
            window.EditFromCard = true;
            window.siteList.IsOpen = false;
            window.siteOpen.IsOpen = false;
            Close();
        }
    }
}
