/*
 * Installs the bundled application by copying embedded resources into a fixed folder and putting a
 * shortcut on the desktop. Main either runs Installer.DoInstall directly, when the first argument
 * is /S, or shows SetupForm, which calls the same method. DoInstall walks the Files table, writes
 * each resource under TargetDir, reports progress up to 90, then builds the shortcut and reports
 * 100.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ZallaVik
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // With /S no window is created and a null callback is passed, so DoInstall skips every
            // progress report.
            if (args.Length > 0 && args[0] == "/S")
            {
                // silent install
                Installer.DoInstall(null);
            }
            else
            {
                Application.Run(new SetupForm());
            }
        }
    }

    public static class Installer
    {
        /// <summary>
        /// Each row pairs a manifest resource name with the path, relative to the install folder,
        /// where it is written; backslashes in the second column produce subfolders.
        /// </summary>
        public static readonly string[,] Files = new string[,] {
            {"app.exe", "BrilaraDesktop.exe"},
            {"core.dll", "Microsoft.Web.WebView2.Core.dll"},
            {"wf.dll", "Microsoft.Web.WebView2.WinForms.dll"},
            {"loader.dll", "WebView2Loader.dll"},
            {"login.html", "web\\login.html"},
            {"star.js", "web\\starfield.js"},
            {"qr.js", "web\\qrcode.min.js"},
            {"horse.mp4", "web\\assets\\horse-run.mp4"}
        };

        public static string TargetDir()
        {
            // D: is used whenever its root exists, otherwise C:, with the same folder name on
            // either drive.
            string drive = Directory.Exists("D:\\") ? "D:\\" : "C:\\";
            return Path.Combine(drive, "千里马AI设计智能体");
        }

        public static string DoInstall(Action<int> progress)
        {
            string dir = TargetDir();
            Directory.CreateDirectory(dir);
            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            int total = Files.GetLength(0);
            for (int i = 0; i < total; i++)
            {
                string res = Files[i,0];
                string dst = Files[i,1];
                string outPath = Path.Combine(dir, dst);
                // Creates intermediate folders such as web\assets before writing; File.Create
                // overwrites any file already there.
                Directory.CreateDirectory(Path.GetDirectoryName(outPath));
                using (var rs = asm.GetManifestResourceStream(res))
                using (var fs = File.Create(outPath))
                    rs.CopyTo(fs);
                // Integer math keeps file copying within 0 to 90: with 8 rows the first report is
                // 1*90/8 = 11 and the last is 8*90/8 = 90.
                if (progress != null) progress((i + 1) * 90 / total);
            }
            // create shortcut via WScript
            string lnk = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "千里马AI设计智能体.lnk");
            // The type is first looked up as a .NET type name, then by COM ProgID; dynamic
            // late-binds CreateShortcut and the shortcut properties set below.
            Type t = Type.GetType("WScript.Shell") ?? Type.GetTypeFromProgID("WScript.Shell");
            dynamic shell = Activator.CreateInstance(t);
            var sc = shell.CreateShortcut(lnk);
            sc.TargetPath = Path.Combine(dir, "BrilaraDesktop.exe");
            sc.WorkingDirectory = dir;
            // The suffix ,0 selects the first icon stored in the executable.
            sc.IconLocation = Path.Combine(dir, "BrilaraDesktop.exe") + ",0";
            sc.Description = "千里马 AI 设计智能体";
            sc.Save();
            if (progress != null) progress(100);
            return dir;
        }
    }
}
