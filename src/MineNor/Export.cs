/*
 * Converts the WAV file chosen in the browser into a Broadcast Wave file, reading it in blocks
 * through Common.COM_Sampling and writing either 32-bit float or 24-bit PCM. Each block is
 * optionally mid-side decoded, given a gain, clipped for 24-bit output, packed into bytes and
 * written. When checkBox1 is checked, a first pass over the whole file finds the peak dB value,
 * and the second pass applies its negation as the gain; otherwise Gain.g_iGain is used. The
 * source's bext text fields are copied into the output header by EXT_EditBextChunk. The static
 * buffers are shared with the helpers and are reallocated on every call, so calls must not
 * overlap.
 */
using System;
using System.IO;
using System.Linq;
using NAudio.Wave;
using System.Windows.Forms;

namespace MineNor
{
    class Export
    {
        // PROCESS RETURN
        public static int       EXT_OK              =  0,
                                EXT_OPEN_FAIL       = -1,
                                EXT_WRITE_FAIL      = -2,
                                EXT_READ_FAIL       = -3,
                                EXT_PROC_FAIL       = -10,
                                EXT_EXCEPTION       = -20;

        /// <summary>
        /// Working buffers sized on each export for SampleRate frames, which is one second of
        /// audio.
        /// </summary>
        private static byte[]   s_byBuffer;
        private static float[]  s_flSamplesL,
                                s_flSamplesR;
        private static double[] s_ddBL,
                                s_ddBR;
        /// <summary>
        /// Highest dB value seen in the peak pass. Its negation is the gain in the second pass, so
        /// a peak of -3.5 dB gets +3.5 dB and lands at 0 dB.
        /// </summary>
        private static double   s_dMaxDecibel;

        public static int EXT_Export(Form2 s_Fo2Form2)
        {
            // EXT_PROC_FAIL doubles as a marker that no failure has been recorded yet.
            int iExpRet = EXT_PROC_FAIL;

            WaveFileReader         reader = null;
            WaveFormat           waveFormat = null;
            BwfWriter              writer = null;
            BextChunkInfo        chunkInfo = null;
            try
            {
                try
                {
                    reader    = new WaveFileReader(FileBrowser.g_StPlayFilePath);
                    s_byBuffer = new byte[reader.BlockAlign * reader.WaveFormat.SampleRate] ;
                    s_flSamplesL   = new float[reader.WaveFormat.SampleRate];
                    s_flSamplesR   = new float[reader.WaveFormat.SampleRate];
                    s_ddBL    = new double[reader.WaveFormat.SampleRate];
                    s_ddBR    = new double[reader.WaveFormat.SampleRate];

                    reader.Position = 0;

                    if (s_Fo2Form2.checkBox1.Checked)
                    {
                        // Starting at negative infinity lets the first block's maximum replace it.
                        // If the data is empty, the loop never runs and the value stays negative
                        // infinity.
                        s_dMaxDecibel = double.NegativeInfinity;
                        while (reader.Length > reader.Position)
                        {
                            Common.COM_Sampling(ref reader, ref s_flSamplesL, ref s_flSamplesR);
                            if (FileBrowser.g_BoMSFormat)
                            {
                                Common.COM_MSDecode(32, ref s_flSamplesL, ref s_flSamplesR);
                            }
                            EXT_SetdB(ref s_ddBL, ref s_ddBR, s_flSamplesL, s_flSamplesR);
                            // Takes the loudest sample of either channel in this block.
                            s_dMaxDecibel = Math.Max(s_dMaxDecibel, Math.Max(s_ddBL.Max(), s_ddBR.Max()));
                        }
                    }
                }
                catch (IOException IOEx)
                {
                    Console.WriteLine(string.Format("File read exception : {0}" , IOEx));
                    reader?.Dispose();
                    return EXT_READ_FAIL;
                }

                // Rewinds after the peak pass so that conversion starts at the first sample again.
                reader.Position = 0;

                // If neither radio button is checked, waveFormat stays null. The next access then
                // throws, and the general handler returns EXT_EXCEPTION.
                if (s_Fo2Form2.radioButton1.Checked)
                {
                    waveFormat = NAudio.Wave.WaveFormat.CreateIeeeFloatWaveFormat(reader.WaveFormat.SampleRate, reader.WaveFormat.Channels);
                }
                else if (s_Fo2Form2.radioButton2.Checked)
                {
                    waveFormat = new WaveFormat(reader.WaveFormat.SampleRate, 24, reader.WaveFormat.Channels);
                }

                chunkInfo = new NAudio.Wave.BextChunkInfo();
                EXT_EditBextChunk(waveFormat.BitsPerSample, reader, chunkInfo);

                try
                {
                    // A failure to open the output returns EXT_OPEN_FAIL after the reader is
                    // released.
                    writer = new BwfWriter(s_Fo2Form2.saveFileDialog.FileName, waveFormat, chunkInfo);
                }
                catch (IOException IOEx)
                {
                    Console.WriteLine(string.Format("File open exception : {0}", IOEx));
                    reader.Dispose();
                    return EXT_OPEN_FAIL;
                }

                while (reader.Length > reader.Position) {
                    // Remembering the position before the read gives the number of bytes consumed,
                    // which is also correct for a short final block.
                    long lPosition = reader.Position;
                    try
                    {
                        Common.COM_Sampling(ref reader, ref s_flSamplesL, ref s_flSamplesR);
                    }
                    catch (IOException IOEx)
                    {
                        Console.WriteLine(string.Format("File read exception : {0}", IOEx));
                        iExpRet = EXT_READ_FAIL;
                        break;
                    }
                    if (FileBrowser.g_BoMSFormat)
                    {
                        Common.COM_MSDecode(32, ref s_flSamplesL, ref s_flSamplesR);
                    }
                    if (s_Fo2Form2.checkBox1.Checked)
                    {
                        Common.COM_AdjustdB(waveFormat.BitsPerSample, ref s_flSamplesL, ref s_flSamplesR, 0 - s_dMaxDecibel);
                    }
                    else if (!s_Fo2Form2.checkBox1.Checked)
                    {
                        Common.COM_AdjustdB(waveFormat.BitsPerSample, ref s_flSamplesL, ref s_flSamplesR, Gain.g_iGain);
                    }
                    // Only 24-bit output is clipped. Float output keeps values outside full scale.
                    if (waveFormat.BitsPerSample == 24)
                    {
                        Common.COM_Clipping(ref s_flSamplesL, ref s_flSamplesR);
                    }
                    Common.COM_BufferOut(s_flSamplesL, s_flSamplesR, waveFormat.BitsPerSample, ref s_byBuffer);
                    try
                    {
                        // Converts bytes read into bytes to write through the frame count. For 48
                        // kHz 16-bit stereo input, a full block reads 192000 bytes, which is 48000
                        // frames; with a 24-bit stereo BlockAlign of 6, that gives 288000 bytes.
                        writer.Write(s_byBuffer, 0, (int)((reader.Position - lPosition) / reader.BlockAlign * waveFormat.BlockAlign));
                    }
                    catch (IOException IOEx)
                    {
                        Console.WriteLine(string.Format("File write exception : {0}", IOEx));
                        iExpRet = EXT_WRITE_FAIL;
                        break;
                    }
                }

                // Runs after a read or write break as well, so a partial output file is still
                // flushed and closed.
                writer.Flush();
                writer.Dispose();
                reader.Dispose();

                // A read or write break has already set its failure code, which is kept.
                if (EXT_PROC_FAIL == iExpRet)
                {
                    iExpRet = EXT_OK;
                }
            }
            catch (IOException IOEx)
            {
                Console.WriteLine(string.Format("File I/O exception : {0}", IOEx));
                iExpRet = EXT_PROC_FAIL;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Anything exception : {0}", ex));
                writer?.Dispose();
                reader?.Dispose();
                iExpRet = EXT_EXCEPTION;
            }
            return iExpRet;
        }
        
