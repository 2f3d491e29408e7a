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
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Closes the dialog first, so any error message is shown over the window, and a rejected
        /// entry is not kept. Nothing is saved unless every row passes.
        /// </summary>
        private async void ActionDialogAddButton(object sender, RoutedEventArgs e)
        {
            await DialogManager.HideMetroDialogAsync(this, this.GetDialog("DialogAddSite"));
            Site TestSite = new Site();
            TestSite.CustomFields = new Dictionary<string, string>();
            Group grp = (Group)GetGroupCB("DialogAddSite").SelectedItem;
            foreach (dynamic am in lbAddEdit.Items)
            {
                // Only a read-only row keyed "Name" sets the name. An editable row with that key
                // falls through to the custom-field branch.
                if ((string)am.Key == "Name" && (bool)am.IsReadOnly)
                {
                    if (string.IsNullOrWhiteSpace(am.Value))
                    {
                        await DialogManager.ShowMessageAsync(this,
                            this.TryFindResource("lang_addsiteErrorTitle").ToString(),
                            this.TryFindResource("lang_addsiteErrorEmpty").ToString()
                        );
                        return;
                    }
                    else if (grp.IsFree(am.Value))
                    {
                        TestSite.Name = am.Value;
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
                else if ((string)am.Key == "Address")
                {
                    TestSite.Address = am.Value;
                }
                else if ((string)am.Key == "Login")
                {
                    TestSite.Login = am.Value;
                }
                else if ((string)am.Key == "Password")
                {
                    TestSite.Password = am.Value;
                }
                else if ((string)am.Key == "Mail")
                {
                    TestSite.Mail = am.Value;
                }
                else if (!string.IsNullOrWhiteSpace(am.Key) && !string.IsNullOrWhiteSpace(am.Value))
                {
                    string res = am.Key;
                    // A key listed in the ServiceName setting gets one "_" appended, e.g. "Name"
                    // becomes "Name_".
                    if (JPassword.Properties.Settings.Default.ServiceName.Contains(res))
                    {
                        res += "_";
                    }
                    // A duplicate key, including one that clashes after the rename, ends the
                    // handler with a message and nothing saved.
                    if (TestSite.CustomFields.ContainsKey(res))
                    {
                        await DialogManager.ShowMessageAsync(this,
                            this.TryFindResource("lang_addsiteErrorTitle").ToString(),
                            this.TryFindResource("lang_addsiteErrorField").ToString()
                        );
                        return;
                    }
                    TestSite.CustomFields.Add(res, am.Value);
                }
            }
            // The whole site list is written to disk before the views are refreshed.
            grp.Add(TestSite);
            Sites.Save(PathSite);
            CurrentSite = TestSite;
            UpdateDisplayGroups();
            CurrentGroup = grp;
            tbiGroups.IsSelected = true;
            Notify.BuildMenuVoid();
            UpdateAddTabUI();
            OpenSite();
        }
    }
}
