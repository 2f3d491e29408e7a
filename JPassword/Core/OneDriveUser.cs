/*
 * Carries a user's name and a BitmapImage together as one plain data object.
 */
using System.Windows.Media.Imaging;

namespace JPassword.Core
{
    public class OneDriveUser
    {
        public string Name { get; set; }
        public BitmapImage Ava { get; set; }
    }
}
