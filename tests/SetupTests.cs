/*
 * Tests the installer in three ways: running its assembly under mono with /S inside a temporary
 * target folder, driving the setup window through its single button, and checking the choice of
 * target folder. Each test gets a fresh temporary work folder holding target and desktop
 * subfolders. XDG_DESKTOP_DIR is pointed at desktop so the shortcut lands where AssertInstalled
 * reads it. Dispose restores the current folder before deleting the work tree. A drive path such
 * as C:\ is used here as a folder name under the current folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZallaVik;

// One class, so that the tests, which change the current folder, run one at a time.
public class SetupTests : IDisposable
{
    const string AppFolder = "千里马AI设计智能体";
    readonly string home = Environment.CurrentDirectory;
    /// <summary>
    /// A new GUID per test instance keeps runs from sharing files.
    /// </summary>
    readonly string work = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    readonly string desktop;

    public SetupTests()
    {
        desktop = Path.Combine(work, "desktop");
        Directory.CreateDirectory(Path.Combine(work, "target"));
        Directory.CreateDirectory(desktop);
        Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
    }

    public void Dispose()
    {
        // The current folder must leave work before it is deleted, since tests set it inside work.
        Environment.CurrentDirectory = home;
        Directory.Delete(work, true);
    }

    static int Run(string file, string args, string folder)
    {
        // With UseShellExecute off, WorkingDirectory becomes the child's current folder, so the
        // installer's C:\ path resolves inside target.
        var start = new ProcessStartInfo(file, args) { UseShellExecute = false, WorkingDirectory = folder };
        using (var p = Process.Start(start))
        {
            p.WaitForExit();
            return p.ExitCode;
        }
    }

    // Every payload file holds the bytes of its resource, and the shortcut points at the app.
    void AssertInstalled(string dir)
    {
        var asm = typeof(Installer).Assembly;
        for (int i = 0; i < Installer.Files.GetLength(0); i++)
        {
            var expected = new MemoryStream();
            asm.GetManifestResourceStream(Installer.Files[i, 0]).CopyTo(expected);
            Assert.Equal(expected.ToArray(), File.ReadAllBytes(Path.Combine(dir, Installer.Files[i, 1])));
        }
        string shortcut = File.ReadAllText(Path.Combine(desktop, AppFolder + ".lnk"));
        // The shortcut writes TargetPath as its first line, so only that line is checked.
        Assert.StartsWith(Path.Combine(Path.Combine("C:\\", AppFolder), "BrilaraDesktop.exe") + Environment.NewLine, shortcut);
    }

    [Fact]
    public void SilentInstallWritesThePayloadAndTheShortcut()
    {
        string target = Path.Combine(work, "target");
        Assert.Equal(0, Run("mono", "\"" + typeof(Installer).Assembly.Location + "\" /S", target));
        AssertInstalled(Path.Combine(target, "C:\\", AppFolder));
    }

    static void ClickAndWait(Button button)
    {
        button.PerformClick();
        // Pumps messages for up to 30 seconds until the button is enabled again, letting the
        // form's work run on this thread.
        var deadline = DateTime.Now.AddSeconds(30);
        while (!button.Enabled && DateTime.Now < deadline) Application.DoEvents();
    }

    [Fact]
    public void WindowInstallsThenOpensTheAppAndCloses()
    {
        Environment.CurrentDirectory = Path.Combine(work, "target");
        // Gives this thread a Windows Forms context, so the form's continuations run when
        // ClickAndWait calls DoEvents.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        var form = new SetupForm();
        form.Show();
        var controls = form.Controls.Cast<Control>().ToList();
        var button = controls.OfType<Button>().Single();
        var bar = controls.OfType<ProgressBar>().Single();

        // A file stands where the target folder goes: the failure is shown, and 安装 can be tried again.
        File.WriteAllText("C:\\", "");
        ClickAndWait(button);
        Assert.Contains(controls, c => c.Text.StartsWith("安装失败："));
        Assert.Equal("安  装", button.Text);
        File.Delete("C:\\");

        ClickAndWait(button);
        Assert.Equal(100, bar.Value);
        Assert.Contains(controls, c => c.Text == "安装完成 · 桌面快捷方式已创建");
        Assert.Equal("打开千里马", button.Text);
        string installed = Path.Combine(Environment.CurrentDirectory, "C:\\", AppFolder);
        AssertInstalled(installed);

        // Mono looks for C:\/… at the filesystem root: a link stands in for the drive.
        string link = "/" + AppFolder;
        // -sfn replaces any link left behind by an earlier run.
        Assert.Equal(0, Run("ln", "-sfn \"" + installed + "\" " + link, work));
        try
        {
            button.PerformClick();
            Assert.True(form.IsDisposed);
        }
        finally
        {
            // Removes the root link even when the assertion fails.
            Run("rm", "-f " + link, work);
        }
    }

    [Fact]
    public void TargetIsOnDWhenItExistsElseOnC()
    {
        Environment.CurrentDirectory = work;
        Assert.Equal(Path.Combine("C:\\", AppFolder), Installer.TargetDir());
        Directory.CreateDirectory("D:\\");
        Assert.Equal(Path.Combine("D:\\", AppFolder), Installer.TargetDir());
    }
}
