/*
 * Turns the rows of the add-site dialog into a new Site, stores it in the chosen group and saves
 * the site list to PathSite. Standard rows fill the matching Site properties, and other rows
 * become custom fields. A blank name, a name taken in the group or a duplicate field key shows a
 * message and ends the handler. Only a fully accepted site is saved, selected and opened.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PasswordFormat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace JPassword
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        private async void ActionDialogAddButton(object sender, RoutedEventArgs e)
        {
            // The dialog is hidden before any row is checked, so each error message below appears
            // over the main window.
            await DialogManager.HideMetroDialogAsync(this, this.GetDialog("DialogAddSite"));
            Site NewSite = new Site();
            NewSite.CustomFields = new Dictionary<string, string>();
            // The chosen group is used both to check that the name is free and later to receive
            // the new site.
            Group grp = (Group)GetGroupCB("DialogAddSite").SelectedItem;
            foreach (dynamic item in lbAddEdit.Items)
            {
                // Only a read-only "Name" row sets the site name; an editable "Name" row falls
                // through to the custom-field branch.
                if ((string)item.Key == "Name" && (bool)item.IsReadOnly)
                {
                    if (string.IsNullOrWhiteSpace(item.Value))
                    {
                        await DialogManager.ShowMessageAsync(this,
                            this.TryFindResource("lang_addsiteErrorTitle").ToString(),
                            this.TryFindResource("lang_addsiteErrorEmpty").ToString()
                        );
                        return;
                    }
                    else if (grp.IsFree(item.Value))
                    {
                        NewSite.Name = item.Value;
                    }
                    else
                    {
                        await DialogManager.ShowMessageAsync(this,
                            this.TryFindResource("lang_addsiteErrorTitle").ToString(),
                            this.TryFindResource("lang_addsiteErrorTaken").ToString()
                        );
                        return;
                    }
                }
                else if ((string)item.Key == "Address")
                {
                    NewSite.Address = item.Value;
                }
                else if ((string)item.Key == "Login")
                {
                    NewSite.Login = item.Value;
                }
                else if ((string)item.Key == "Password")
                {
                    NewSite.Password = item.Value;
                }
                else if ((string)item.Key == "Mail")
                {
                    NewSite.Mail = item.Value;
                }
                else if (!string.IsNullOrWhiteSpace(item.Key) && !string.IsNullOrWhiteSpace(item.Value))
                {
                    string key = item.Key;
                    // A key found in the ServiceName setting gets a trailing underscore; for
                    // example, a field named "Site" is stored as "Site_" if the setting contains
                    // it.
                    if (JPassword.Properties.Settings.Default.ServiceName.Contains(key))
                    {
                        key += "_";
                    }
                    // A duplicate key, including one that clashes after the rename, ends the
                    // handler with a message and nothing saved.
                    if (NewSite.CustomFields.ContainsKey(key))
                    {
                        await DialogManager.ShowMessageAsync(this,
                            this.TryFindResource("lang_addsiteErrorTitle").ToString(),
                            this.TryFindResource("lang_addsiteErrorField").ToString()
                        );
                        return;
                    }
                    NewSite.CustomFields.Add(key, item.Value);
                }
            }
            // This step is reached only after every row has passed, so a rejected row leaves both
            // the group and the saved file unchanged.
            grp.Add(NewSite);
            Sites.Save(PathSite);
            CurrentSite = NewSite;
            UpdateDisplayGroups();
            CurrentGroup = grp;
            tbiGroups.IsSelected = true;
            Notify.BuildMenuVoid();
            UpdateAddTabUI();
            OpenSite();
        }
    }
}
