// Stand-in for the Windows Script Host's WshShell (COM, not available to this build): its
// shortcut keeps what is set on it and Save writes the target, arguments and working directory,
// one "name=value" line each, to the shortcut's path. Compiled into JPassword. Not the real COM object.
// Hotkey, IconLocation, RelativePath, WindowStyle and Load only fill the interface: nothing calls them.
using System.IO;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }

        class WshShortcut : IWshShortcut
        {
            public WshShortcut(string fullName)
            {
                FullName = fullName;
            }

            public string FullName { get; private set; }
            public string Arguments { get; set; }
            public string Description { get; set; }
            public string Hotkey { get; set; }
            public string IconLocation { get; set; }
            public string RelativePath { set { } }
            public string TargetPath { get; set; }
            public int WindowStyle { get; set; }
            public string WorkingDirectory { get; set; }

            public void Load(string PathLink)
            {
            }

            public void Save()
            {
                File.WriteAllLines(FullName, new[]
                {
                    "TargetPath=" + TargetPath,
                    "Arguments=" + Arguments,
                    "WorkingDirectory=" + WorkingDirectory
                });
            }
        }
    }
}
