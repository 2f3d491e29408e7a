/*
 * Main window of a password manager: it loads a site database from disk, shows its groups and
 * sites, and lets the user open, search, add and edit entries, manage groups, pick theme and
 * language, autostart with Windows and sync through OneDrive. Loading happens in windowLoaded,
 * whose helpers fill Sites, build the observable collections bound to the list boxes, fill the
 * group combo boxes, and create the tray icon, drive client and dialog settings; windowRendere
 * then fills the language list, checks the connection and shows the lock. Sites, CurrentGroup and
 * CurrentSite are the shared state the handlers read. Each group change saves Sites to PathSite
 * and then refreshes the group list, the dialog combo boxes and the tray menu.
 */
using PasswordFormat;

using Newtonsoft.Json;

using MahApps.Metro;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;
using System.Net;
using System.Windows.Input;
using System.Collections.ObjectModel;

using JPassword.Core;
using JPassword.Properties;

namespace JPassword
{
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Set while InitLanguageControll fills the combo box, so the SelectedIndex change made
        /// there makes cbLanguageListSelectionChanged return early instead of calling Lang.Set.
        /// </summary>
        bool IsInitLanguages;
        /// <summary>
        /// Set by EditSite before it selects the add tab, so tabControlSelectionChanged keeps the
        /// site's values instead of replacing them with empty defaults.
        /// </summary>
        bool IsEditSite = false;
        /// <summary>
        /// True once the add tab has been reset to default fields. It is cleared when another tab
        /// is selected, so the form is reset on each fresh visit but not by later selection events
        /// while the tab stays open.
        /// </summary>
        bool IsAdd = false;
        MetroDialogSettings dangerDialogSettings;
        /// <summary>
        /// Callback stored by LockDialog when the lock overlay is shown; null when the caller
        /// passed none.
        /// </summary>
        Action ActionAfterUnlock;
        /// <summary>
        /// The whole database. bSites loads it, and it is written back to PathSite after each
        /// change.
        /// </summary>
        public SiteFormat Sites { get; set; }
        public Site CurrentSite { get; set; }
        public Group CurrentGroup { get; set; }
        /// <summary>
        /// Maps a localized label to a value for lbOpenedSite. A Dictionary sends no change
        /// notifications, so OpenSite refreshes the list box itself after rebuilding it.
        /// </summary>
        public Dictionary<string, string> OpenedSite { get; set; }
        [Bindable(true)]
        public ObservableCollection<FieldEdit> EditFields { get; set; }
        [Bindable(true)]
        public ObservableCollection<Group> CurrentGroups { get; set; }
        [Bindable(true)]
        public ObservableCollection<Site> CurrentSites { get; set; }
        public Notifyicon Notify { get; set; }
        /// <summary>
        /// Passed to the Notifyicon when it is created, and updated by WindowHide and WindowShow.
        /// </summary>
        public bool IsHiden { get; set; }
        public bool EditFromCard { get; set; }
        public bool IsEditGroup { get; set; }
        public OneDrive Drive { get; set; }
        public Language Lang { get; set; }
        public string Version { get; } = "6.0";
        /// <summary>
        /// A relative path, so it resolves against the process working directory.
        /// CreateStartupShortcut sets that directory for autostart launches.
        /// </summary>
        public string PathSite { get; set; } = "sites.database";

        public MainWindow()
        {
            // Only the XAML is built here; collections, Sites, Notify and Drive are created in
            // windowLoaded, so code that uses them must run after Loaded.
            InitializeComponent();
        }

