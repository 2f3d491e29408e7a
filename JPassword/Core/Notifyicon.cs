/*
 * Puts a tray icon with a context menu in front of a MainWindow and passes its clicks on to that
 * window. The constructor shows the icon and creates the fixed command items through InitItems.
 * The menu gets its entries only when BuildMenuVoid runs, either directly or queued on the
 * window's dispatcher by BuildMenu. Fixed items are routed through MenuClick by their Tag and
 * favorite items through MenuSiteClick by their text, and both handlers read or change the
 * window's hidden state, current site and selected tab.
 */
using System;
using System.Windows.Forms;
using PasswordFormat;
using System.Windows;
using System.Threading.Tasks;

namespace JPassword.Core
{

    public class Notifyicon
    {

        #region Fields

        public NotifyIcon Icon { get; set; }

        public ContextMenuStrip Menu { get; set; }

        ToolStripMenuItem menuOpen;

        ToolStripMenuItem menuAdd;

        ToolStripMenuItem menuGroup;

        ToolStripMenuItem menuOneDrive;

        ToolStripMenuItem menuOptions;

        ToolStripMenuItem menuExit;

        MainWindow window;

        /// <summary>
        /// Only set in the constructor; InitItems reads it to label the first item as open or hide,
        /// so later label changes go through UpdateOpen.
        /// </summary>
        bool IsHide;

        #endregion //Fields



        #region Constructor

        public Notifyicon(MainWindow window, bool IsHide)
        {

            this.window = window;
            this.IsHide = IsHide;

            Icon = new System.Windows.Forms.NotifyIcon();
            Menu = new ContextMenuStrip();

            Icon.Icon = Properties.Resources.notify;
            Icon.Text = "Jesus Password";
            Icon.Visible = true;
            Icon.ContextMenuStrip = Menu;

            // Double-click only brings a hidden window back; hiding is done through the Open item.
            Icon.MouseDoubleClick += IconMouseDoubleClick;

            // Creates the items without adding them, so the menu stays empty until BuildMenuVoid
            // runs.
            InitItems();

        }

        #endregion //Constructor



        #region Method

        public void InitItems()
        {

            // The first item's label follows the state given at construction, while its Tag stays
            // Open, so MenuClick toggles the window either way.
            if (IsHide)
            {
                menuOpen = new ToolStripMenuItem(window.TryFindResource("lang_cmOpen").ToString());
            }
            else
            {
                menuOpen = new ToolStripMenuItem(window.TryFindResource("lang_cmHide").ToString());
            }

            // Each key must resolve to a resource, because TryFindResource returns null for a
            // missing key and ToString would then throw.
            menuAdd = new ToolStripMenuItem(window.TryFindResource("lang_cmAdd").ToString());
            menuGroup = new ToolStripMenuItem(window.TryFindResource("lang_cmGroup").ToString());            
            menuOneDrive = new ToolStripMenuItem(window.TryFindResource("lang_cmDrive").ToString());            
            menuOptions = new ToolStripMenuItem(window.TryFindResource("lang_cmOptions").ToString());
            menuExit = new ToolStripMenuItem(window.TryFindResource("lang_cmExit").ToString());

            // The tags are fixed strings that MenuClick switches on, so the localized labels can
            // change without affecting dispatch.
            menuOpen.Tag = "Open";
            menuAdd.Tag = "Add";
            menuGroup.Tag = "Group";
            menuOneDrive.Tag = "Drive";
            menuOptions.Tag = "Options";
            menuExit.Tag = "Exit";

            menuOpen.Click += MenuClick;
            menuAdd.Click += MenuClick;
            menuGroup.Click += MenuClick;
            menuOneDrive.Click += MenuClick;
            menuOptions.Click += MenuClick;
            menuExit.Click += MenuClick;


        }

        /// <summary>
        /// Relabels the existing first item in place without rebuilding the menu.
        /// </summary>
        public void UpdateOpen(string txt)
        {
            menuOpen.Text = txt;
        }



        /// <summary>
        /// BuildMenuVoid, queued on the window's UI thread, which owns the menu.
        /// </summary>
        public async Task BuildMenu()
        {
            await window.Dispatcher.InvokeAsync(BuildMenuVoid);
        }

