/*
 * Works the main window's volume, gain and stereo width controls while a recording plays, and
 * checks that the processed sound follows them. The controls write the shared Volume.g_flVol,
 * Gain.g_iGain and StereoWidth.g_iAngle. Processed runs those values through
 * Common.COM_AudioProcess with nothing left to ramp and returns the block's last frame. The test
 * puts the shared settings back at the end.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MineNor;
using Xunit;

namespace MineNor.Tests
{
    [Collection("App")]
    public class SoundControlTests
    {
        private static float[] Block(float value)
        {
            return Enumerable.Repeat(value, 16).ToArray();
        }

        /// <summary>
        /// What the player makes of a block of mid 0.1 and side 0.1 once the settings have held for
        /// a block.
        /// </summary>
        private static float[] Processed()
        {
            ProcessParameter param = new ProcessParameter { g_format = true };
            param.SetCurrent(Gain.g_iGain, StereoWidth.g_iAngle, Volume.g_flVol);
            // The values are set twice so that the previous and target values match and the last
            // sample has no ramp in it.
            param.SetCurrent(Gain.g_iGain, StereoWidth.g_iAngle, Volume.g_flVol);
            float[] left = Block(0.1f), right = Block(0.1f);
            Common.COM_AudioProcess(32, ref left, ref right, param);
            return new[] { left[15], right[15] };
        }

        private static MouseEventArgs Left(int x, int y)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        [Fact]
        public void VolumeGainAndStereoWidthControlsReachTheProcessedSound()
        {
            Form1 form = AppHost.Form;
            string path = Path.Combine(TestWav.Folder(), "take.wav");
            TestWav.Write(path, 480000);
            PlayerTests.Open(form, path);
            // The controls are used only once playback has enabled them; label9 needs an MS raw
            // recording.
            AppHost.WaitUntil(() => AppHost.Ui(() => form.trackBarGain.Enabled && form.label9.Enabled), "the recording to be set up");

            // The volume bar runs from its 10 px margin to the width less the margin.
            AppHost.Raise(form.pictureBox2, "OnMouseDown", Left(10 + (form.pictureBox2.ClientSize.Width - 20) / 2, 15));
            Assert.Equal(0.5f, Volume.g_flVol, 2);
            Assert.Equal(Color.FromArgb(0x6a, 0x9f, 0xd4), AppHost.Ui(() => ((Bitmap)form.button4.Image).GetPixel(1, 1)));
            AppHost.Ui(() => form.trackBarGain.Value = 12);
            Assert.Equal("Gain +12 dB", AppHost.Ui(() => form.labelGain.Text));
            // Clicking label9 sets the width to 60 degrees.
            AppHost.Raise(form.label9, "OnMouseClick", Left(1, 1));
            Assert.Equal(60, StereoWidth.g_iAngle);
            // Straight left of the arc's centre is 90 degrees.
            AppHost.Raise(form.pictureBox4, "OnMouseDown", Left(0, form.pictureBox4.ClientSize.Height / 2));
            Assert.Equal(90, StereoWidth.g_iAngle);

            double gain = Math.Pow(10, 12 / 20.0);
            float[] sound = Processed();
            // At 90 degrees the side level is 0.5011872, the gain is 3.98 and the volume is 0.5;
            // e.g. left = 0.1501 × 3.98 × 0.5 ≈ 0.299.
            Assert.Equal((0.1 + 0.1 * 0.5011872) * gain * 0.5, sound[0], 5);
            Assert.Equal((0.1 - 0.1 * 0.5011872) * gain * 0.5, sound[1], 5);

            // Mute silences it; unmute brings the level back.
            AppHost.Ui(form.button4.PerformClick);
            // Muting zeroes both channels.
            Assert.Equal(new[] { 0f, 0f }, Processed());
            AppHost.Ui(form.button4.PerformClick);
            // Unmuting brings back the volume from before the mute.
            Assert.Equal(0.5f, Volume.g_flVol, 2);

            PlayerTests.StopPlaying(form);
            // The shared settings are reset so later tests start from unit gain, full volume and
            // width 0.
            AppHost.Ui(() => { form.trackBarGain.Value = 0; Volume.g_flVol = 1; StereoWidth.g_iAngle = 0; });
        }
    }
}
