// Stand-in for Windows Script Host's shell object (WScript.Shell), which exists only on Windows.
// CreateShortcut(path).Save() writes the shortcut's four values to path as lines of text.
using System.IO;

namespace WScript
{
    public class Shell
    {
        public Shortcut CreateShortcut(string path) { return new Shortcut(path); }
    }

    public class Shortcut
    {
        private readonly string path;
        public string TargetPath, WorkingDirectory, IconLocation, Description;

        public Shortcut(string path) { this.path = path; }

        public void Save()
        {
            // Plain text lines, not Windows' binary .lnk format.
            Directory.CreateDirectory(Path.GetDirectoryName(path)); // as Windows' desktop always exists
            File.WriteAllLines(path, new[] { TargetPath, WorkingDirectory, IconLocation, Description });
        }
    }
}
