// Stand-in for the Windows Script Host's IWshRuntimeLibrary, a COM library of the Windows shell,
// which is not rebuilt. Save writes a link file at the shortcut's path holding its target, so an
// install can be seen.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new Shortcut(pathLink);
        }

        private class Shortcut : IWshShortcut
        {
            private string pathLink;

            public Shortcut(string pathLink)
            {
                this.pathLink = pathLink;
            }

            public string TargetPath { get; set; }

            public void Save()
            {
                File.WriteAllText(pathLink, TargetPath);
            }
        }
    }
}
