/*
 * Drives the LL form and the launcher executable end to end against a local bare mirror, using
 * LibGit2Sharp to prepare or inspect the ./Lanotalium copy in each test's fresh working folder.
 * In-process tests build the form through ShowUntil, which records every text the LLStatus label
 * takes, then pump window messages in Until until an expected status appears. Out-of-process tests
 * start the launcher under mono and watch files or the process exit instead. Assertions compare
 * the status sequence, the copy's remote URL and files, ErrorLog.log, and whether the three
 * controls are enabled again.
 */
using LibGit2Sharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace LanotaliumLauncher.Tests
{
    /// <summary>
    /// Runs inside stubs/mirror.sh under a display. LL works in the process's working folder, so
    /// each test gets a fresh one, and the tests of this one class run one at a time.
    /// </summary>
    public class LLTests : IDisposable
    {
        private const string GitHub = "https://github.com/example-user/Lanotalium.Release.x64.git";
        private const string Gitee = "https://gitee.com/example-user/Lanotalium.Release.x64.git";
        /// <summary>
        /// Resolved from the build output four levels up; tests edit or move this bare repository
        /// to change what the launcher then finds on the mirror.
        /// </summary>
        private static readonly string MirrorRepository = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/srv/example-user/Lanotalium.Release.x64.git"));
        /// <summary>
        /// Each status text in the order LLStatus showed it, so tests can check both the first
        /// steps and the final state.
        /// </summary>
        private readonly List<string> statuses = new List<string>();
        private LL form;

        public LLTests()
        {
            // A random temp folder per test keeps clones, Started.txt and ErrorLog.log from one
            // test out of the next.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        public void Dispose()
        {
            form?.Dispose();
        }

        private Control Get(string name)
        {
            return form.Controls[name];
        }

        private void ShowUntil(string status)
        {
            form = new LL();
            // Subscribed before Show so the first status the form sets is not missed.
            Get("LLStatus").TextChanged += (sender, e) => statuses.Add(Get("LLStatus").Text);
            form.Show();
            Until(() => statuses.LastOrDefault() == status);
        }

        private void Until(Func<bool> done)
        {
            // Polls every 20 ms for up to 60 seconds; DoEvents lets the form process its own
            // updates between checks, and a timeout fails with the status history joined by " | ".
            for (DateTime end = DateTime.Now.AddSeconds(60); !done(); Thread.Sleep(20))
            {
                Assert.True(DateTime.Now < end, string.Join(" | ", statuses));
                Application.DoEvents();
            }
        }

        private void AssertControlsEnabled()
        {
            Assert.True(Get("LLLaunch").Enabled && Get("LLGitSelect").Enabled && Get("LLRedownload").Enabled);
        }

        private static string RemoteUrl()
        {
            using (Repository copy = new Repository("./Lanotalium"))
            {
                return copy.Network.Remotes.First().Url;
            }
        }

        private static Process StartLauncher(string arguments)
        {
            // The assembly path is quoted so a path with spaces stays one argument to mono.
            return Process.Start(new ProcessStartInfo("mono", "\"" + typeof(LL).Assembly.Location + "\" " + arguments) { UseShellExecute = false });
        }

        [Theory]
        [InlineData("0", "GitHub", GitHub)]
        [InlineData("1", "Gitee", Gitee)]
        public void FirstStartClonesFromTheMirrorThatThePingChooses(string ignorePings, string mirror, string url)
        {
            // Writing 1 makes the host ignore pings; with that the test expects Gitee instead of
            // GitHub to be chosen.
            File.WriteAllText("/proc/sys/net/ipv4/icmp_echo_ignore_all", ignorePings);
            try
            {
                ShowUntil(LLRes.UpToDate);
            }
            finally
            {
                // Restored in finally so a failed test does not leave pings ignored for later
                // tests.
                File.WriteAllText("/proc/sys/net/ipv4/icmp_echo_ignore_all", "0");
            }
            Assert.Equal(new[] { LLRes.DetermineGit, LLRes.NeedClone }, statuses.Take(2));
            // The third status is a progress text such as "12 / 40 (1.25 MB)": two counts and a
            // size with two decimals.
            Assert.Matches(@"^\d+ / \d+ \(\d+\.\d\d MB\)$", statuses[2]);
            Assert.Equal(mirror, Get("LLGitSelect").Text);
            Assert.Equal(url, RemoteUrl());
            AssertControlsEnabled();
            Assert.True(File.Exists("./Lanotalium/Lanotalium/Lanotalium.exe"));
            // /proc/self/maps lists files mapped into this process; the copy's path must not
            // appear there once the form reports it is up to date.
            Assert.DoesNotContain(Path.GetFullPath("./Lanotalium"), File.ReadAllText("/proc/self/maps"));
        }

        [Fact]
        public void LaterStartDropsLocalEditsAndPullsTheNewCommit()
        {
            Repository.Clone(Gitee, "./Lanotalium");
            File.WriteAllText("./Lanotalium/README.md", "local edit");
            Commit newer;
            using (Repository mirror = new Repository(MirrorRepository))
            {
                Signature signature = new Signature("Mirror", "mirror@localhost", DateTimeOffset.Now);
                TreeDefinition tree = TreeDefinition.From(mirror.Head.Tip);
                // A random GUID as content makes the new tree, and so the commit, differ on every
                // run.
                tree.Add("News.txt", mirror.ObjectDatabase.CreateBlob(new MemoryStream(Guid.NewGuid().ToByteArray())), Mode.NonExecutableFile);
                newer = mirror.ObjectDatabase.CreateCommit(signature, signature, "News", mirror.ObjectDatabase.CreateTree(tree), new[] { mirror.Head.Tip }, false);
                // Moves the branch HEAD points at to the new commit, so the launcher has something
                // new to pull.
                mirror.Refs.UpdateTarget(mirror.Refs.Head.ResolveToDirectReference(), newer.Id);
            }
            ShowUntil(LLRes.UpToDate);
            Assert.NotEqual("local edit", File.ReadAllText("./Lanotalium/README.md"));
            Assert.Equal(newer.Id.Sha, new Repository("./Lanotalium").Head.Tip.Sha);
            Assert.Equal("Gitee", Get("LLGitSelect").Text);
        }

        [Fact]
        public void InitDownloadsAValidCopyAfresh()
        {
            Repository.Clone(Gitee, "./Lanotalium");
            // The launcher's pull writes FETCH_HEAD again once its own clone is done.
            File.Delete("./Lanotalium/.git/FETCH_HEAD");
            Process launcher = StartLauncher("--init");
            // The launcher runs in its own process, so a fresh FETCH_HEAD is the only sign the
            // test waits for; the process is then killed because it stays open.
            Until(() => File.Exists("./Lanotalium/.git/FETCH_HEAD"));
            launcher.Kill();
            Assert.Equal(GitHub, RemoteUrl());
            Assert.True(File.Exists("./Lanotalium/Lanotalium/Lanotalium.exe"));
        }

        [Fact]
        public void RedownloadClonesFromTheChosenMirror()
        {
            ShowUntil(LLRes.UpToDate);
            ((ComboBox)Get("LLGitSelect")).SelectedIndex = 0;
            // Cleared so statuses[0] is the first status after the click rather than one from
            // start-up.
            statuses.Clear();
            ((Button)Get("LLRedownload")).PerformClick();
            Assert.False(Get("LLLaunch").Enabled || Get("LLGitSelect").Enabled || Get("LLRedownload").Enabled);
            Until(() => statuses.LastOrDefault() == LLRes.UpToDate);
            Assert.Equal(LLRes.NeedClone, statuses[0]);
            Assert.Equal(Gitee, RemoteUrl());
        }

        [Fact]
        public void RedownloadThatFailsIsReported()
        {
            ShowUntil(LLRes.UpToDate);
            // With the mirror moved away the clone cannot succeed; finally puts it back for the
            // other tests.
            Directory.Move(MirrorRepository, MirrorRepository + ".away");
            try
            {
                ((Button)Get("LLRedownload")).PerformClick();
                Until(() => statuses.LastOrDefault() == LLRes.HasError);
            }
            finally
            {
                Directory.Move(MirrorRepository + ".away", MirrorRepository);
            }
            Assert.True(File.Exists("./ErrorLog.log"));
            AssertControlsEnabled();
        }

        [Fact]
        public void LaunchStartsTheReleaseAndEndsTheLauncher()
        {
            Repository.Clone(GitHub, "./Lanotalium");
            Process launcher = StartLauncher("");
            Until(() =>
            {
                // Clicks into the launcher window by title each round until its process exits,
                // waiting up to 500 ms per round.
                Process.Start("xdotool", "search --name \"^Lanotalium Launcher$\" mousemove --window %1 342 173 click 1").WaitForExit();
                return launcher.WaitForExit(500);
            });
            Assert.True(File.Exists("Started.txt"));
        }

        [Fact]
        public void CopyThatCannotBeMadeIsTriedFourTimesThenReported()
        {
            // A plain file named Lanotalium stands where the copy's folder would have to be
            // created.
            File.WriteAllText("./Lanotalium", "");
            ShowUntil(LLRes.HasError);
            // ErrorLog.log entries are separated by blank lines, so four entries means four failed
            // tries.
            Assert.Equal(4, File.ReadAllText("./ErrorLog.log").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries).Length);
            AssertControlsEnabled();
        }

        [Fact]
        public void BrokenCopyIsDownloadedAgain()
        {
            // An empty repository with no commits is expected to be treated as broken, giving
            // NeedRedownload as the first status.
            Repository.Init("./Lanotalium");
            ShowUntil(LLRes.UpToDate);
            Assert.Equal(LLRes.NeedRedownload, statuses[0]);
            Assert.True(File.Exists("./Lanotalium/Lanotalium/Lanotalium.exe"));
        }
    }
}
