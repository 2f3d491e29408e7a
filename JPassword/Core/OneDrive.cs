/*
 * Connects the app to a OneDrive account through the Live SDK and syncs a JSON export of the saved
 * sites with a "JPassword" folder there. On construction, a refresh token kept in settings lets
 * PreLogin restore a session without a browser. Otherwise Login opens a browser window, and OnAuth
 * exchanges the code it returns for a session. Both paths end in Connect, which loads the user's
 * name and picture, finds or creates the folder, sets RootFolderId and raises Logined. Sync needs
 * that session and folder id, and afterwards UpdateInfo writes the folder's size and update time
 * to the window. The SDK reads and stores the refresh token through the IRefreshTokenHandler
 * methods, which share TokenInfo with Settings.Default.Token.
 */
using JPassword.Properties;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Live;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace JPassword.Core
{
    /// <summary>
    /// To use the below code you need:
    /// - Install Live SDK for Windows(8 and Phone 8) (http://msdn.microsoft.com/en-us/live/bb975923.aspx)
    /// - Add Microsoft.Live.dll assembly to references of the project
    /// </summary>
    public class OneDrive : IRefreshTokenHandler
    {
        /// <summary>
        /// Used for the login URL and the auth code exchange. PreLogin builds a separate client for
        /// its silent sign-in.
        /// </summary>
        private LiveAuthClient AuthClient;
        /// <summary>
        /// Refresh token handed to the SDK. GetToken sets it from settings, SaveRefreshTokenAsync
        /// replaces it, and Logout clears it to null.
        /// </summary>
        private RefreshTokenInfo TokenInfo;
        /// <summary>
        /// Null until PreLogin or OnAuth succeeds. Every LiveConnectClient built below is created
        /// from it.
        /// </summary>
        private LiveConnectSession session;
        private MainWindow window;
        public OneDriveUser User { get; private set; }
        /// <summary>
        /// Last result passed to OnAuth, kept even when it carries no code.
        /// </summary>
        public OneDriveAuthResult authResult { get; set; }

        private string ClientID = "YOUR_LIVE_CLIENT_ID";
        /// <summary>
        /// Requested in the login URL. The offline access scope is what makes the service issue the
        /// refresh token that SaveRefreshTokenAsync persists.
        /// </summary>
        private string[] Scopes = new string[] { "wl.signin", "wl.basic", "wl.photos", "wl.share", "wl.skydrive", "wl.skydrive_update", "wl.work_profile", "wl.offline_access" };

        /// <summary>
        /// Raised only at the end of Connect, after the cloud folder has been found or created.
        /// </summary>
        public event Action Logined;
        public event Action ErrorLogin;

        public string RootFolderId { get; private set; }
        /// <summary>
        /// The folder's reported size divided by 1024; UpdateInfo shows it with the KB label.
        /// </summary>
        public double RootFolderSize { get; private set; }
        public DateTime LastUpdate { get; private set; }

        public bool IsConnected { get; private set; }
        /// <summary>
        /// Set at the start of Login and PreLogin. Cleared when Connect finishes or when PreLogin's
        /// sign-in is rejected.
        /// </summary>
        public bool IsConnecting { get; private set; }

        public OneDrive(MainWindow window)
        {
            this.window = window;
            AuthClient = new LiveAuthClient(ClientID, this);
            User = new OneDriveUser();
            // PreLogin is async void, so the constructor returns before the silent login finishes;
            // callers learn the outcome only through Logined or ErrorLogin.
            if (GetToken())
                PreLogin();

        }

        #region API Methonds

        public void Login()
        {
            IsConnecting = true;
            string url = AuthClient.GetLoginUrl(Scopes);
            // Redirect page for desktop OAuth clients. OneDriveLogin watches for it and hands the
            // result to OnAuth.
            string desktopUrl = "https://login.live.com/oauth20_desktop.srf";
            OneDriveLogin drive = new OneDriveLogin(this, url,desktopUrl,OnAuth);
            drive.Show();
            drive.Browser();
        }

        public void Logout()
        {
            // Only the local state is cleared, with no sign-out call to the service. With the
            // token emptied, the next GetToken returns false and a browser login is needed.
            Settings.Default.Token = "";
            Settings.Default.Save();
            TokenInfo = null;
            session = null;
            IsConnected = false;
        }

        public void ReLogin()
        {
            // Does nothing while connected. Otherwise it prefers the saved token and falls back to
            // the browser only when none is stored.
            if (IsConnected) return;
            IsConnecting = false;
            if(GetToken())
            {
                PreLogin(); return;
            }
            Login();
        }

        public async Task Sync(bool OutPC)
        {
            // Without a connection nothing runs, not even the finally block's UpdateInfo.
            if (window.CheckForInternetConnection())
            {
                try
                {
                    window.ProccesAnimation.Visibility = System.Windows.Visibility.Visible;
                    // True uploads the local export to the cloud folder; false downloads the cloud
                    // copy and merges it locally.
                    if (OutPC)
                    {
                        string PathToSites = window.BeforeSync();
                        // The stream is disposed before the delete below runs, because a file
                        // still open here would block File.Delete. Overwrite replaces a same-named
                        // file in the cloud folder. The local export is deleted even when the
                        // upload fails.
                        try
                        {
                            using (FileStream stream = System.IO.File.Open(PathToSites, FileMode.Open))
                                await Upload(RootFolderId, System.IO.Path.GetFileName(PathToSites), stream);
                        }
                        finally
                        {
                            if (System.IO.File.Exists(PathToSites)) System.IO.File.Delete(PathToSites);
                        }
                        PathToSites = null;
                        // The return still runs the outer finally, so the labels refresh and the
                        // animation hides after an upload too.
                        return;
                    }
                    // Temporary download target in the working directory. For example, a setting
                    // of "sites" gives "<cwd>/sites.json", and the matching cloud file must be
                    // named "sites.json".
                    string PathFile = string.Format(@"{0}/{1}.json", Directory.GetCurrentDirectory(), Settings.Default.MultiNameSitesInCloud);
                    var Items = await GetFiles(RootFolderId);
                    string file = string.Format("{0}.json", Settings.Default.MultiNameSitesInCloud);
                    dynamic data = Items.Result;
                    // Every item whose name matches is downloaded to the same path. If none
                    // matches, nothing is downloaded and AfterSync still receives the path.
                    foreach (var it in data.data)
                    {
                        if (it.name == file)
                        {
                            await Download(it.id, PathFile);
                        }
                    }
                    window.Sites  = window.AfterSync(PathFile);
                    window.UpdateAfterSync();
                   
                    // The temporary copy is removed before the merged sites are written to the
                    // window's own site file.
                    if (File.Exists(PathFile)) File.Delete(PathFile);
                    window.Sites.Save(window.PathSite);
                    PathFile = null;
                }
                catch (Exception ex)
                {
                    // A failed upload or download is shown, not taken for a finished sync.
                    await window.ShowMessageAsync(window.TryFindResource("lang_exception").ToString(), ex.Message);
                }
                finally
                {
                    // UpdateInfo is async void and not awaited, so the labels may update after
                    // Sync returns.
                    UpdateInfo();
                    window.ProccesAnimation.Visibility = System.Windows.Visibility.Hidden;
                }
            }

        }


        #endregion 

        #region Api 2.0

        public void OnErrorLogin()
        {
            if (ErrorLogin != null)
                ErrorLogin();
        }

        /// <summary>
        /// Uploads into folderId with overwrite, so repeated syncs keep a single file of that name.
        /// </summary>
        private async Task Upload(string folderId, string fileName, Stream stream)
        {
            try
            {
                LiveConnectClient client = new LiveConnectClient(session);
                await client.UploadAsync(folderId, fileName, stream, OverwriteOption.Overwrite);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// GetAsync on the file id returns its metadata; its source field is a direct download URL
        /// that WebClient then saves to location.
        /// </summary>
        private async Task Download(string id, string location)
        {
            try
            {
                LiveConnectClient client = new LiveConnectClient(session);
                LiveOperationResult liveoperation = await client.GetAsync(id);
                dynamic response = liveoperation.Result;
                string source = response.source;
                using (WebClient web = new WebClient())
                    await web.DownloadFileTaskAsync(source, location);
            }catch(Exception) { throw; }
        }

        /// <summary>
        /// Appending "/files" lists the folder's children; the result's data array holds each
        /// item's name and id.
        /// </summary>
        private async Task<LiveOperationResult> GetFiles(string id)
        {
            LiveConnectClient client = new LiveConnectClient(session);
            return await client.GetAsync(id + "/files");
        }

        private bool GetToken()
        {
            // A token of only whitespace counts as none.
            if (!string.IsNullOrWhiteSpace(Settings.Default.Token))
            { 
                TokenInfo = new RefreshTokenInfo(Settings.Default.Token);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reformats an ISO-style stamp: "yyyy-MM-ddTHH:mm:ss+0000" becomes "yyyy.MM.dd HH:mm:ss".
        /// Only a "+0000" offset is removed; any other offset stays.
        /// </summary>
        private string GetNormalDate(string date)
        {
            date = date.Replace("T", " ");
            date = date.Replace('-', '.');
            date =  date.Replace("+0000", "");
            return date;
        }

        private async void PreLogin()
        {
            try
            {


                IsConnecting = true;

                // InitializeAsync asks RetrieveRefreshTokenAsync for TokenInfo and tries to turn
                // it into a session.
                LiveLoginResult loginResult = await new LiveAuthClient(ClientID, this).InitializeAsync();
                if (loginResult.Status == LiveConnectSessionStatus.Connected)
                {
                    session = loginResult.Session;
                    await Connect();
                }
                else
                {
                    // The stored token no longer signs in: it is dropped, so ReLogin offers the
                    // browser sign-in.
                    Logout();
                    IsConnecting = false;
                    OnErrorLogin();
                }
            }
            catch
            {
                // An exception raises ErrorLogin without calling Logout, so the saved token is
                // kept for the next attempt.
                if(ErrorLogin != null)
                    ErrorLogin();
            }
        }

        private async Task JPFolderExist()
        {
            try
            {
                LiveConnectClient client = new LiveConnectClient(session);
                // Lists only folders and albums at the drive root.
                LiveOperationResult result = await client.GetAsync("me/skydrive/files?filter=folders,albums");

                dynamic data = result.Result;

                foreach (dynamic folder in data.data)
                {
                    // The first item named exactly "JPassword" is used. If the loop finds none,
                    // the folder is created.
                    if (folder.name == "JPassword")
                    {
                        RootFolderId = folder.id;
                        RootFolderSize = (folder.size / 1024);
                        DateTime dt;
                        // If parsing fails, dt stays DateTime.MinValue and that becomes
                        // LastUpdate.
                        DateTime.TryParse(folder.updated_time, out dt);
                        LastUpdate = dt;
                        return;
                    }
                }
                await JPFolderCreate();

            }
            catch { throw; }
        }

        private async Task JPFolderCreate()
        {
            try
            {
                LiveConnectClient client = new LiveConnectClient(session);
                Dictionary<string, object> folder = new Dictionary<string, object>
                 {
                    { "name", "JPassword"},
                    { "description", "Telsanex Password's system folder"}
                };
                // Posting to the drive root creates the folder there, and the response carries the
                // new folder's id, size and update time.
                LiveOperationResult operationResult = await client.PostAsync("me/skydrive", folder);

                dynamic result = operationResult.Result;
                RootFolderId = result.id;
                RootFolderSize = (result.size / 1024);
                DateTime dt;
                DateTime.TryParse(result.updated_time, out dt);
                LastUpdate = dt;

            }
            catch { throw; }


        }

        /// <summary>
        /// Restores the profile's data
        /// </summary>
        private async Task Connect()
        {
            LiveConnectClient client = new LiveConnectClient(session);
            LiveOperationResult meResult = await client.GetAsync("me");

            dynamic me = meResult.Result;
            User.Name = me.name;

            LiveOperationResult pictureResult = await client.GetAsync("me/picture");

            dynamic picture = pictureResult.Result;

            // The ":UserTileStatic" part is removed from the picture location before it is turned
            // into an absolute Uri.
            string location = picture.location.Replace(":UserTileStatic", "");

            User.Ava = new System.Windows.Media.Imaging.BitmapImage(new Uri(location, UriKind.Absolute));

            await JPFolderExist();
            // Set only after JPFolderExist has filled RootFolderId, so a connected state means
            // Sync has a target folder.
            IsConnected = true;
            IsConnecting = false;
            if (Logined != null)
                Logined();

        }

        private async void OnAuth(OneDriveAuthResult authResult)
        {
            this.authResult = authResult;
            // A null code means nothing happens and no event is raised.
            if (authResult.AuthorizeCode != null)
            {
                try
                {
                    // Exchanging the code gives the SDK a refresh token, which it stores through
                    // SaveRefreshTokenAsync so later starts can log in silently.
                    session = await AuthClient.ExchangeAuthCodeAsync(authResult.AuthorizeCode);
                    await Connect();
                }
                catch
                {
                    IsConnected = false;
                    if (ErrorLogin != null)
                        ErrorLogin();
                }
            }
        }

        private async void UpdateInfo()
        {
            try
            {
                LiveConnectClient client = new LiveConnectClient(session);
                // Any failure is swallowed, and the finally block then shows the values from the
                // previous refresh.
                LiveOperationResult operationResult = await client.GetAsync(RootFolderId);
                dynamic result = operationResult.Result;
                RootFolderId = result.id;
                RootFolderSize = (result.size / 1024);
                DateTime dt;
                DateTime.TryParse(result.updated_time, out dt);
                LastUpdate = dt;
            }
            catch { }
            finally {
                window.lblDriveLastSync.Content = string.Format("{0} {1}",window.TryFindResource("lang_cloudLastSync"),LastUpdate);
                window.lblSpaceInDrive.Content = string.Format("{0} {1} {2}", window.TryFindResource("lang_cloudDriveSpace"),RootFolderSize, window.TryFindResource("lang_cloudKB"));
            }
        }


        public Task<RefreshTokenInfo> RetrieveRefreshTokenAsync()
        {
            // Runs on the thread pool and returns whatever TokenInfo holds, which is null when no
            // token was loaded.
            return Task.Factory.StartNew<RefreshTokenInfo>(() =>
            {
                return TokenInfo;
            });
        }

        public Task SaveRefreshTokenAsync(RefreshTokenInfo tokenInfo)
        {
            return Task.Factory.StartNew(() =>
            {
                TokenInfo = tokenInfo;
                // Only the token string is persisted; GetToken rebuilds a RefreshTokenInfo from it
                // at the next start.
                Settings.Default.Token = tokenInfo.RefreshToken;
                Settings.Default.Save();
            });
        }

        #endregion


    }
}
