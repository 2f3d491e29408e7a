/*
 * Applies the site edit dialog: CompleteEdit hides the dialog, builds a new Site from the rows in
 * lbAddEdit, checks the name and custom keys, then replaces CurrentSite with it, possibly in a
 * different group. Only after a successful replace are Sites saved to PathSite, the group display
 * and tray menu rebuilt and the edit flags reset.
 */
using PasswordFormat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Live;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json;

namespace JPassword
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Every failed check shows a message and returns before any group is changed, so the
        /// stored entry and the edit rows stay as they were.
        /// </summary>
        private async void CompleteEdit()
        {
            await this.HideMetroDialogAsync(GetDialog("DialogEditSite"));

            // A fresh Site is filled instead of changing CurrentSite, so nothing stored changes
            // until every row has passed.
            Site EditedSite = new Site();
            EditedSite.CustomFields = new Dictionary<string, string>();
            // The target group comes from the dialog's group combo box and may be the same as
            // CurrentGroup.
            Group NewGroup = (Group)GetGroupCB("DialogEditSite").SelectedItem;
            foreach (dynamic item in lbAddEdit.Items)
            {
                // Only a read-only row keyed "Name" counts as the site name; an editable row with
                // that key goes on to the custom-field branch.
                if ((string)item.Key == "Name" && (bool)item.IsReadOnly)
                {
                    if (String.IsNullOrWhiteSpace((string)item.Value))
                    {
                        await this.ShowMessageAsync(this.TryFindResource("lang_addsiteErrorTitle").ToString(), this.TryFindResource("lang_addsiteErrorEmpty").ToString());
                        return;
                    }
                    // In its own group the site may keep its own name; any other taken name is refused.
                    else if ((CurrentGroup.Name != NewGroup.Name || CurrentSite.Name != (string)item.Value) && !NewGroup.IsFree((string)item.Value))
                    {
                        await this.ShowMessageAsync(this.TryFindResource("lang_addsiteErrorTitle").ToString(), this.TryFindResource("lang_addsiteErrorTaken").ToString());
                        return;
                    }
                    else
                    {
                        EditedSite.Name = (string)item.Value;
                    }
                }
                else if ((string)item.Key == "Address")
                {
                    EditedSite.Address = (string)item.Value;
                }
                else if ((string)item.Key == "Login")
                {
                    EditedSite.Login = (string)item.Value;
                }
                else if ((string)item.Key == "Password")
                {
                    EditedSite.Password = (string)item.Value;
                }
                else if ((string)item.Key == "Mail")
                {
                    EditedSite.Mail = (string)item.Value;
                }
                else if (!String.IsNullOrWhiteSpace((string)item.Key) && !String.IsNullOrWhiteSpace((string)item.Value))
                {
                    string key = (string)item.Key;
                    // Keys that ServiceName contains get an underscore appended, so a key "K" is
                    // stored as "K_".
                    if (JPassword.Properties.Settings.Default.ServiceName.Contains(key))
                    {
                        key += "_";
                    }
                    if (EditedSite.CustomFields.ContainsKey(key))
                    {
                        // A custom key that repeats (including after the underscore suffix) aborts
                        // the whole save with a message, leaving the stored entry unchanged and the
                        // edits in the tab.
                        await this.ShowMessageAsync(this.TryFindResource("lang_addsiteErrorTitle").ToString(), this.TryFindResource("lang_addsiteErrorField").ToString());
                        return;
                    }
                    EditedSite.CustomFields.Add(key, (string)item.Value);
                }
            }
            // If CurrentSite cannot be removed from CurrentGroup, nothing is added or saved and
            // only the add tab is refreshed.
            if (CurrentGroup.Remove(CurrentSite))
            {
                NewGroup.Add(EditedSite);
                Sites.Save(PathSite);
                CurrentSite = EditedSite;
                UpdateDisplayGroups();
                CurrentGroup = NewGroup;

                // EditFromCard picks the non-awaited menu rebuild; the flag is cleared below.
                if (EditFromCard)
                {
                    Notify.BuildMenuVoid();
                }
                else
                {
                    await Notify.BuildMenu();
                }
                // Puts the add tab back into add mode before switching to the groups tab and
                // showing the edited site.
                tbiAddNew.Header = this.TryFindResource("lang_mainWindow_Add").ToString();
                IsEditSite = false;
                tbiGroups.IsSelected = true;
                EditFromCard = false;
                OpenSite();
            }
            UpdateAddTabUI();
        }
    }
}
