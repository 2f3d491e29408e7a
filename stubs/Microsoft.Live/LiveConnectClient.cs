// Stand-in for the Live SDK's drive client (LiveConnectClient and its types): a small working
// drive kept in the local folder %LOCALAPPDATA%\LiveDrive, one subfolder a cloud folder. Ids are
// "folder.<name>" and "file.<folder>/<name>"; names, sizes and times come from the folder itself.
// Paths served: "me", "me/picture", "me/skydrive/files" (the folders), "<folder id>",
// "<folder id>/files", "<file id>" (its "source" is a file URI), a new folder by PostAsync to
// "me/skydrive", and UploadAsync into a folder. Not the real SDK.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Live
{
    /// <summary>
    /// This stub has only Overwrite, while the SDK's enum also offers DoNotOverwrite and Rename.
    /// </summary>
    public enum OverwriteOption
    {
        Overwrite
    }

    public class LiveOperationResult
    {
        /// <summary>
        /// The answer's fields; it is an ExpandoObject, so it can be read through dynamic too.
        /// </summary>
        public IDictionary<string, object> Result { get; private set; }

        internal LiveOperationResult(IDictionary<string, object> result)
        {
            Result = result;
        }
    }

    public class LiveConnectClient
    {
        const string FolderPrefix = "folder.";
        const string FilePrefix = "file.";

        // A grey one-pixel PNG, the picture of a user who has none in the drive folder.
        const string BlankPicture = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNoaGgAAAMEAYFL09IQAAAAAElFTkSuQmCC";

        static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LiveDrive");

        public LiveConnectClient(LiveConnectSession session)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session", "Not signed in.");
            }
            Directory.CreateDirectory(Root);
        }

        public Task<LiveOperationResult> GetAsync(string path)
        {
            return Task.Run(() => new LiveOperationResult(Get(path)));
        }

        public Task<LiveOperationResult> PostAsync(string path, IDictionary<string, object> body)
        {
            return Task.Run(() =>
            {
                if (path != "me/skydrive")
                {
                    throw new ArgumentException("Folders are made only in me/skydrive.", "path");
                }
                return new LiveOperationResult(Describe(Directory.CreateDirectory(Path.Combine(Root, (string)body["name"]))));
            });
        }

        public Task<LiveOperationResult> UploadAsync(string folderId, string fileName, Stream inputStream, OverwriteOption option)
        {
            return Task.Run(() =>
            {
                string path = Path.Combine(FolderPath(folderId), fileName);
                // FileMode.Create replaces any file of that name whatever option is passed,
                // whereas the SDK honours the option and can refuse or rename instead.
                using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    inputStream.CopyTo(file);
                }
                return new LiveOperationResult(Describe(new FileInfo(path)));
            });
        }

        static IDictionary<string, object> Get(string path)
        {
            IDictionary<string, object> result = new ExpandoObject();
            if (path == "me")
            {
                result["id"] = "me";
                result["name"] = Environment.UserName;
            }
            else if (path == "me/picture")
            {
                string picture = Path.Combine(Root, "picture.png");
                if (!File.Exists(picture))
                {
                    File.WriteAllBytes(picture, Convert.FromBase64String(BlankPicture));
                }
                result["location"] = new Uri(picture).AbsoluteUri;
            }
            else if (path.StartsWith("me/skydrive/files"))
            {
                result["data"] = new DirectoryInfo(Root).GetDirectories().Select(Describe).ToList<object>();
            }
            else if (path.StartsWith(FolderPrefix) && path.EndsWith("/files"))
            {
                string folder = FolderPath(path.Substring(0, path.Length - "/files".Length));
                result["data"] = new DirectoryInfo(folder).GetFiles().Select(Describe).ToList<object>();
            }
            else if (path.StartsWith(FolderPrefix))
            {
                result = Describe(new DirectoryInfo(FolderPath(path)));
            }
            else if (path.StartsWith(FilePrefix))
            {
                FileInfo file = new FileInfo(Path.Combine(Root, path.Substring(FilePrefix.Length)));
                if (!file.Exists)
                {
                    throw new FileNotFoundException("No such file in the drive.", path);
                }
                result = Describe(file);
                result["source"] = new Uri(file.FullName).AbsoluteUri;
            }
            else
            {
                throw new ArgumentException("Unknown path: " + path, "path");
            }
            return result;
        }

        static string FolderPath(string folderId)
        {
            string folder = folderId.StartsWith(FolderPrefix) ? Path.Combine(Root, folderId.Substring(FolderPrefix.Length)) : null;
            if (folder == null || !Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException("No such folder in the drive: " + folderId);
            }
            return folder;
        }

        static IDictionary<string, object> Describe(DirectoryInfo folder)
        {
            IDictionary<string, object> item = Describe(folder, FolderPrefix + folder.Name);
            item["size"] = folder.GetFiles().Sum(f => f.Length);
            return item;
        }

        static IDictionary<string, object> Describe(FileInfo file)
        {
            IDictionary<string, object> item = Describe(file, FilePrefix + file.Directory.Name + "/" + file.Name);
            item["size"] = file.Length;
            return item;
        }

        static IDictionary<string, object> Describe(FileSystemInfo info, string id)
        {
            IDictionary<string, object> item = new ExpandoObject();
            item["id"] = id;
            item["name"] = info.Name;
            item["updated_time"] = info.LastWriteTimeUtc.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'");
            return item;
        }
    }
}
