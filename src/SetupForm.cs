/*
 * Shows a fixed-size dark setup window with logo, titles, target path, progress bar, status line
 * and a single button. Clicking the button runs Installer.DoInstall on a BackgroundWorker and
 * feeds its percentages into the bar. On success the same button is rewired to start the installed
 * program and close the window; on failure it is re-enabled so the install can be tried again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

namespace ZallaVik
{
    public class SetupForm : Form
    {
        private ProgressBar bar;
        private Button btnInstall;
        private Label status;
        private Label pathLabel;

        public SetupForm()
        {
            this.Text = "千里马 AI 设计智能体 · 安装";
            this.Width = 520; this.Height = 400;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.BackColor = Color.FromArgb(12, 12, 14);
            this.ForeColor = Color.FromArgb(240, 230, 210);

            // logo
            var asm = Assembly.GetExecutingAssembly();
            // The logo is read from the embedded resource logo.jpg while the form is being
            // constructed, so the window depends on that resource.
            var pic = new PictureBox { Width = 96, Height = 96, Left = 32, Top = 28,
                SizeMode = PictureBoxSizeMode.Zoom, Image = Image.FromStream(asm.GetManifestResourceStream("logo.jpg")) };
            this.Controls.Add(pic);
            var title = new Label { Text = "千里马 AI 设计智能体", Left = 146, Top = 42, Width = 340,
                Font = new Font("Microsoft YaHei UI", 16, FontStyle.Bold), ForeColor = Color.FromArgb(240, 212, 138) };
            title.AutoSize = false; title.BackColor = Color.Transparent;
            this.Controls.Add(title);
            var sub = new Label { Text = "丰盛 · 让每一匹马都奔向千里", Left = 148, Top = 80, Width = 340,
                Font = new Font("Microsoft YaHei UI", 9), ForeColor = Color.FromArgb(150, 148, 138) };
            sub.AutoSize = false; sub.BackColor = Color.Transparent;
            this.Controls.Add(sub);

            // The path is computed once here and again when DoInstall runs, so the label matches
            // the real target only while drive D's presence stays the same.
            pathLabel = new Label { Text = "安装位置：" + Installer.TargetDir(), Left = 32, Top = 158, Width = 440,
                Font = new Font("Microsoft YaHei UI", 9), ForeColor = Color.FromArgb(180, 176, 164) };
            pathLabel.AutoSize = false; pathLabel.BackColor = Color.Transparent;
            this.Controls.Add(pathLabel);

            // The default 0 to 100 range matches the percentages DoInstall reports, ending at 100.
            bar = new ProgressBar { Left = 32, Top = 196, Width = 440, Height = 14 };
            this.Controls.Add(bar);

            status = new Label { Text = "点击「安装」开始", Left = 32, Top = 224, Width = 440,
                Font = new Font("Microsoft YaHei UI", 9), ForeColor = Color.FromArgb(150, 148, 138) };
            status.AutoSize = false; status.BackColor = Color.Transparent;
            this.Controls.Add(status);

            btnInstall = new Button { Text = "安  装", Left = 32, Top = 268, Width = 440, Height = 44,
                Font = new Font("Microsoft YaHei UI", 12, FontStyle.Bold),
                BackColor = Color.FromArgb(216, 178, 92), ForeColor = Color.FromArgb(26, 21, 10), FlatStyle = FlatStyle.Flat };
            btnInstall.FlatAppearance.BorderSize = 0;
            btnInstall.Click += BtnInstall_Click;
            this.Controls.Add(btnInstall);
        }

        private void BtnInstall_Click(object sender, EventArgs e)
        {
            // Disabling the button keeps a second worker from starting while one is running.
            btnInstall.Enabled = false;
            status.Text = "正在安装…";
            var bw = new BackgroundWorker();
            string installedDir = null;
            // Runs on a pool thread; installedDir is assigned here and read only in the launch
            // handler added after completion, through the shared closure.
            bw.DoWork += (s, ev) => { installedDir = Installer.DoInstall(p => bw.ReportProgress(p)); };
            // ReportProgress raises this on the thread that started the worker, which is the UI
            // thread, so setting the bar here is allowed.
            bw.ProgressChanged += (s, ev) => { bar.Value = ev.ProgressPercentage; };
            bw.RunWorkerCompleted += (s, ev) => {
                // An exception thrown inside DoWork arrives here as ev.Error; the install handler
                // is still attached, so the next click retries the whole install.
                if (ev.Error != null) { status.Text = "安装失败：" + ev.Error.Message; btnInstall.Enabled = true; return; }
                status.Text = "安装完成 · 桌面快捷方式已创建";
                btnInstall.Text = "打开千里马";
                btnInstall.Enabled = true;
                // Detaching the install handler before attaching the launch handler means later
                // clicks only open the program and never reinstall.
                btnInstall.Click -= BtnInstall_Click;
                btnInstall.Click += (s2, e2) => {
                    System.Diagnostics.Process.Start(System.IO.Path.Combine(installedDir, "BrilaraDesktop.exe"));
                    this.Close();
                };
            };
            // Must be set before RunWorkerAsync starts the work, because ReportProgress throws
            // InvalidOperationException when progress reporting is off.
            bw.WorkerReportsProgress = true;
            bw.RunWorkerAsync();
        }
    }
}
