/*
 * Event handlers for the main window's site popups, add/edit tab, cloud drive panel, password lock
 * and language switch. Site deletions change CurrentGroup.Sites first, then
 * UpdateDisplayCurrentGroupSites rebuilds the bound CurrentSites list, and Sites.Save writes to
 * PathSite, so both the display and the file reflect the changed group. The add/edit tab confirms
 * through separate add and edit metro dialogs, chosen by the IsEditSite flag. The drive panel
 * switches between login, logged-in and broken grids around calls to Drive. The lock grid hides
 * once the typed text matches the saved lock option, then runs any pending ActionAfterUnlock.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using JPassword.Core;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JPassword
{
    public partial class MainWindow : MetroWindow
    {
    	private async void btnDeleteSiteClick(object sender, RoutedEventArgs e)
        {
            // Acts only when the site list popup is open, and closes it before the confirmation
            // dialog is awaited.
            if (siteList.IsOpen == false)
                return;
            else
                siteList.IsOpen = false;

            // Both resource keys must exist, because TryFindResource returns null for a missing
            // key and ToString is called on the result.
            MessageDialogResult result = await DialogManager.ShowMessageAsync(this, TryFindResource("lang_danDialogDelSiteTitle").ToString(), TryFindResource("lang_danDialogDelSiteMsg").ToString(), MessageDialogStyle.AffirmativeAndNegative, dangerDialogSettings);
            if (result == MessageDialogResult.Affirmative)
            {
                // Removal comes before the refresh and the save, so the bound list and the written
                // file both lack the site.
                CurrentGroup.Sites.Remove(CurrentSite);
                UpdateDisplayCurrentGroupSites();
                Sites.Save(PathSite);
            }
        }
        /// <summary>
        /// Runs the same confirm-and-delete flow as btnDeleteSiteClick, but is gated by the
        /// open-site popup instead of the list popup.
        /// </summary>
        private async void btnDeleteOpenSiteClick(object sender, RoutedEventArgs e)
        {
            if (siteOpen.IsOpen == false)
                return;
            else
                siteOpen.IsOpen = false;

            MessageDialogResult result = await DialogManager.ShowMessageAsync(this, TryFindResource("lang_danDialogDelSiteTitle").ToString(), TryFindResource("lang_danDialogDelSiteMsg").ToString(), MessageDialogStyle.AffirmativeAndNegative, dangerDialogSettings);
            if (result == MessageDialogResult.Affirmative)
            {
                CurrentGroup.Sites.Remove(CurrentSite);
                UpdateDisplayCurrentGroupSites();
                Sites.Save(PathSite);
            }
        }
        private void btnEditSiteClick(object sender, RoutedEventArgs e)
        {
            // Closes the list popup before handing over to EditSite.
            siteList.IsOpen = false;
            EditSite();
        }
        private async void btnEditSiteDialogNoClick(object sender, RoutedEventArgs e)
        {
            await DialogManager.HideMetroDialogAsync(this, GetDialog("DialogEditSite"));
        }
        private void btnEditSiteDialogYesClick(object sender, RoutedEventArgs e)
        {
            CompleteEdit();
        }
        private void btnAddEditCancelClick(object sender, RoutedEventArgs e)
        {
            // Returns the tab to add mode: the header gets the add label, fields are cleared and
            // the defaults reapplied, the flags are switched, and the cancel button is hidden.
            tbiAddNew.Header = TryFindResource("lang_mainWindow_Add").ToString();
            EditFields.Clear();
            ApplyDefaultFields();

            IsAdd = true;
            IsEditSite = false;
            btnAddEditCancel.Visibility = Visibility.Hidden;
        }
        private void btnEditOpenSiteClick(object sender, RoutedEventArgs e)
        {
            siteOpen.IsOpen = false;
            EditSite();
        }
        private void btnExportSiteClick(object sender, RoutedEventArgs e)
        {
            Export.SiteToText(CurrentSite);
        }
        private void DriveLogined()
        {
            // The avatar is assigned only when the user has one, so otherwise the image already
            // shown is kept.
            if (Drive.User.Ava != null)
            {
                onedriveAvatar.ImageSource = Drive.User.Ava;
            }
            tbOneDriveUserName.Content = Drive.User.Name;
            lblDriveLastSync.Content = string.Format("{0} {1}", TryFindResource("lang_cloudLastSync").ToString(), Drive.LastUpdate.ToString());
            // Builds the text as resource label, RootFolderSize and unit label joined by single
            // spaces; a size of 120 appears between the two labels.
            lblSpaceInDrive.Content = string.Format("{0} {1} {2}", TryFindResource("lang_cloudDriveSpace").ToString(), Drive.RootFolderSize, TryFindResource("lang_cloudKB").ToString());
            gridOneDriveLogin.Visibility = Visibility.Collapsed;
            gridOneDriveLogined.Visibility = Visibility.Collapsed;
        }
        private void btnOneDriveContextMenuClick(object sender, RoutedEventArgs e)
        {
            // Toggles the drive context menu open or closed on each click.
            if (oneDriveContextMenu.IsOpen)
            {
                oneDriveContextMenu.IsOpen = false;
            }
            else
            {
                oneDriveContextMenu.IsOpen = true;
            }
        }
        private void btnOneDriveLoginClick(object sender, RoutedEventArgs e)
        {
            // The grids are switched before Drive.Login is called.
            gridOneDriveLogin.Visibility = Visibility.Collapsed;
            gridOneDriveLogined.Visibility = Visibility.Visible;
            Drive.Login();
        }
        private void onedriveContextMenuLogoutClick(object sender, RoutedEventArgs e)
        {
            Drive.Logout();
            gridOneDriveLogin.Visibility = Visibility.Visible;
        }
        private async void onedriveContextMenuCloudClick(object sender, RoutedEventArgs e)
        {
            // The cloud menu item passes true to Drive.Sync, and the PC item below passes false.
            await Drive.Sync(true);
        }
        private async void onedriveContextMenuPCClick(object sender, RoutedEventArgs e)
        {
            await Drive.Sync(false);
        }
        private void btnOneDriveConnectCheckCick(object sender, RoutedEventArgs e)
        {
            CheckConnect();
        }
        private void DriveErrorLogin()
        {
            gridBrokenOneDrive.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Hides the broken-connection grid and then asks Drive to log in again.
        /// </summary>
        private void btnOneDriveReconecktClick(object sender, RoutedEventArgs e)
        {
            gridBrokenOneDrive.Visibility = Visibility.Collapsed;
            Drive.ReLogin();
        }
        private void btnPasswordLockClick(object sender, RoutedEventArgs e)
        {
            // Plain string comparison against the stored lock option; a mismatch only plays the
            // beep.
            if (pbPasswordLockText.Password == Properties.Settings.Default.OptionsPasswordLock)
            {
                gridPasswordLock.Visibility = Visibility.Collapsed;
                if(ActionAfterUnlock != null)
                {
                    // Runs the pending action once and then clears it, so a later unlock does not
                    // repeat it.
                    ActionAfterUnlock();
                    ActionAfterUnlock = null;
                }
            }
            else
            {
                System.Media.SystemSounds.Beep.Play();
            }
            // Empties the box after both a match and a mismatch.
            pbPasswordLockText.Password = "";
        }
        private void btnAddEditAddFieldClick(object sender, RoutedEventArgs e)
        {
            AddEmptyEditField();
        }
        private void btnAddEditClearClick(object sender, RoutedEventArgs e)
        {
            ApplyDefaultFields();
        }
        private async void btnAddEditDoneClick(object sender, RoutedEventArgs e)
        {
            // In edit mode, selects the group combo item whose Name equals the current group's; if
            // several match, the last one wins, and if none match, the selection is left
            // unchanged.
            if (IsEditSite)
            {
                ComboBox cb = GetGroupCB("DialogEditSite");
                for (int i = 0; i < cb.Items.Count; i++)
                {
                    if (CurrentGroup.Name == ((PasswordFormat.Group)cb.Items[i]).Name)
                        cb.SelectedIndex = i;
                }
                await DialogManager.ShowMetroDialogAsync(this, GetDialog("DialogEditSite"));
            }
            else
                await DialogManager.ShowMetroDialogAsync(this, GetDialog("DialogAddSite"));
        }
        private async void btnAddSiteDialogNoClick(object sender, RoutedEventArgs e)
        {
            await DialogManager.HideMetroDialogAsync(this, GetDialog("DialogAddSite"));
        }
        private void btnAddSiteDialogYesClick(object sender, RoutedEventArgs e)
        {
            ActionDialogAddButton(sender, e);
        }
        private void UpdateDisplayCurrentGroupSites()
        {
            // Clears the bound collection before refilling it from the group's list, so entries
            // are not duplicated.
            CurrentSites.Clear();
            CurrentGroup.Sites.ForEach(CurrentSites.Add);
        }
        private void btnAddEditGenPassClick(object sender, RoutedEventArgs e)
        {
            // Opens a generator window for every field whose Key is "Password"; items are read
            // through dynamic, so each must expose Key at runtime.
            foreach (var i in lbAddEdit.Items)
            {
                if ((string)((dynamic)i).Key == "Password")
                {
                    PassGenerator pg = new PassGenerator();
                    pg.Show();
                }
            }
        }

        private void tbNorvelioSiteClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Starts the page through the shell's default handler for web addresses.
            Process.Start("https://author-homepage.example");
        }

        private void tbJPasswordSiteClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Process.Start("https://product-homepage.example");
        }

        private void LangLanguageChanged(int code)
        {
            // Only code 0 applies the change: it stores the language, relocalizes notifications,
            // renames the favorite and default groups from resources, then refreshes the group
            // views and the group dialog.
            if(code == 0)
            {
                Properties.Settings.Default.Language = Lang.Current;
                Notify.Localization();

                Sites.Favorite.Name = TryFindResource("lang_groupNameFav").ToString();
                Sites.Default.Name = TryFindResource("lang_groupNameDef").ToString();

                UpdateDisplayGroups();
                bGroupsAddEditDialog();
            }
        }
    }
}
