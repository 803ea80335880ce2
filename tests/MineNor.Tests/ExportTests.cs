/*
 * Exports recordings through Form2 and Export.EXT_Export and checks the written WAV files with
 * NAudio. Choose opens a file in the main window through the player helpers and stops playback, so
 * the export works on that recording. Export builds the dialog on the form's thread, sets bit
 * depth, normalize and target, and returns the export status code. FileSizeLimit wraps an action
 * in a process-wide file size limit set through libc, so writes fail the way they do on a full
 * disk. Stereo width and gain are global settings, so each test puts back the value it changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using MineNor;
using NAudio.Utils;
using NAudio.Wave;
using Xunit;

namespace MineNor.Tests
{
    /// <summary>
    /// Lets this process write files no larger than a limit, as a disk that is full does: a write
    /// past the limit fails, those before it and rewrites below it go through.
    /// </summary>
    static class FileSizeLimit
    {
        /// <summary>
        /// These are the numbers that the libc calls take for the file size limit and for the
        /// signal raised when a write passes it.
        /// </summary>
        private const int RLIMIT_FSIZE = 1, SIGXFSZ = 25;

        [StructLayout(LayoutKind.Sequential)]
        private struct RLimit { public ulong Current, Maximum; }

        [DllImport("libc", SetLastError = true)]
        private static extern int getrlimit(int resource, out RLimit limit);

        [DllImport("libc", SetLastError = true)]
        private static extern int setrlimit(int resource, ref RLimit limit);

        [DllImport("libc")]
        private static extern IntPtr signal(int signum, IntPtr handler);

        /// <summary>
        /// Only the soft limit drops to bytes and the hard limit is kept, so the saved values can
        /// be set back in finally even when action throws.
        /// </summary>
        public static T While<T>(ulong bytes, Func<T> action)
        {
            getrlimit(RLIMIT_FSIZE, out RLimit saved);
            IntPtr oldHandler = signal(SIGXFSZ, (IntPtr)1);     // ignored: the write fails instead
            RLimit limit = new RLimit { Current = bytes, Maximum = saved.Maximum };
            // The test stops here if the limit could not be set, rather than running the export
            // with no limit in place.
            Assert.Equal(0, setrlimit(RLIMIT_FSIZE, ref limit));
            try
            {
                return action();
            }
            finally
            {
                // The limit is restored before the signal's default action returns, because that
                // default would end the process on a write past the limit.
                setrlimit(RLIMIT_FSIZE, ref saved);
                signal(SIGXFSZ, oldHandler);
            }
        }
    }

    [Collection("App")]
    public class ExportTests
    {
        /// <summary>
        /// Chooses the recording as the user does, then stops it, so that the export reads it.
        /// </summary>
        private static void Choose(Form1 form, string path)
        {
            PlayerTests.Open(form, path);
            AppHost.WaitUntil(() => AppHost.Ui(() => Path.GetFileName(path) == form.label4.Text), "the recording to open");
            PlayerTests.StopPlaying(form);
        }

        private static int Export(string target, bool bits24, bool normalize)
        {
            return AppHost.Ui(() =>
            {
                // The dialog is never shown: its controls are set directly and EXT_Export reads
                // the choices from it.
                using (Form2 dialog = new Form2())
                {
                    // Checked gives 24-bit; unchecked gives 32-bit float, as the second test
                    // shows.
                    dialog.radioButton2.Checked = bits24;
                    dialog.checkBox1.Checked = normalize;
                    dialog.saveFileDialog.FileName = target;
                    return MineNor.Export.EXT_Export(dialog);
                }
            });
        }

        [Fact]
        public void ExportsAnMsRawRecordingTo24BitNormalizedWithItsBextChunk()
        {
            Form1 form = AppHost.Form;
            string folder = TestWav.Folder();
            string source = Path.Combine(folder, "take.wav");
            string target = Path.Combine(folder, "out.wav");
            TestWav.Write(source, 30000, 32, true, FileBrowser.s_StCheckOriginatorStr, 44100);
            Choose(form, source);
            // At 120 degrees the side level is 1, so the expected output is plain M + S and M − S.
            AppHost.Ui(() => StereoWidth.g_iAngle = 120);

            Assert.Equal(MineNor.Export.EXT_OK, Export(target, true, true));

            using (WaveFileReader output = new WaveFileReader(target))
            using (WaveFileReader input = new WaveFileReader(source))
            {
                Assert.Equal(new WaveFormat(44100, 24, 2), output.WaveFormat);
                Assert.Equal(30000, output.SampleCount);
                // Every input frame is decoded by hand, and the peak is taken over both channels,
                // because normalize scales the whole file by one factor so that the peak reaches
                // full scale.
                float[][] decoded = new float[30000][];
                double peak = 0;
                for (int i = 0; i < decoded.Length; i++)
                {
                    float[] ms = input.ReadNextSampleFrame();
                    decoded[i] = new[] { ms[0] + ms[1], ms[0] - ms[1] };
                    peak = Math.Max(peak, Math.Max(Math.Abs(decoded[i][0]), Math.Abs(decoded[i][1])));
                }
                foreach (float[] expected in decoded)
                {
                    float[] frame = output.ReadNextSampleFrame();
                    // The 0.0001 tolerance covers 24-bit rounding, where one step is about 1.2e-7
                    // of full scale.
                    Assert.Equal(expected[0] / peak, frame[0], 0.0001);
                    Assert.Equal(expected[1] / peak, frame[1], 0.0001);
                }

                // Single fails the test unless exactly one bext chunk was written.
                byte[] bext = output.GetChunkData(output.ExtraChunks.Single(chunk => "bext" == chunk.IdentifierAsString));
                // Offsets follow the BWF bext layout: Description is 256 bytes at 0, Originator is
                // 32 at 256 and OriginatorReference is 32 at 288. Date, time, time reference and
                // version follow, then UMID is 64 bytes at 348, and loudness and reserved fields
                // lead up to CodingHistory at 602.
                Assert.Equal("test take", ByteArrayExtensions.DecodeAsString(bext, 0, 256, Encoding.ASCII));
                Assert.Equal(FileBrowser.s_StCheckOriginatorStr, ByteArrayExtensions.DecodeAsString(bext, 256, 32, Encoding.ASCII));
                Assert.Equal("REF0001", ByteArrayExtensions.DecodeAsString(bext, 288, 32, Encoding.ASCII));
                Assert.Equal("UMID0001", ByteArrayExtensions.DecodeAsString(bext, 348, 64, Encoding.ASCII));
                string history = ByteArrayExtensions.DecodeAsString(bext, 602, bext.Length - 602, Encoding.ASCII);
                // The coding history describes the exported file: PCM, 44100 Hz, 24-bit, with MS
                // raw off because the output is already decoded to left and right.
                Assert.StartsWith("A=PCM,F=44100,W=24,", history);
                Assert.Contains("MSRAW=OFF;", history);
            }
            AppHost.Ui(() => StereoWidth.g_iAngle = 0);
        }

        [Fact]
        public void Export32BitKeepsTheGainAndReportsFailures()
        {
            Form1 form = AppHost.Form;
            string folder = TestWav.Folder();
            string source = Path.Combine(folder, "stereo.wav");
            string target = Path.Combine(folder, "out.wav");
            TestWav.Write(source, 96000, 24, false);
            Choose(form, source);
            // +12 dB is a factor of 10^(12/20) ≈ 3.98.
            AppHost.Ui(() => Gain.g_iGain = 12);

            try
            {
                // Without Normalize the gain applies, and 32-bit float keeps what passes full scale.
                Assert.Equal(MineNor.Export.EXT_OK, Export(target, false, false));
                using (WaveFileReader output = new WaveFileReader(target))
                using (WaveFileReader input = new WaveFileReader(source))
                {
                    // 24-bit unchecked gives IEEE float output.
                    Assert.Equal(WaveFormat.CreateIeeeFloatWaveFormat(48000, 2), output.WaveFormat);
                    float[] frame = output.ReadNextSampleFrame();
                    float[] original = input.ReadNextSampleFrame();
                    // The expected value is the input times 3.98 with no limit applied.
                    Assert.Equal(original[0] * Math.Pow(10, 12 / 20.0), frame[0], 0.0001);
                    Assert.Equal(original[1] * Math.Pow(10, 12 / 20.0), frame[1], 0.0001);
                }

                // A disk that fills up fails a write, and that failure is what comes back.
                Assert.Equal(MineNor.Export.EXT_WRITE_FAIL, FileSizeLimit.While(65536, () => Export(target, true, false)));
                // A folder that cannot be opened fails at the start.
                Assert.Equal(MineNor.Export.EXT_OPEN_FAIL, Export(Path.Combine(folder, "gone", "out.wav"), true, false));
            }
            finally
            {
                // The gain is reset in finally so a failed assertion does not leave +12 dB for
                // later tests.
                AppHost.Ui(() => Gain.g_iGain = 0);
            }
        }
    }
}