        public void WindowHide()
        {
            // Resets the UI to the home tab with both flyouts closed, so a later WindowShow (which
            // may demand the unlock password) does not reveal an open site.
            tbiHome.IsSelected = true;
            siteList.IsOpen = false;
            siteOpen.IsOpen = false;
            IsHiden = true;
            Hide();
            // Notify is created by bNotifyMenu during windowLoaded. The tray menu entry switches
            // to its "open" text while the window is hidden.
            Notify.UpdateOpen(TryFindResource("lang_cmOpen").ToString());
        }
        public void WindowShow()
        {
            IsHiden = false;
            Show();
            Notify.UpdateOpen(TryFindResource("lang_cmHide").ToString());

            // Showing the window again goes through the lock overlay when the lock option is on.
            LockDialog();
        }
        public void WindowClose()
        {
            // The tray icon is hidden and settings saved first, because Environment.Exit ends the
            // process at once and skips normal shutdown.
            Notify.Icon.Visible = false;
            Settings.Default.Save();
            Environment.Exit(0);
        }
        /// <summary>
        /// Rebuilds the detail view of CurrentSite: built-in fields that are null or whitespace are
        /// skipped, while the group row is always added. It then swaps the site list flyout for the
        /// detail flyout.
        /// </summary>
        public void OpenSite()
        {
            siteOpen.Header = CurrentSite.Name;

            OpenedSite.Clear();
            if (!String.IsNullOrWhiteSpace(CurrentSite.Name))
            {
                OpenedSite.Add(TryFindResource("lang_siteName").ToString(), CurrentSite.Name);
            }
            if (!String.IsNullOrWhiteSpace(CurrentSite.Address))
            {
                OpenedSite.Add(TryFindResource("lang_siteAddress").ToString(), CurrentSite.Address);
            }
            if (!String.IsNullOrWhiteSpace(CurrentSite.Login))
            {
                OpenedSite.Add(TryFindResource("lang_siteLogin").ToString(), CurrentSite.Login);
            }
            if (!String.IsNullOrWhiteSpace(CurrentSite.Password))
            {
                OpenedSite.Add(TryFindResource("lang_sitePassword").ToString(), CurrentSite.Password);
            }
            if (!String.IsNullOrWhiteSpace(CurrentSite.Mail))
            {
                OpenedSite.Add(TryFindResource("lang_siteMail").ToString(), CurrentSite.Mail);
            }
            // CurrentGroup must already be set by lbGroupsSelectionChanged, or this line throws.
            OpenedSite.Add(TryFindResource("lang_siteGroup").ToString(), CurrentGroup.Name);
            if (CurrentSite.CustomFields != null)
            {
                foreach (var field in CurrentSite.CustomFields)
                {
                    // A custom key that equals one of the localized labels added above gets "_"
                    // appended, as the save does for the built-in keys.
                    OpenedSite[OpenedSite.ContainsKey(field.Key) ? field.Key + "_" : field.Key] = field.Value;
                }
            }

            // Needed because OpenedSite is a plain Dictionary and the list box cannot see the
            // changes on its own.
            lbOpenedSite.Items.Refresh();
            siteList.IsOpen = false;
            siteOpen.IsOpen = true;
        }
        public void EditSite()
        {
            // Must be set before tbiAddNew is selected below: that selection raises
            // tabControlSelectionChanged, which would otherwise call UpdateAddTabUI and wipe these
            // values.
            IsEditSite = true;
            EditFields.Clear();
            EditFields.Add(new FieldEdit { Key = "Name", Value = CurrentSite.Name, IsReadOnly = true });
            EditFields.Add(new FieldEdit { Key = "Address", Value = CurrentSite.Address, IsReadOnly = true });
            EditFields.Add(new FieldEdit { Key = "Login", Value = CurrentSite.Login, IsReadOnly = true });
            EditFields.Add(new FieldEdit { Key = "Password", Value = CurrentSite.Password, IsReadOnly = true });
            EditFields.Add(new FieldEdit { Key = "Mail", Value = CurrentSite.Mail, IsReadOnly = true });
            if (CurrentSite.CustomFields != null)
            {
                foreach (var field in CurrentSite.CustomFields)
                {
                    EditFields.Add(new FieldEdit { Key = field.Key, Value = field.Value, IsReadOnly = false });
                }
            }
            // Switches to the add tab, shows the cancel button and relabels the tab header as
            // Edit.
            tbiAddNew.IsSelected = true;
            btnAddEditCancel.Visibility = Visibility.Visible;
            tbiAddNew.Header = TryFindResource("lang_mainWindow_Edit").ToString();
        }

