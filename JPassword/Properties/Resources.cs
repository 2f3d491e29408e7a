using System.Drawing;
using System.IO;

namespace JPassword.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// The tray icon, Properties/notify.ico: a blank placeholder until the program has its
        /// own artwork.
        /// </summary>
        internal static Icon notify
        {
            get
            {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("JPassword.Properties.notify.ico"))
                {
                    return new Icon(stream);
                }
            }
        }
    }
}
