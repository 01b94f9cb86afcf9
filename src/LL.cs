/*
 * Keeps a git copy of the Lanotalium release in ./Lanotalium and starts it from a borderless
 * window. Once the window is shown, Launch runs on a worker thread and either clones the release
 * through InitializeLanotalium, or hard-resets and pulls it through UpdateLanotalium. These two
 * call each other when a step fails, and every control update goes through Invoke. Combo box index
 * 0 stands for the gitee mirror and 1 for GitHub. Only an up-to-date pull enables the buttons.
 */
using LibGit2Sharp;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LanotaliumLauncher
{
    public partial class LL : Form
    {
        /// <summary>
        /// It is never reset, so the retry limit in Launch counts failures across all of Launch's
        /// runs on this form.
        /// </summary>
        private int errorCount = 0;

        public LL()
        {
            InitializeComponent();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams parameter = base.CreateParams;
                if (!DesignMode)
                {
                    //0x00020000;此参数表示使用Windows阴影模式显示窗体
                    parameter.ClassStyle |= 0x00020000;
                }
                return parameter;
            }
        }

        /// <summary>
        /// Because this is async void and nothing awaits it, its catch must handle every failure,
        /// including the throw UpdateLanotalium makes after a pull that was not up to date.
        /// </summary>
        public async void Launch()
        {
            try
            {
                string[] cmdArgs = Environment.GetCommandLineArgs();
                // Exactly one argument, --init, forces a fresh clone even over a valid repository.
                if (cmdArgs.Length == 2 && cmdArgs[1] == "--init")
                {
                    await InitializeLanotalium();
                    return;
                }
                else
                {
                    if (!Directory.Exists("./Lanotalium") ||
                        !Directory.Exists("./Lanotalium/.git") ||
                        !Repository.IsValid("./Lanotalium"))
                    {
                        await InitializeLanotalium();
                    }
                    else
                    {
                        await UpdateLanotalium();
                    }
                }
            }
            catch (Exception e)
            {
                // errorCount becomes 1, 2 and 3 on the first three failures, and each of these
                // restarts Launch without awaiting it. The fourth failure shows the error and
                // re-enables the controls, so at most four attempts run.
                File.AppendAllText("./ErrorLog.log", e.ToString() + "\n\n");
                errorCount++;
                if (errorCount < 4)
                {
                    Launch();
                    return;
                }
                LLStatus.Invoke(new Action<string>(SetStatusText), LLRes.HasError);
                LLLaunch.Invoke(new Action<bool>(SetLaunchEnable), true);
            }
        }

        public void SetSourceIndex(int Index)
        {
            LLGitSelect.SelectedIndex = Index;
        }

        public void SetStatusText(string text)
        {
            LLStatus.Text = text;
        }

        public void SetLaunchEnable(bool enable)
        {
            LLLaunch.Enabled = enable;
            LLGitSelect.Enabled = enable;
            LLRedownload.Enabled = enable;
        }

        /// <summary>
        /// A successful ping to Google selects GitHub and combo index 1, and any other status
        /// selects gitee and index 0. GetGitSuffix completes the prefix, for example to
        /// ...Release.x64.git on a 64-bit OS.
        /// </summary>
        public async Task<string> GetGitPrefix()
        {
            Ping pingSender = new Ping();
            PingReply reply = await pingSender.SendPingAsync("www.google.com");
            pingSender.Dispose();
            if (reply.Status == IPStatus.Success)
            {
                LLGitSelect.Invoke(new Action<int>(SetSourceIndex), 1);
                return "https://github.com/example-user/Lanotalium.Release.";
            }
            else
            {
                LLGitSelect.Invoke(new Action<int>(SetSourceIndex), 0);
                return "https://gitee.com/example-user/Lanotalium.Release.";
            }
        }

        public string GetGitSuffix()
        {
            if (Environment.Is64BitOperatingSystem)
            {
                return "x64.git";
            }
            return "x86.git";
        }

        private void DeleteFilesRecursive(string folder)
        {
            // Files, with read-only attributes cleared, and then subfolders are removed before the
            // folder itself, since Directory.Delete without the recursive flag fails on a
            // non-empty directory.
            foreach (string file in Directory.GetFiles(folder))
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string subfolder in Directory.GetDirectories(folder))
            {
                this.DeleteFilesRecursive(subfolder);
            }

            Directory.Delete(folder);
        }

        /// <summary>
        /// Removes "./Lanotalium" whole, with the files that sit directly in it.
        /// </summary>
        private void DeleteRepository()
        {
            if (Directory.Exists("./Lanotalium"))
            {
                DeleteFilesRecursive(new DirectoryInfo("./Lanotalium").FullName);
            }
        }

        public async Task InitializeLanotalium()
        {
            LLStatus.Invoke(new Action<string>(SetStatusText), LLRes.DetermineGit);
            string gitUrl = (await GetGitPrefix()) + GetGitSuffix();
            // The target is removed and recreated empty because Repository.Clone needs an empty or
            // absent directory.
            DeleteRepository();
            Directory.CreateDirectory("./Lanotalium");
            LLStatus.Invoke(new Action<string>(SetStatusText), LLRes.NeedClone);
            // Clone blocks this worker thread until it finishes, and the pull that follows decides
            // whether the buttons get enabled.
            Repository.Clone(gitUrl, "./Lanotalium", new CloneOptions
            {
                FetchOptions = { CertificateCheck = OnCertificateCheck, OnTransferProgress = OnTransferProgress }
            });
            await UpdateLanotalium();
        }

        public async Task UpdateLanotalium()
        {
            Repository repo = null;
            MergeResult mergeResult = null;
            try
            {
                repo = new Repository("./Lanotalium");
                // The combo box is set to match the existing remote. A repository with no remotes
                // makes First throw, which leads to a re-clone below.
                if (repo.Network.Remotes.First().Url.StartsWith("https://github"))
                {
                    LLGitSelect.Invoke(new Action<int>(SetSourceIndex), 1);
                }
                else
                {
                    LLGitSelect.Invoke(new Action<int>(SetSourceIndex), 0);
                }
                // Discards local edits to tracked files so they cannot block the pull.
                repo.Reset(ResetMode.Hard);
                mergeResult = Commands.Pull(repo, new Signature("null", "null@null.null", new DateTimeOffset()), new PullOptions
                {
                    FetchOptions = new FetchOptions
                    {
                        OnTransferProgress = OnTransferProgress
                    }
                });
            }
            catch (Exception)
            {
                // Any failure while opening, resetting or pulling leads, after a one-second pause,
                // to a full re-clone, which calls this method again.
                repo?.Dispose();
                LLStatus.Invoke(new Action<string>(SetStatusText), LLRes.NeedRedownload);
                await Task.Run(() =>
                {
                    Thread.Sleep(1000);
                });
                await InitializeLanotalium();
                return;
            }
            repo.Dispose();
            // Only UpToDate counts as success. Any other status, such as a fast-forward that just
            // brought new commits, throws to the caller: Launch retries, and the redownload task
            // reports an error.
            if (mergeResult.Status == MergeStatus.UpToDate)
            {
                LLLaunch.Invoke(new Action<bool>(SetLaunchEnable), true);
                LLStatus.Invoke(new Action<string>(SetStatusText), LLRes.UpToDate);
            }
            else
            {
                throw new LibGit2SharpException();
            }
        }

        #region LLButton

        private void LL_Shown(object sender, EventArgs e)
        {
            Task.Run(Launch);
        }

        private void LLLaunch_Click(object sender, EventArgs e)
        {
            if (File.Exists("./Lanotalium/Lanotalium/Lanotalium.exe"))
            {
                Process.Start(new DirectoryInfo("./Lanotalium/Lanotalium/Lanotalium.exe").FullName);
            }
            // The launcher ends here whether or not the game executable exists.
            Process.GetCurrentProcess().Kill();
        }

        private void LLRedownload_Click(object sender, EventArgs e)
        {
            // Controls stay disabled until the background clone fails or its pull reports up to
            // date, and the mirror comes from the combo box rather than from a ping.
            SetLaunchEnable(false);
            DeleteRepository();
            string remote;
            if (LLGitSelect.SelectedIndex == 0)
                remote = "https://gitee.com/example-user/Lanotalium.Release.";
            else
                remote = "https://github.com/example-user/Lanotalium.Release.";
            remote += GetGitSuffix();
            Task.Run(async () =>
            {
                Directory.CreateDirectory("./Lanotalium");
                LLStatus.Invoke(new Action<string>(SetStatusText), LLRes.NeedClone);
                Repository.Clone(remote, "./Lanotalium", new CloneOptions
                {
                    FetchOptions = { CertificateCheck = OnCertificateCheck, OnTransferProgress = OnTransferProgress }
                });
                await UpdateLanotalium();
            }).ContinueWith(task =>
            {
                File.AppendAllText("./ErrorLog.log", task.Exception.ToString() + "\n\n");
                LLStatus.Invoke(new Action<string>(SetStatusText), LLRes.HasError);
                LLLaunch.Invoke(new Action<bool>(SetLaunchEnable), true);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private bool OnCertificateCheck(Certificate certificate, bool valid, string host)
        {
            return valid;
        }

        private bool OnTransferProgress(TransferProgress transferProgress)
        {
            // Shows received and total objects plus megabytes received, for example 5242880 bytes
            // as 5.00 MB, and returning true lets the transfer continue.
            LLStatus.Invoke(new Action<string>(SetStatusText), String.Format("{0} / {1} ({2} MB)", transferProgress.ReceivedObjects, transferProgress.TotalObjects, (transferProgress.ReceivedBytes / 1024f / 1024f).ToString("f2")));
            return true;//显示进度
        }

        #endregion LLButton
    }
}