        public void BuildMenuVoid()
        {


            // Clearing first lets the method run repeatedly without duplicating entries; the fixed
            // items are re-added as the same instances.
            Menu.Items.Clear();

            if (window.Sites.Favorite.Count > 0)
            {

                // Adds the first min(limit, count) favorites in list order: with a limit of 5 and
                // 3 favorites there are 3 items, and with 8 favorites only the first 5 appear. The
                // separator is still added when the limit is zero.
                for (int n = 0; n < Properties.Settings.Default.OptionsFavoriteLimit; n++)
                {

                    if (n < window.Sites.Favorite.Count)
                    {
                        ToolStripMenuItem mItem = new ToolStripMenuItem(window.Sites.Favorite.Sites[n].Name);
                        mItem.Click += MenuSiteClick;
                        Menu.Items.Add(mItem);
                    }

                }

                if (window.Sites.Favorite.Count > 0)
                {
                    Menu.Items.Add(new ToolStripSeparator());
                }
            }


            Menu.Items.Add(menuOpen);
            Menu.Items.Add(menuAdd);
            Menu.Items.Add(menuGroup);
            Menu.Items.Add(menuOneDrive);
            Menu.Items.Add(menuOptions);
            Menu.Items.Add(new ToolStripSeparator());
            Menu.Items.Add(menuExit);

        }

        /// <summary>
        /// Recreates the fixed items with labels from the current resources and rebuilds the menu
        /// at once; it calls BuildMenuVoid directly, so it must already be running on the window's
        /// thread.
        /// </summary>
        public void Localization()
        {
            InitItems();
            BuildMenuVoid();
        }

        #endregion //Method


        #region Events

        void MenuSiteClick(object sender, EventArgs e)
        {

            // The site is looked up again by its displayed name, since the item carries no other
            // reference to it.
            string name = (sender as ToolStripMenuItem).Text;

            Site site = window.Sites.Favorite.GetByName(name);

            // The branches are tried in order. A visible window with the separate-window option
            // opens a card even under lock, but a hidden one does so only without lock. For
            // example, hidden with separate window on and lock on falls through to the lock
            // branch.
            if (!window.IsHiden && Properties.Settings.Default.OptionsOpenSiteOtherWindow)
            {
                SiteCard sCard = new SiteCard(window, site, window.Sites.Favorite);
                sCard.Show();
                return;
            }

            if (window.IsHiden && Properties.Settings.Default.OptionsOpenSiteOtherWindow && !Properties.Settings.Default.OptionsLock)
            {
                SiteCard sCard = new SiteCard(window, site, window.Sites.Favorite);
                sCard.Show();
                return;
            }

            if (Properties.Settings.Default.OptionsLock)
            {

                if (window.IsHiden)
                {
                    window.WindowShow();
                }

                // The site is opened only from the callback passed to LockDialog, after the window
                // has been shown for the dialog.
                window.LockDialog(() =>
                {

                    window.CurrentSite = site;
                    window.CurrentGroup = window.Sites.Favorite;
                    window.OpenSite();

                });

                return;


            }

            // Without lock or a separate window, the site opens in the main window with the
            // favorites group as its current group.
            if (window.IsHiden)
            {
                window.WindowShow();
            }

            window.CurrentSite = site;
            window.CurrentGroup = window.Sites.Favorite;
            window.OpenSite();


        }

        void MenuClick(object sender, EventArgs e)
        {

            // The Tag is read rather than the Text, so this works in any language; an unknown tag
            // matches no case and does nothing.
            string strtag = (sender as ToolStripMenuItem).Tag.ToString();

            switch (strtag)
            {

                // Toggles visibility, which matches the first item's open or hide label.
                case "Open":
                    {

                        if (window.IsHiden)
                        {
                            window.WindowShow();
                        }
                        else
                        {
                            window.WindowHide();
                        };
                        
                        break;
                    }
                case "Add":
                    {

                        // Each page command shows a hidden window first, then selects its tab.
                        if (window.IsHiden)
                        {
                            window.WindowShow();
                        }
                        window.tbiAddNew.IsSelected = true;

                        break;
                    }

                case "Group":
                    {

                        if (window.IsHiden)
                        {
                            window.WindowShow();
                        }
                        window.tbiGroups.IsSelected = true;
                        break;
                    }
                case "Drive":
                    {

                        if (window.IsHiden)
                        {
                            window.WindowShow();
                        }
                        window.tbiDrive.IsSelected = true;
                        break;
                    }
                case "Options":
                    {

                        if (window.IsHiden)
                        {
                            window.WindowShow();
                        }
                        window.tbiOpt.IsSelected = true;
                        break;
                    }
                case "Exit":
                    {
                        // Exit is the one command that never shows the window first.
                        window.WindowClose();                        
                        break;
                    }

            }


        }

        void IconMouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            if (window.IsHiden)
            {
                window.WindowShow();
            }
        }

        #endregion //Events




    }
}