        /// <summary>
        /// Serializes the whole Sites object to a JSON file in the working directory, named by the
        /// MultiNameSitesInCloud setting. The file is overwritten, and its path is returned for the
        /// upload step.
        /// </summary>
        public string BeforeSync()
        {
            string path = $"{Directory.GetCurrentDirectory()}/{Settings.Default.MultiNameSitesInCloud}.json";
            string json = JsonConvert.SerializeObject(Sites);
            using (StreamWriter sw = new StreamWriter(path))
            {
                sw.WriteLine(json);
                sw.Close();
            }
            return path;
        }
        /// <summary>
        /// Reads a downloaded JSON file back into a SiteFormat and returns it without touching
        /// Sites; the caller decides whether to replace Sites and then call UpdateAfterSync.
        /// </summary>
        public SiteFormat AfterSync(string path)
        {
            SiteFormat list;
            using (StreamReader sr = new StreamReader(path))
            {
                list = JsonConvert.DeserializeObject<PasswordFormat.SiteFormat>(sr.ReadToEnd());
            }
            return list;
        }
        /// <summary>
        /// Expects Sites to hold the synced data already: it persists that data locally, then
        /// rebuilds the dialog combo boxes, the group list and the tray menu from it.
        /// </summary>
        public void UpdateAfterSync()
        {
            Sites.Save(PathSite);
            bGroupsAddEditDialog();
            UpdateDisplayGroups();
            Notify.BuildMenuVoid();
        }

