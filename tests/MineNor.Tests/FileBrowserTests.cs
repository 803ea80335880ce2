/*
 * Drives the main window's file browser. The test covers the folder picker, the list, moving down
 * into a folder and back up, and the timer that follows the disk. It also covers saving and
 * restoring the last folder, and falling back to the desktop. Listed reads the items with their
 * image indexes and sorts them, so comparisons don't depend on the order the disk gives.
 * DoubleClick selects an item by name and runs the list's double-click handler. The picker is
 * modal, so its button is clicked through BeginInvoke and AppHost.Answer closes it.
 */
using System;
using System.IO;
using System.Linq;
using MineNor;
using Xunit;

namespace MineNor.Tests
{
    [Collection("App")]
    public class FileBrowserTests
    {
        /// <summary>
        /// The listed names with their icons, folders first; the disk gives the names in no set order.
        /// </summary>
        private static string[] Listed(Form1 form)
        {
            // Items ending ":1" (files) sort after folders because false orders before true, then
            // by ordinal name, e.g. sub:0, a.wav:1, b.wav:1.
            return AppHost.Ui(() => form.listView1.Items.Cast<System.Windows.Forms.ListViewItem>()
                                        .Select(item => item.Text + ":" + item.ImageIndex).ToArray())
                          .OrderBy(text => text.EndsWith(":1")).ThenBy(text => text, StringComparer.Ordinal).ToArray();
        }

        private static void DoubleClick(Form1 form, string name)
        {
            AppHost.Ui(() => form.listView1.Items.Cast<System.Windows.Forms.ListViewItem>().First(item => item.Text == name).Selected = true);
            AppHost.Raise(form.listView1, "OnDoubleClick", EventArgs.Empty);
        }

        [Fact]
        public void BrowsesFoldersAndKeepsTheListInStepWithTheDisk()
        {
            Form1 form = AppHost.Form;
            string root = TestWav.Folder();
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            TestWav.Write(Path.Combine(root, "a.wav"), 100);
            TestWav.Write(Path.Combine(root, "b.wav"), 100);
            // The text file is expected to stay out of the list, which shows only folders and
            // recordings.
            File.WriteAllText(Path.Combine(root, "notes.txt"), "not a recording");
            TestWav.Write(Path.Combine(root, "sub", "c.wav"), 100);

            // The picker opens at the current folder; Cancel changes nothing.
            string[] before = Listed(form);
            string shownBefore = AppHost.Ui(() => form.textBox1.Text);
            // With the path set first, the picker opens at root, so OK alone chooses root.
            AppHost.Ui(() => FileBrowser.g_StDirecotryPath = root);
            // BeginInvoke returns at once, leaving the test thread free to answer the modal
            // picker.
            form.BeginInvoke(new Action(form.browse.PerformClick));
            AppHost.Answer("Cancel");
            Assert.Equal(before, Listed(form));
            Assert.Equal(shownBefore, AppHost.Ui(() => form.textBox1.Text));

            form.BeginInvoke(new Action(form.browse.PerformClick));
            AppHost.Answer("OK");
            Assert.Equal(new[] { "sub:0", "a.wav:1", "b.wav:1" }, Listed(form));
            // The text box shows only the folder's name, not its full path.
            Assert.Equal(Path.GetFileName(root), AppHost.Ui(() => form.textBox1.Text));

            DoubleClick(form, "sub");
            Assert.Equal(new[] { "c.wav:1" }, Listed(form));
            Assert.Equal("sub", AppHost.Ui(() => form.textBox1.Text));
            // tier_up goes back to the parent folder.
            AppHost.Ui(form.tier_up.PerformClick);
            Assert.Equal(new[] { "sub:0", "a.wav:1", "b.wav:1" }, Listed(form));

            // timerFolderCheck follows files added and removed on disk.
            TestWav.Write(Path.Combine(root, "d.wav"), 100);
            File.Delete(Path.Combine(root, "b.wav"));
            // This is polled because the timer notices changes on its own schedule.
            AppHost.WaitUntil(() => Listed(form).SequenceEqual(new[] { "sub:0", "a.wav:1", "d.wav:1" }), "the list to follow the disk");

            // The folder is saved at closing and restored at the next start.
            AppHost.Ui(() => FileBrowser.FB_WriteLastOpenDirectory());
            // The path is cleared before restoring, so the assertion proves the value came back
            // from what was saved.
            AppHost.Ui(() => { FileBrowser.g_StDirecotryPath = null; FileBrowser.FB_DispLastOpenDirectory(form); });
            Assert.Equal(root, AppHost.Ui(() => FileBrowser.g_StDirecotryPath));

            // A folder that has vanished falls back to the desktop.
            Directory.Delete(root, true);
            // Opening a folder under a deleted root makes the browser fall back.
            DoubleClick(form, "sub");
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), AppHost.Ui(() => FileBrowser.g_StDirecotryPath));
            Assert.Equal("Desktop", AppHost.Ui(() => form.textBox1.Text));
        }
    }
}
