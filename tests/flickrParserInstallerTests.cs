using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace flickrParserInstall.Tests
{
    public class flickrParserInstallerTests : IDisposable
    {
        const string FeedbackPage = "http://www.caldenex.com/eng/suggestion_form.asp";
        readonly string workingFolder = Directory.GetCurrentDirectory();
        readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string dataFolder;
        readonly string mark;

        public flickrParserInstallerTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            // This is read after both variables are set, so a folder derived from them lies inside
            // the temporary root.
            dataFolder = AppDataPath.BaseDir();
            Directory.CreateDirectory(dataFolder);
            File.WriteAllText(Path.Combine(dataFolder, "user.txt"), "user data");

            // Mono 6.8's Process.Start(url) runs the file at the address's own path under the
            // working folder, so a script there stands in for the browser and leaves a mark.
            mark = Path.Combine(root, "page opened");
            string page = Path.Combine(root, FeedbackPage);
            Directory.CreateDirectory(Path.GetDirectoryName(page));
            File.WriteAllText(page, "#!/bin/sh\ntouch '" + mark + "'\n");
            // Waiting for chmod makes sure the script is executable before Uninstall tries to open
            // the page.
            Process.Start("chmod", "+x '" + page + "'").WaitForExit();
            Directory.SetCurrentDirectory(root);
        }

        public void Dispose()
        {
            // The working folder is process-wide, so it is restored before the root is deleted.
            Directory.SetCurrentDirectory(workingFolder);
            Directory.Delete(root, true);
        }

        [Theory]
        [InlineData("Yes", true)]
        [InlineData("No", false)]
        public void UninstallRecyclesTheDataFolderOnYesAndOpensTheFeedbackPage(string answer, bool recycled)
        {
            // Answers the question by clicking its button once the message box is open.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            // A Forms timer ticks on this thread through the message box's own loop, so the
            // handler runs while Uninstall is still blocked on the question.
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                    foreach (Control control in form.Controls)
                        if (control is Button && control.Text == answer)
                        {
                            timer.Stop();
                            ((Button)control).PerformClick();
                            return;
                        }
            };
            timer.Start();

            new flickrParserInstaller().Uninstall(null);

            timer.Dispose();
            Assert.Equal(!recycled, Directory.Exists(dataFolder));
            Assert.Equal(recycled, File.Exists(Path.Combine(root, "data", "Trash", "files", "500PXLightning", "user.txt")));
            // The page opens in a separate process, so the mark is polled up to 50 times at 100
            // ms, five seconds in all.
            for (int i = 0; i < 50 && !File.Exists(mark); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(mark));
        }
    }
}
