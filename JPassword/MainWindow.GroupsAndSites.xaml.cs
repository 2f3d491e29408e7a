/*
 * Removes groups, adds or renames groups through the shared DialogAddGroup dialog, and removes
 * sites, all in response to main-window button events. Each accepted change edits the shared Sites
 * data, refreshes the group display and then writes Sites to PathSite, so the saved file follows
 * every confirmed edit. Removing a site also rebuilds the notification menu and the site list
 * header. The IsEditGroup flag decides whether confirming the group dialog renames CurrentGroup or
 * adds a new custom group.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Live;
using System.Windows.Media.TextFormatting;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.Controls;
using MahApps.Metro;
using PasswordFormat;

namespace JPassword
{
    public partial class MainWindow : MetroWindow
    {
        #region RemoveGroup
        private async void bGroupRemove(object sender, RoutedEventArgs e)
        {
            // Stops when nothing is selected or the group's IsComon is true, so only groups from
            // Sites.CustomGroups reach the removal below.
            if (lbGroups.SelectedIndex == -1 || CurrentGroup.IsComon)
                return;

            // Nothing changes unless the user confirms the danger dialog; a negative answer leaves
            // the group in place.
            if (MessageDialogResult.Affirmative == await DialogManager.ShowMessageAsync(this,
                TryFindResource("lang_danDialogRemoveGroupTitle").ToString(),
                TryFindResource("lang_danDialogRemoveGroupMsg").ToString(),
                MessageDialogStyle.AffirmativeAndNegative,
                dangerDialogSettings))
            {
                Sites.CustomGroups.Remove(CurrentGroup);
                UpdateDisplayGroups();
                bGroupsAddEditDialog();
                Sites.Save(PathSite);
            }
        }
        #endregion

        #region AddGroup
        private async void bGroupsAddDialog(object sender, RoutedEventArgs e)
        {
            await DialogManager.ShowMetroDialogAsync(this, GetDialog("DialogAddGroup"));

            // The awaited task ends once the dialog is shown, so the text and title are reset
            // after display; the same dialog also serves renaming, so stale text from an earlier
            // use is cleared here.
            GetGroupTB("DialogAddGroup").Text = "";
            GetDialog("DialogAddGroup").Title = TryFindResource("lang_groupDialogTitleAdd").ToString();
        }

        private async void bGroupsAddEditDialog(object sender, RoutedEventArgs e)
        {
            // The dialog is hidden before the name is checked, so an empty or whitespace-only name
            // such as "  " closes it and shows the error rather than keeping it open.
            await DialogManager.HideMetroDialogAsync(this, GetDialog("DialogAddGroup"));

            // In this branch an empty name leaves IsEditGroup true, so the next confirmation is
            // again treated as a rename of CurrentGroup.
            if (IsEditGroup)
            {
                string name = GetGroupTB("DialogAddGroup").Text;
                if (string.IsNullOrWhiteSpace(name))
                {
                    await DialogManager.ShowMessageAsync(this,
                        TryFindResource("lang_addsiteErrorTitle").ToString(),
                        TryFindResource("lang_addsiteErrorEmpty").ToString());
                }
                else
                {
                    CurrentGroup.Name = name;
                    UpdateDisplayGroups();
                    bGroupsAddEditDialog();
                    IsEditGroup = false;
                    Sites.Save(PathSite);
                    name = null;
                }
            }
            else
            {
                string name = GetGroupTB("DialogAddGroup").Text;
                if (string.IsNullOrWhiteSpace(name))
                {
                    await DialogManager.ShowMessageAsync(this,
                        TryFindResource("lang_addsiteErrorTitle").ToString(),
                        TryFindResource("lang_addsiteErrorEmpty").ToString());
                }
                else
                {
                    // New groups go into CustomGroups, the same list that group removal takes
                    // from.
                    Sites.CustomGroups.Add(new Group(name, false));
                    UpdateDisplayGroups();
                    bGroupsAddEditDialog();
                    Sites.Save(PathSite);
                    name = null;
                }
            }
        }
        #endregion

        #region RemoveSites
        private async void bSitesRemove(object sender, RoutedEventArgs e)
        {
            if (lbSites.SelectedIndex == -1)
                return;

            if (MessageDialogResult.Affirmative == await DialogManager.ShowMessageAsync(this,
                TryFindResource("lang_danDialogRemoveSiteTitle").ToString(),
                TryFindResource("lang_danDialogRemoveSiteMsg").ToString(),
                MessageDialogStyle.AffirmativeAndNegative,
                dangerDialogSettings))
            {
                // The site leaves both the group and CurrentSites, the list shown for the open
                // group; the header is built afterwards so its count is current, e.g. group "Mail"
                // with 3 sites becomes "Mail, 2".
                CurrentGroup.Remove(CurrentSite);
                CurrentSites.Remove(CurrentSite);
                Sites.Save(PathSite);
                siteList.Header = string.Format("{0}, {1}", CurrentGroup.Name, CurrentGroup.Count);
                Notify.BuildMenuVoid();
                UpdateDisplayGroups();
            }
        }

        /// <summary>
        /// Unlike bSitesRemove this checks no list selection and acts on CurrentSite directly;
        /// after confirmation it also closes siteOpen and opens siteList.
        /// </summary>
        private async void bSitesInfoRemove(object sender, RoutedEventArgs e)
        {
            if (MessageDialogResult.Affirmative == await DialogManager.ShowMessageAsync(this,
                   TryFindResource("lang_danDialogRemoveSiteTitle").ToString(),
                   TryFindResource("lang_danDialogRemoveSiteMsg").ToString(),
                   MessageDialogStyle.AffirmativeAndNegative,
                   dangerDialogSettings))
            {
                CurrentGroup.Remove(CurrentSite);
                CurrentSites.Remove(CurrentSite);
                Sites.Save(PathSite);

                UpdateDisplayGroups();

                siteList.Header = string.Format("{0}, {1}", CurrentGroup.Name, CurrentGroup.Count);
                siteList.IsOpen = true;
                siteOpen.IsOpen = false;
                Notify.BuildMenuVoid();
            }
        }
        #endregion
    }
}