        /// <summary>
        /// Opening the response stream is the whole test and the stream is disposed unread; any
        /// exception, such as a DNS failure or a timeout, counts as offline.
        /// </summary>
        public bool CheckForInternetConnection()
        {
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    using (webClient.OpenRead("http://www.google.com"))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// When OptionsLock is off this does nothing: the action is neither stored nor run here.
        /// </summary>
        public void LockDialog(Action action = null)
        {
            if (Settings.Default.OptionsLock)
            {
                gridPasswordLock.Visibility = Visibility.Visible;
                ActionAfterUnlock = action;
            }
        }

        private void UpdateLayoutWidth(double w)
        {
            // Both flyouts get the same width so they line up when one replaces the other.
            siteList.Width = w;
            siteOpen.Width = w;
        }
        void ApplyDefaultFields()
        {
            EditFields.Clear();
            EditFields.Add(new FieldEdit { Key = "Name", Value = "", IsReadOnly = true });
            EditFields.Add(new FieldEdit { Key = "Address", Value = "", IsReadOnly = true });
            EditFields.Add(new FieldEdit { Key = "Login", Value = "", IsReadOnly = true });
            EditFields.Add(new FieldEdit { Key = "Password", Value = "", IsReadOnly = true });
            EditFields.Add(new FieldEdit { Key = "Mail", Value = "", IsReadOnly = true });
        }
        void AddEmptyEditField()
        {
            EditFields.Add(new FieldEdit { Key = "", Value = "", IsReadOnly = false });
        }
        /// <summary>
        /// The dialogs live in the window's "CustomDialogs" resource dictionary and are reused, so
        /// text and items set here persist between showings. The control must be the first child of
        /// the dialog's Grid; otherwise the cast yields null.
        /// </summary>
        private ComboBox GetGroupCB(string dialogname)
        {
            var content = (this.Resources["CustomDialogs"] as ResourceDictionary)[dialogname] as BaseMetroDialog;
            return ((content.Content as Grid).Children[0] as ComboBox);
        }
        private TextBox GetGroupTB(string dialogname)
        {
            var content = (this.Resources["CustomDialogs"] as ResourceDictionary)[dialogname] as BaseMetroDialog;
            return ((content.Content as Grid).Children[0] as TextBox);
        }
        private BaseMetroDialog GetDialog(string name)
        {
            return (this.Resources["CustomDialogs"] as ResourceDictionary)[name] as BaseMetroDialog;
        }
        /// <summary>
        /// Display order is Favorite, then custom groups, then Default; with custom groups Work and
        /// Games the list reads Favorite, Work, Games, Default.
        /// </summary>
        void UpdateDisplayGroups()
        {
            CurrentGroups.Clear();
            CurrentGroups.Add(Sites.Favorite);
            Sites.CustomGroups.ForEach(CurrentGroups.Add);
            CurrentGroups.Add(Sites.Default);
        }
        /// <summary>
        /// Any existing shortcut is deleted first, so passing false removes autostart and passing
        /// true recreates the shortcut from scratch.
        /// </summary>
        void CreateStartupShortcut(bool run)
        {
            string name = "Jesus Password 6";
            string shortcutPath = Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\" + name + ".lnk";
            if (System.IO.File.Exists(shortcutPath))
            {
                System.IO.File.Delete(shortcutPath);
            }
            if (run)
            {
                IWshRuntimeLibrary.WshShell wsh = new IWshRuntimeLibrary.WshShell();
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)wsh.CreateShortcut(shortcutPath);
                // The working directory is set to the current one, so the relative PathSite finds
                // the same database when Windows starts the app.
                shortcut.WorkingDirectory = Directory.GetCurrentDirectory();
                // Autostart launches pass "--silent".
                shortcut.Arguments = "--silent";
                shortcut.Description = name;
                shortcut.TargetPath = Assembly.GetEntryAssembly().Location;
                shortcut.Save();
            }
        }
        void UpdateAddTabUI()
        {
            EditFields.Clear();
            // Clearing here duplicates the clear inside ApplyDefaultFields; the result is just the
            // five empty built-in rows.
            ApplyDefaultFields();
        }
        /// <summary>
        /// async void, so windowLoaded does not wait; BuildMenu may finish after the rest of
        /// startup has run.
        /// </summary>
        async void bNotifyMenu()
        {
            Notify = new Notifyicon(this, IsHiden);
            await Notify.BuildMenu();
        }
        void bSites()
        {
            if (File.Exists(PathSite))
            {
                Sites = SiteFormat.Open(PathSite);
            }
            else
            {
                Sites = new SiteFormat();
            }
            // The two fixed groups are renamed from the current language resources on each load,
            // so stored names are ignored. These names also feed the reserved-name check in
            // btnWorkWithGroupClick.
            Sites.Favorite.Name = TryFindResource("lang_groupNameFav").ToString();
            Sites.Default.Name = TryFindResource("lang_groupNameDef").ToString();
        }
        /// <summary>
        /// Order here is Default, Favorite, then custom groups, so index 0 preselects Default.
        /// Combo boxes keep their own item lists, so this is rerun after each group change.
        /// </summary>
        void bGroupsAddEditDialog()
        {
            var cba = GetGroupCB("DialogAddSite");
            cba.Items.Clear();
            cba.Items.Add(Sites.Default);
            cba.Items.Add(Sites.Favorite);
            foreach (Group g in Sites.CustomGroups)
            {
                cba.Items.Add(g);
            }
            cba.SelectedIndex = 0;
            var cbe = GetGroupCB("DialogEditSite");
            cbe.Items.Clear();
            cbe.Items.Add(Sites.Default);
            cbe.Items.Add(Sites.Favorite);
            foreach (Group g in Sites.CustomGroups)
            {
                cbe.Items.Add(g);
            }
            cbe.SelectedIndex = 0;
        }
        void bLists()
        {
            CurrentGroups = new ObservableCollection<Group>();
            // Reads Sites, so bSites must have run before this.
            UpdateDisplayGroups();

            lbGroups.ItemsSource = CurrentGroups;

            CurrentSites = new ObservableCollection<Site>();

            lbSites.ItemsSource = CurrentSites;

            OpenedSite = new Dictionary<string, string>();

            lbOpenedSite.ItemsSource = OpenedSite;

            EditFields = new ObservableCollection<FieldEdit>();
            lbAddEdit.ItemsSource = EditFields;
        }
        void bDrive()
        {
            Drive = new OneDrive(this);
            Drive.Logined += DriveLogined;
            Drive.ErrorLogin += DriveErrorLogin;
        }
        void bDialogSet()
        {
            dangerDialogSettings = new MetroDialogSettings();
            dangerDialogSettings.AffirmativeButtonText = TryFindResource("lang_danDialogYes").ToString();
            dangerDialogSettings.NegativeButtonText = TryFindResource("lang_danDialogNo").ToString();
        }
        void bLanguage()
        {
            // Offers exactly two cultures, English and Russian.
            Lang = new Language(new CultureInfo("en-US"), new CultureInfo("ru-RU"));
            Lang.LanguageChanged += LangLanguageChanged;
        }
        void InitLanguageControll()
        {
            IsInitLanguages = true;
            // i counts the position of each culture so that the one matching the saved language
            // becomes selected. If none matches, the selection stays at -1.
            int i = 0;
            foreach (var c in Lang.Lib)
            {
                cbLanguageList.Items.Add(new LanguageListItem(c));
                if (c.Name == Settings.Default.Language.Name)
                {
                    cbLanguageList.SelectedIndex = i;
                }
                i++;
            }
            IsInitLanguages = false;
        }
        void CheckConnect()
        {
            // When online and the drive is not yet connected, it logs in again and hides the
            // offline panel. When offline, it shows that panel.
            if (CheckForInternetConnection())
            {
                if (!Drive.IsConnected)
                {
                    Drive.ReLogin();
                    gridOneDriveConnct.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                gridOneDriveConnct.Visibility = Visibility.Visible;
            }
        }
        private void windowLoaded(object sender, RoutedEventArgs e)
        {
            // Order matters: language resources exist before bSites reads group names, Sites
            // exists before bLists and bGroupsAddEditDialog, and Drive exists before tab switching
            // or CheckConnect use it.
            bLanguage();
            bSites();
            bLists();
            bGroupsAddEditDialog();
            bNotifyMenu();
            bDrive();
            bDialogSet();

            // Brings the startup shortcut in line with the saved option on each launch.
            CreateStartupShortcut(Settings.Default.OptionsStartup);
        }
        private void windowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // When maximized, flyouts take the width of the virtual screen across all monitors;
            // otherwise they take the window width.
            if (WindowState == WindowState.Maximized)
            {
                UpdateLayoutWidth(SystemParameters.VirtualScreenWidth);
            }
            else
            {
                UpdateLayoutWidth(Width);
            }
        }
        private void windowClosing(object sender, CancelEventArgs e)
        {
            if (Settings.Default.OptionsHide)
            {
                // With OptionsHide set, closing only hides the window to the tray; otherwise the
                // process exits.
                e.Cancel = true;
                WindowHide();
            }
            else
            {
                WindowClose();
            }
        }
        private void windowRendere(object sender, EventArgs e)
        {
            // Runs after windowLoaded, so Lang and Drive already exist when the language list and
            // the connection check need them.
            InitLanguageControll();
            CheckConnect();
            LockDialog();
        }
        private void tabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that also bubbles up from selectors inside the
            // tabs, which is why IsAdd prevents repeated resets while the add tab stays selected.
            if (tbiAddNew.IsSelected)
            {
                if (!IsEditSite)
                {
                    if (!IsAdd)
                    {
                        UpdateAddTabUI();
                        IsAdd = true;
                    }

                }
            }
            else
            {
                IsAdd = false;
            }
            if (tbiDrive.IsSelected)
            {
                // The login panel shows only when the drive is neither connecting nor connected; a
                // connected drive that is not connecting changes no panel here.
                if (!Drive.IsConnecting && !Drive.IsConnected)
                {
                    gridOneDriveLogin.Visibility = Visibility.Visible;
                }
                else
                {
                    if (Drive.IsConnecting)
                    {
                        gridOneDriveLogined.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        private void cbWindowColorSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The accent name comes from the Tag of the selected ComboBoxItem, and the theme
            // toggle picks BaseDark or BaseLight. The -1 guard avoids casting a null SelectedItem.
            if (cbWindowColor.SelectedIndex != -1)
            {
                if (toggleTheme.IsChecked.GetValueOrDefault())
                    ThemeManager.ChangeAppStyle(System.Windows.Application.Current, ThemeManager.GetAccent(((ComboBoxItem)cbWindowColor.SelectedItem).Tag.ToString()), ThemeManager.GetAppTheme("BaseDark"));
                else
                    ThemeManager.ChangeAppStyle(System.Windows.Application.Current, ThemeManager.GetAccent(((ComboBoxItem)cbWindowColor.SelectedItem).Tag.ToString()), ThemeManager.GetAppTheme("BaseLight"));
            }
        }
        /// <summary>
        /// Keeps the current accent and switches the base theme to dark; the handler below does the
        /// same for light.
        /// </summary>
        private void toggleThemeChecked(object sender, RoutedEventArgs e)
        {
            if (cbWindowColor.SelectedIndex != -1)
            {
                ThemeManager.ChangeAppStyle(System.Windows.Application.Current, ThemeManager.GetAccent(((ComboBoxItem)cbWindowColor.SelectedItem).Tag.ToString()), ThemeManager.GetAppTheme("BaseDark"));
            }
        }
        private void toggleThemeUnchecked(object sender, RoutedEventArgs e)
        {
            if (cbWindowColor.SelectedIndex != -1)
            {
                ThemeManager.ChangeAppStyle(System.Windows.Application.Current, ThemeManager.GetAccent(((ComboBoxItem)cbWindowColor.SelectedItem).Tag.ToString()), ThemeManager.GetAppTheme("BaseLight"));
            }
        }
        /// <summary>
        /// Creates or removes the autostart shortcut at once when the toggle changes.
        /// </summary>
        private void toggleStartupChecked(object sender, RoutedEventArgs e)
        {
            CreateStartupShortcut(true);
        }
        private void toggleStartupUnchecked(object sender, RoutedEventArgs e)
        {
            CreateStartupShortcut(false);
        }
        private void cbLanguageListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the selection changes made while InitLanguageControll fills the list, and the
            // change to no selection.
            if (IsInitLanguages)
                return;
            if (cbLanguageList.SelectedIndex == -1)
                return;
            else
            {
                var itm = cbLanguageList.SelectedItem as LanguageListItem;
                Lang.Set(itm.culture);
            }
        }

        private void lbGroupsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbGroups.SelectedIndex != -1)
            {
                CurrentGroup = lbGroups.SelectedItem as Group;
                // Common groups (Favorite and Default) can be neither renamed nor deleted, so
                // their buttons are disabled. When the selection is cleared, CurrentGroup keeps
                // its last value.
                if (CurrentGroup.IsComon)
                {
                    btnDeleteGroup.IsEnabled = false;
                    btnEditGroup.IsEnabled = false;
                }
                else
                {
                    btnDeleteGroup.IsEnabled = true;
                    btnEditGroup.IsEnabled = true;
                }
            }
        }
        private void btnOpenGroupClick(object sender, RoutedEventArgs e)
        {
            if (lbGroups.SelectedIndex != -1)
            {
                CurrentSites.Clear();

                // Shows the full group before the search box is cleared below.
                CurrentGroup.Sites.ForEach(CurrentSites.Add);

                // The header starts with the group's own Count; the search handler later rewrites
                // it with the number of sites shown.
                siteList.Header = $"{CurrentGroup.Name}, {CurrentGroup.Count}";
                // When the box held text, clearing it raises TextChanged. That refills the list
                // and rewrites the header from CurrentSites.Count.
                tbSearchSite.Text = "";
                lbSites.Items.Refresh();

                siteList.IsOpen = true;
            }
        }

        private async void btnClearGroupClick(object sender, RoutedEventArgs e)
        {
            if (lbGroups.SelectedIndex != -1)
            {
                // Common groups are refused before any confirmation is asked.
                if (CurrentGroup.IsComon)
                {
                    await DialogManager.ShowMessageAsync(this, TryFindResource("lang_danger").ToString(), TryFindResource("lang_cantClearGroup").ToString());
                    return;
                }

                // dangerDialogSettings supplies the localized yes and no button texts; only the
                // affirmative answer continues.
                if (await DialogManager.ShowMessageAsync(this, TryFindResource("lang_danger").ToString(), TryFindResource("lang_danClearGroup").ToString(), MessageDialogStyle.AffirmativeAndNegative, dangerDialogSettings) == MessageDialogResult.Affirmative)
                {
                    // The group's sites are discarded, not moved, and the change is saved at once.
                    CurrentGroup.Sites.Clear();
                    Sites.Save(PathSite);

                    UpdateDisplayGroups();
                    lbGroups.Items.Refresh();

                    Notify.BuildMenuVoid();
                }
            }
        }
        private async void btnEditGroupClick(object sender, RoutedEventArgs e)
        {
            if (lbGroups.SelectedIndex != -1)
            {
                if (CurrentGroup.IsComon)
                {
                    await DialogManager.ShowMessageAsync(this, TryFindResource("lang_danger").ToString(), TryFindResource("lang_cantClearGroup").ToString());
                    return;
                }
                // Tells btnWorkWithGroupClick to rename CurrentGroup instead of adding a group;
                // the same dialog serves both cases.
                IsEditGroup = true;
                GetGroupTB("DialogAddGroup").Text = CurrentGroup.Name;
                await DialogManager.ShowMetroDialogAsync(this, GetDialog("DialogAddGroup"));
            }
        }
        private async void btnDeleteGroupClick(object sender, RoutedEventArgs e)
        {
            if (lbGroups.SelectedIndex != -1)
            {
                if (CurrentGroup.IsComon)
                {
                    await DialogManager.ShowMessageAsync(this, TryFindResource("lang_danger").ToString(), TryFindResource("lang_cantDeleteGroup").ToString());
                    return;
                }

                if (await DialogManager.ShowMessageAsync(this, TryFindResource("lang_danger").ToString(), TryFindResource("lang_danDeleteGroup").ToString(), MessageDialogStyle.AffirmativeAndNegative, dangerDialogSettings) == MessageDialogResult.Affirmative)
                {
                    // The group's sites move into Default before the group is removed, so deleting
                    // a group never drops its sites.
                    Sites.Default.Sites.AddRange(CurrentGroup.Sites);
                    Sites.CustomGroups.Remove(CurrentGroup);
                    Sites.Save(PathSite);

                    UpdateDisplayGroups();
                    lbGroups.Items.Refresh();

                   
                    Notify.BuildMenuVoid();
                    // The add and edit combo boxes still list the removed group until they are
                    // rebuilt.
                    bGroupsAddEditDialog();
                }
            }
        }
        private async void btnAddGroupClick(object sender, RoutedEventArgs e)
        {
            // Switches the shared dialog to add mode with an empty name.
            IsEditGroup = false;
            GetGroupTB("DialogAddGroup").Text = "";
            await DialogManager.ShowMetroDialogAsync(this, GetDialog("DialogAddGroup"));
        }
        /// <summary>
        /// Validates the name from the shared group dialog, then renames or adds a group, saves,
        /// refreshes everything and closes the dialog. On a validation message the dialog stays
        /// open.
        /// </summary>
        private async void btnWorkWithGroupClick(object sender, RoutedEventArgs e)
        {
            var dialog = GetDialog("DialogAddGroup");

            string text = GetGroupTB("DialogAddGroup").Text;

            if (String.IsNullOrWhiteSpace(text))
            {
                await DialogManager.ShowMessageAsync(this, TryFindResource("lang_infoTitle").ToString(), TryFindResource("lang_inputGroupName").ToString());
                return;
            }

            // Comparisons are exact and case-sensitive: "favorite" passes here when the fixed
            // group's name is "Favorite".
            if (text == Sites.Favorite.Name || text == Sites.Default.Name)
            {
                await DialogManager.ShowMessageAsync(this, TryFindResource("lang_exception").ToString(), TryFindResource("lang_groupExistsException").ToString());
                return;
            }

            // Renaming a group to its unchanged name also fails here, since that group is itself
            // in CustomGroups.
            foreach (Group group in Sites.CustomGroups)
            {
                if (group.Name == text)
                {
                    await DialogManager.ShowMessageAsync(this, TryFindResource("lang_exception").ToString(), TryFindResource("lang_groupExistsException").ToString());
                    return;
                }
            }
            if (IsEditGroup)
            {
                CurrentGroup.Name = text;
            }
            else
            {
                Sites.CustomGroups.Add(new Group { Name = text, Sites = new List<Site>(), IsComon = false });
            }
            Sites.Save(PathSite);

            UpdateDisplayGroups();
            lbGroups.Items.Refresh();
            Notify.BuildMenuVoid();

            bGroupsAddEditDialog();

            await DialogManager.HideMetroDialogAsync(this, dialog);
        }
        private async void btnWorkWithGroupCancelClick(object sender, RoutedEventArgs e)
        {
            await DialogManager.HideMetroDialogAsync(this, GetDialog("DialogAddGroup"));
        }

        private void btnOpenSiteClick(object sender, RoutedEventArgs e)
        {
            OpenSite();
        }
        /// <summary>
        /// Filters CurrentGroup by a case-insensitive substring of the site name. For example,
        /// "mail" matches "Gmail". Null or whitespace text restores the whole group.
        /// </summary>
        private void tbSearchSiteTextChanged(object sender, TextChangedEventArgs e)
        {
            string search = tbSearchSite.Text;
            if (!String.IsNullOrWhiteSpace(search))
            {
                CurrentSites.Clear();
                foreach (Site site in CurrentGroup.Sites)
                {
                    if (site.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        CurrentSites.Add(site);
                    }
                }
            }
            else
            {
                CurrentSites.Clear();
                CurrentGroup.Sites.ForEach(CurrentSites.Add);
            }
            // Shows the number of sites listed, so "Work, 2" after a search that matches two of
            // five.
            siteList.Header = $"{CurrentGroup.Name}, {CurrentSites.Count}";
            lbSites.Items.Refresh();
        }
        /// <summary>
        /// Copies the value of the chosen row to the clipboard as soon as it is selected.
        /// </summary>
        private void lbOpenedSiteClick(object sender, SelectionChangedEventArgs e)
        {
            if (lbOpenedSite.SelectedIndex != -1)
            {
                var row = lbOpenedSite.SelectedItem;
                // The rows are KeyValuePair<string, string> items from OpenedSite; reflection
                // reads their Value property without naming the type.
                System.Windows.Clipboard.SetText(row.GetType().GetProperty("Value").GetValue(row, null) as string);
            }
        }
        private void lbSitesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbSites.SelectedIndex != -1)
            {
                // Kept as the site that OpenSite and EditSite work on; clearing the selection
                // leaves the previous site in place.
                CurrentSite = lbSites.SelectedItem as Site;
            }
        }
    }
}
