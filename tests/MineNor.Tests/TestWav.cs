/*
 * Folder makes a unique temp directory, and Write fills it with stereo files from the
 * deterministic Ch0/Ch1 functions, encoding each sample with Put. A bext chunk's coding history
 * marks MS-RAW as ON or OFF. Tests can recompute any expected sample from its frame index.
 */
using System;
using System.IO;
using NAudio.Wave;

namespace MineNor.Tests
{
    /// <summary>
    /// Writes short broadcast WAV files as the recorder would: channel 0 and 1 hold mid and side
    /// for an MS-RAW recording, left and right otherwise.
    /// </summary>
    static class TestWav
    {
        public static string Folder()
        {
            // The "N" Guid format gives 32 hex digits without hyphens, so separate runs get
            // separate folders.
            string path = Path.Combine(Path.GetTempPath(), "minenor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The offset keeps channels distinct and nonzero at frame 0: Ch0(0) is 0.05 and Ch1(0) is
        /// 0.32, both within ±0.45.
        /// </summary>
        public static float Ch0(int i) { return 0.4f * (float)Math.Sin(i * 0.05) + 0.05f; }

        public static float Ch1(int i) { return 0.3f * (float)Math.Cos(i * 0.031) + 0.02f; }

        public static void Write(string path, int frames, int bits = 32, bool msRaw = true,
                                 string originator = FileBrowser.s_StCheckOriginatorStr, int sampleRate = 48000)
        {
            // A depth of 32 means IEEE float. Any other depth is integer PCM.
            WaveFormat format = 32 == bits ? WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, 2) : new WaveFormat(sampleRate, bits, 2);
            BextChunkInfo bext = new BextChunkInfo
            {
                Description = "test take",
                Originator = originator,
                OriginatorReference = "REF0001",
                UniqueMaterialIdentifier = "UMID0001",
                CodingHistory = "MSRAW=" + (msRaw ? "ON" : "OFF") + ";",
            };
            using (BwfWriter writer = new BwfWriter(path, format, bext))
            {
                byte[] frame = new byte[format.BlockAlign];
                for (int i = 0; i < frames; i++)
                {
                    Put(frame, 0, Ch0(i), bits);
                    // The second channel starts halfway through the frame, so for 24-bit
                    // (BlockAlign 6) it starts at offset 3.
                    Put(frame, format.BlockAlign / 2, Ch1(i), bits);
                    writer.Write(frame, 0, frame.Length);
                }
            }
        }

        private static void Put(byte[] frame, int offset, float sample, int bits)
        {
            // Integers are scaled by 8388607 (24-bit full scale), so 0.05 becomes 419430, and only
            // the low bits/8 bytes are copied.
            byte[] bytes = 32 == bits ? BitConverter.GetBytes(sample) : BitConverter.GetBytes((int)(sample * 8388607));
            Array.Copy(bytes, 0, frame, offset, bits / 8);
        }
    }
}
