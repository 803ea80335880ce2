/*
 * Plays recordings through the main window and checks the sound sent to the output, and tests
 * Common's sample processing directly. The export and sound control tests share Open and
 * StopPlaying. Open lists the folder and raises the double-click that starts playback; StopPlaying
 * presses stop and waits for the output to report Stopped. While WAVEOUT_CAPTURE names a file, the
 * output writes what it plays there, and Captured reads that file back without its silent frames.
 * Width, gain and volume are globals, so the tests set them before use.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MineNor;
using NAudio.Wave;
using Xunit;

namespace MineNor.Tests
{
    [Collection("App")]
    public class PlayerTests
    {
        /// <summary>
        /// Lists the folder and double-clicks the file in it, as the user does.
        /// </summary>
        public static void Open(Form1 form, string path)
        {
            AppHost.Ui(() =>
            {
                FileBrowser.g_StDirecotryPath = Path.GetDirectoryName(path);
                // Listing the folder first fills listView1, so the file's item exists to be
                // selected.
                FileBrowser.FB_ChangeFileList(form, FileBrowser.g_StDirecotryPath);
                form.listView1.Items.Cast<ListViewItem>().First(item => item.Text == Path.GetFileName(path)).Selected = true;
            });
            // The double-click is queued rather than waited on, because opening can show a message
            // box that the caller must answer, as the unsupported-file test does.
            form.BeginInvoke(new Action(() => AppHost.Raise(form.listView1, "OnDoubleClick", EventArgs.Empty)));
        }

        public static void StopPlaying(Form1 form)
        {
            AppHost.Ui(form.button3.PerformClick);
            AppHost.WaitUntil(() => PlaybackState.Stopped == Player.g_IWwaveOut.PlaybackState, "the stop");
        }

        /// <summary>
        /// The frames the stand-in output played into the capture file, without the silence it
        /// played while the buffer was empty.
        /// </summary>
        public static float[][] Captured(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (WaveFileReader reader = new WaveFileReader(stream))
            {
                // The frame count is the data length over the block size. FileShare.ReadWrite lets
                // the file open while the output may still hold it.
                return Enumerable.Range(0, (int)(reader.Length / reader.BlockAlign)).Select(i => reader.ReadNextSampleFrame())
                                 .Where(frame => 0 != frame[0] || 0 != frame[1]).ToArray();
            }
        }

        [Fact]
        public void PlaysA24BitMsRawRecordingToItsEndDecodedAtTheStereoWidth()
        {
            Form1 form = AppHost.Form;
            string folder = TestWav.Folder();
            string path = Path.Combine(folder, "take.wav");
            string capture = Path.Combine(folder, "capture.wav");
            string longer = Path.Combine(folder, "longer.wav");
            // 72000 frames at 44100 Hz last about 1.63 s, which the length label shows as
            // 00:00:01.
            TestWav.Write(path, 72000, 24, sampleRate: 44100);
            TestWav.Write(longer, 120000);
            // Unit gain and full volume leave only the 120-degree decode, so the capture can be
            // compared with plain M ± S.
            AppHost.Ui(() => { StereoWidth.g_iAngle = 120; Gain.g_iGain = 0; Volume.g_flVol = 1; });

            // A longer take played past this one's end, then paused: its control task still runs, so
            // the double-click cancels it as during playback, and only this take is captured.
            Open(form, longer);
            AppHost.WaitUntil(() => AppHost.Ui(() => "00:00:02" == form.label2.Text), "the longer take to pass this one's end");
            AppHost.Ui(form.button2.PerformClick);
            // Set before this take opens, so its output goes to the capture file.
            Environment.SetEnvironmentVariable("WAVEOUT_CAPTURE", capture);
            Open(form, path);
            AppHost.WaitUntil(() => AppHost.Ui(() => "take.wav" == form.label4.Text), "the shorter take to open");
            AppHost.WaitUntil(() => AppHost.Ui(() => 0 < form.trackBar1.Value && "00:00:00" != form.label2.Text
                                                 && Color.FromArgb(0x3c, 0xc8, 0x4b) == ((Bitmap)form.pictureBox6.Image).GetPixel(1, 5)), "the bar, the time and the meter to move");
            AppHost.Ui(() =>
            {
                Assert.Equal("take.wav", form.label4.Text);
                Assert.Equal("00:00:01", form.label3.Text);
                // pictureBox4, the width arc, is enabled for an MS raw recording.
                Assert.True(form.pictureBox4.Enabled);
            });
            AppHost.WaitUntil(() => PlaybackState.Stopped == Player.g_IWwaveOut.PlaybackState, "the end of the recording");
            // The position bar returns to 0 at the end.
            AppHost.Ui(() => Assert.Equal(0, form.trackBar1.Value));
            Environment.SetEnvironmentVariable("WAVEOUT_CAPTURE", null);

            // At 120 degrees the side level is 1: left = M + S, right = M - S.
            float[][] played = Captured(capture);
            using (WaveFileReader source = new WaveFileReader(path))
            {
                // Exactly one played frame per source frame: nothing is lost or repeated when the
                // earlier take is cancelled.
                Assert.Equal(72000, played.Length);
                foreach (float[] frame in played)
                {
                    float[] ms = source.ReadNextSampleFrame();
                    Assert.Equal(ms[0] + ms[1], frame[0], 5);
                    Assert.Equal(ms[0] - ms[1], frame[1], 5);
                }
            }
        }

        [Fact]
        public void AcceptsOnlyTheRecordersFilesAndGreysTheStereoWidthWithoutMsRaw()
        {
            Form1 form = AppHost.Form;
            string folder = TestWav.Folder();
            TestWav.Write(Path.Combine(folder, "other.wav"), 4800, 32, false, "Another Maker");
            TestWav.Write(Path.Combine(folder, "stereo.wav"), 96000, 32, false);

            string shown = AppHost.Ui(() => form.label4.Text);
            Open(form, Path.Combine(folder, "other.wav"));
            // Answer returns the message box text while it presses OK, and the title label keeps
            // the previous recording.
            Assert.Contains("File not supported.", AppHost.Answer("OK"));
            Assert.Equal(shown, AppHost.Ui(() => form.label4.Text));
            // The check lets the file go again, so that it can be rewritten.
            File.Open(Path.Combine(folder, "other.wav"), FileMode.Open, FileAccess.Write, FileShare.ReadWrite).Dispose();

            Open(form, Path.Combine(folder, "stereo.wav"));
            AppHost.WaitUntil(() => AppHost.Ui(() => "stereo.wav" == form.label4.Text), "the recording to open");
            AppHost.Ui(() =>
            {
                Assert.False(form.pictureBox4.Enabled);
                // Without MS raw, the width arc and its labels are greyed.
                Assert.False(form.label5.Enabled || form.label7.Enabled || form.label12.Enabled);
            });
            StopPlaying(form);
        }

        [Fact]
        public void AudioProcessRampsWidthGainAndVolumeOverABlockAndClips()
        {
            ProcessParameter param = new ProcessParameter { g_format = true };
            // The first SetCurrent gives the values in effect as the block starts, and the second
            // gives the values it ramps to.
            param.SetCurrent(0, 0, 1.0f);
            param.SetCurrent(6, 120, 0.5f);
            float[] left = Enumerable.Repeat(0.2f, 8).ToArray();
            float[] right = Enumerable.Repeat(0.2f, 8).ToArray();
            Common.COM_AudioProcess(32, ref left, ref right, param);

            // The first sample still has the previous width, gain and volume.
            Assert.Equal(0.2f, left[0], 6);
            Assert.Equal(0.2f, right[0], 6);
            // Sample 6: width 6 * 120 / 8 = 90 degrees (side level 0.5011872), the new gain and volume.
            double gain = Math.Pow(10, 6 / 20.0);
            Assert.Equal((0.2 + 0.2 * 0.5011872) * gain * 0.5, left[6], 5);
            Assert.Equal((0.2 - 0.2 * 0.5011872) * gain * 0.5, right[6], 5);

            // Gain that takes a sample past full scale clips it before the volume applies.
            ProcessParameter loud = new ProcessParameter();
            // The same values set twice leave nothing to ramp, so every sample gets the full gain.
            loud.SetCurrent(6, 0, 0.5f);
            loud.SetCurrent(6, 0, 0.5f);
            float[] high = { 0.9f, 0.9f };
            float[] low = { -0.9f, -0.9f };
            Common.COM_AudioProcess(32, ref high, ref low, loud);
            // 0.9 × 10^(6/20) ≈ 1.80 passes 1.0, so it clips to 0.99999994, the largest float
            // below 1, and the volume then halves it.
            Assert.Equal(0.99999994f * 0.5f, high[1], 6);
            Assert.Equal(-0.99999994f * 0.5f, low[1], 6);
        }

        [Fact]
        public void DecodesMidSideAndWrites24And32BitSamples()
        {
            float[] left = { 0.5f };
            float[] right = { 0.25f };
            AppHost.Ui(() => StereoWidth.g_iAngle = 120);
            // At 120 degrees left = M + S = 0.75 and right = M − S = 0.25.
            Common.COM_MSDecode(32, ref left, ref right);
            Assert.Equal(new[] { 0.75f, 0.25f }, new[] { left[0], right[0] });

            byte[] bytes = null;
            Common.COM_BufferOut(new[] { 0.5f }, new[] { -0.25f }, 24, ref bytes);
            // 24-bit little-endian, interleaved left then right: 0.5 × 2^23 = 0x400000 gives 00 00
            // 40, and −0.25 gives −0x200000 = 0xE00000 in two's complement, so 00 00 E0.
            Assert.Equal(new byte[] { 0x00, 0x00, 0x40, 0x00, 0x00, 0xE0 }, bytes);
            Common.COM_BufferOut(new[] { 0.5f }, new[] { -0.25f }, 32, ref bytes);
            // At 32 bits the floats are written as they are.
            Assert.Equal(BitConverter.GetBytes(0.5f).Concat(BitConverter.GetBytes(-0.25f)), bytes);
        }
    }
}
