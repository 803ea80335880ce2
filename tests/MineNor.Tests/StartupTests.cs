/*
 * Checks, inside AppHost.Ui, that the shared main window shows the app name as its title and has
 * its folder, player, volume, stereo-width, meter and recorder controls visible or filled in.
 */
using MineNor;
using Xunit;

namespace MineNor.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection one at a time, so tests sharing AppHost.Form do not
    /// overlap.
    /// </summary>
    [Collection("App")]
    public class StartupTests
    {
        [Fact]
        public void MainWindowOpensWithItsPanels()
        {
            Form1 form = AppHost.Form;
            AppHost.Ui(() =>
            {
                Assert.Equal(Common.g_StrPC_App_Name, form.Text);
                Assert.NotEqual("", form.textBox1.Text);                    // folder panel
                Assert.True(form.listView1.Visible);
                Assert.True(form.trackBar1.Visible && form.button2.Visible);    // player
                Assert.True(form.pictureBox2.Visible && form.button4.Visible);    // volume
                Assert.True(form.pictureBox4.Visible && form.label12.Visible);    // stereo width
                Assert.NotNull(form.pictureBox6.Image);                      // level meters
                Assert.NotNull(form.pictureBox7.Image);
                Assert.NotNull(form.pictureBox8.Image);                      // recorder panel
                // These exact item counts fail if entries are added or removed.
                Assert.Equal(3, form.m3AppCombobox1.Items.Count);
                Assert.Equal(4, form.m3AppCombobox2.Items.Count);
            });
        }
    }
}