        /// <summary>
        /// Fills chunkInfo from the first bext chunk of the source, using the fixed field offsets
        /// of the Broadcast Wave bext layout, and sets a new coding history. If the source has no
        /// bext chunk, chunkInfo keeps its defaults.
        /// </summary>
        private static void EXT_EditBextChunk(int s_iSelBit, WaveFileReader reader, BextChunkInfo chunkInfo)
        {
            int iReadOffset = 0;

            byte[] byChunkData = new byte[1114];

            foreach (RiffChunk rfchChank in reader.ExtraChunks)
            {
                if (rfchChank.IdentifierAsString == "bext")
                {
                    byChunkData = reader.GetChunkData(rfchChank);

                    chunkInfo.Description = NAudio.Utils.ByteArrayExtensions.DecodeAsString(byChunkData, iReadOffset, 256, System.Text.Encoding.ASCII);
                    iReadOffset += 256;
                    chunkInfo.Originator = NAudio.Utils.ByteArrayExtensions.DecodeAsString(byChunkData, iReadOffset, 32, System.Text.Encoding.ASCII);
                    iReadOffset += 32;
                    chunkInfo.OriginatorReference = NAudio.Utils.ByteArrayExtensions.DecodeAsString(byChunkData, iReadOffset, 32, System.Text.Encoding.ASCII);
                    // Skips the 32-byte originator reference, the 10-byte date and the 8-byte
                    // time, which brings the offset to 330.
                    iReadOffset += 32 + 10 +
                                          8;
                    // Skips the two 4-byte time-reference halves and the 2-byte version, which
                    // brings the offset to 340, where the 64-byte UMID starts.
                    iReadOffset += 4 + 4 +
                                          2;

                    chunkInfo.UniqueMaterialIdentifier = NAudio.Utils.ByteArrayExtensions.DecodeAsString(byChunkData, iReadOffset, 64, System.Text.Encoding.ASCII);
                    // Skips the UMID, the 10 loudness bytes and 180 reserved bytes, ending at 602,
                    // the start of the source's coding history. That text is not copied.
                    iReadOffset += 64 + 10 + 180;

                    // The text carries the source's sample rate and the output bit depth. It
                    // always says MSRAW=OFF, because the mid-side decode has already been applied.
                    chunkInfo.CodingHistory = "A=PCM,F=" + reader.WaveFormat.SampleRate + ",W=" + s_iSelBit + ",M=stereo,T=M3;VERSION=1.00;MSRAW=OFF;";
                    break;
                }
            }
        }

        /// <summary>
        /// Converts each sample of both channels to dB through Common.COM_CalcdB, over the full
        /// buffer length.
        /// </summary>
        private static void EXT_SetdB(ref double[] s_ddBL, ref double[] s_ddBR, float[] s_flSamplesL, float[] s_flSamplesR)
        {
            for (int iBuf = 0; iBuf < s_flSamplesL.Length; iBuf++)
            {
                s_ddBL[iBuf] = Common.COM_CalcdB(s_flSamplesL[iBuf]);
                s_ddBR[iBuf] = Common.COM_CalcdB(s_flSamplesR[iBuf]);
            }
        }
    }
}
