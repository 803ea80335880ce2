/*
 * Processes stereo float audio in blocks. COM_Sampling reads frames from an NAudio WaveFileReader
 * into separate left and right arrays. COM_AudioProcess ramps stereo width, dB gain and output
 * volume across each block, moving from a ProcessParameter's previous settings to its current
 * ones, and then clips the result. COM_BufferOut packs the samples into interleaved 24- or 32-bit
 * bytes in BitConverter byte order. COM_MSDecode and COM_AdjustdB apply the same width and gain
 * steps at one fixed setting, with the width index read from StereoWidth.g_iAngle. A separate
 * helper brightens a bitmap through a GDI+ colour matrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;

namespace MineNor
{
    /// <summary>
    /// Holds only static members, including static scratch buffers, so every caller shares the same
    /// conversion state.
    /// </summary>
    class Common
    {
        /// <summary>
        /// アプリ名
        /// </summary>
        public static readonly string g_StrPC_App_Name = "ZOOM M3 Edit & Play";
        /// <summary>
        ///  アプリ名
        ///  for Label
        /// </summary>
        public static readonly string g_StrPC_App_Name_for_Label = "ZOOM M3 Edit && Play";
        /// <summary>
        ///  アプリバージョン
        /// </summary>
        public static readonly string g_StrPC_App_Version = "1.0.0.33";

        /// <summary>
        /// Signs of the side signal that PLAY_CalcdB and COM_MSDecode pass to COM_SetCvtMSSample: RCH
        /// for a frame's first sample and LCH for its second (left = M + S, right = M - S).
        /// </summary>
        public static class LRCH
        {
            /// <summary>
            /// Added to the scaled side value.
            /// </summary>
            public const int RCH = 1;
            /// <summary>
            /// Subtracted from the scaled side value.
            /// </summary>
            public const int LCH = -1;
        }

        /// <summary>
        /// Side Level 係数テーブル
        /// </summary>
        private static readonly float[] s_flSideLevelCoe = { 0f, 0.003981072f, 0.004970826f, 0.006206648f, 0.007749715f, 0.009676411f, 0.012082112f, 0.015085907f, 0.01883649f, 0.023519525f,
                                                             0.029366834f, 0.036667872f, 0.045784056f, 0.057166666f, 0.07137916f, 0.0891251f, 0.09120108f, 0.09332543f, 0.09549926f, 0.09772372f,
                                                             0.1f, 0.1023293f, 0.10471285f, 0.10715193f, 0.10964782f, 0.11220185f, 0.11481536f, 0.117489755f, 0.12022644f, 0.12302688f,
                                                             0.12589253f, 0.12882495f, 0.13182567f, 0.1348963f, 0.13803843f, 0.14125375f, 0.14454398f, 0.14791083f, 0.15135613f, 0.15488166f,
                                                             0.15848932f, 0.162181f, 0.16595869f, 0.16982436f, 0.17378008f, 0.17782794f, 0.18197009f, 0.18620871f, 0.19054607f, 0.19498447f,
                                                             0.19952624f, 0.20417379f, 0.20892961f, 0.21379621f, 0.21877617f, 0.22387211f, 0.22908677f, 0.23442288f, 0.23988329f, 0.2454709f,
                                                             0.25118864f, 0.25703958f, 0.2630268f, 0.26915348f, 0.27542287f, 0.2818383f, 0.28840315f, 0.29512092f, 0.30199516f, 0.30902955f,
                                                             0.31622776f, 0.32359365f, 0.33113113f, 0.33884415f, 0.34673685f, 0.3548134f, 0.36307806f, 0.37153524f, 0.3801894f, 0.38904515f,
                                                             0.39810717f, 0.40738028f, 0.41686937f, 0.4265795f, 0.43651584f, 0.4466836f, 0.4570882f, 0.46773514f, 0.4786301f, 0.48977882f,
                                                             0.5011872f, 0.5128614f, 0.52480745f, 0.53703177f, 0.5495409f, 0.56234133f, 0.57543993f, 0.58884364f, 0.60255957f, 0.61659503f,
                                                             0.63095737f, 0.6456542f, 0.66069347f, 0.67608297f, 0.691831f, 0.70794576f, 0.724436f, 0.74131024f, 0.7585776f, 0.77624714f,
                                                             0.7943282f, 0.8128305f, 0.83176374f, 0.85113806f, 0.8709636f, 0.8912509f, 0.91201085f, 0.9332543f, 0.9549926f, 0.9772372f,
                                                             1f, 1.023293f, 1.0471286f, 1.0715193f, 1.0964782f, 1.1220185f, 1.1481537f, 1.1748976f, 1.2022644f, 1.2302687f,
                                                             1.2589254f, 1.2882495f, 1.3182567f, 1.3489629f, 1.3803842f, 1.4125376f, 1.4454398f, 1.4791083f, 1.5135612f, 1.5488166f,
                                                             1.5848932f, 1.6218101f, 1.6595869f, 1.6982436f, 1.7378008f, 1.7782794f, 1.8197008f, 1.8620871f, 1.9054607f, 1.9498446f,
                                                             1.9952623f };
        /// <summary>
        /// Scratch space for one converted sample. COM_SetCvtBuffer overwrites it and then copies
        /// bytes out of it.
        /// </summary>
        private static byte[] s_byByteSide = new byte[4];
        /// <summary>
        /// Collects bytes across COM_SetCvtBuffer calls until COM_BufferOut copies them to an array
        /// and clears the list.
        /// </summary>
        private static List<byte> s_byCvtBuffer = new List<byte>();


        /// <summary>
        /// 音声データを指定されたサンプル数読む。(Stereo)
        /// </summary>
        /// <param name="s_WFRReader">WaveFileReader</param>
        /// <param name="s_flSamplesL">L Sampleを格納するfloat配列</param>
        /// <param name="s_flSamplesR">R Sampleを格納するfloat配列</param>
        public static void COM_Sampling(ref NAudio.Wave.WaveFileReader s_WFRReader, ref float[] s_flSamplesL, ref float[] s_flSamplesR)
        {
            // Reads one frame per slot of the left array, so the right array must be at least as
            // long as the left one.
            for (int s_iIndex = 0; s_iIndex < s_flSamplesL.Length; s_iIndex++)
            {
                float[] s_flSamples;

                s_flSamples = s_WFRReader.ReadNextSampleFrame();
                // When ReadNextSampleFrame returns null, as it does at end of stream, both slots
                // keep whatever values they already held.
                if (s_flSamples != null)
                {
                    // Takes channel 0 as left and channel 1 as right. A frame with fewer than two
                    // values throws IndexOutOfRangeException, and any channels past the second are
                    // dropped.
                    s_flSamplesL[s_iIndex] = s_flSamples[0];
                    s_flSamplesR[s_iIndex] = s_flSamples[1];
                }
            }
        }

        /// <summary>
        /// Audio 信号処理機能 まとめ
        /// </summary>
        public static void COM_AudioProcess(int s_iBitsPerSample, ref float[] s_flSamplesL, ref float[] s_flSamplesR, ProcessParameter param)
        {
            //
            // サンプル数に対応した配列を用意する。
            //
            int[] s_iSTWs = new int[s_flSamplesL.Length];
            // Gain factors for each sample. They ramp over the first half of the block and hold
            // the current gain for the second half.
            double[] s_dGs = new double[s_flSamplesL.Length];
            double[] s_dOuts = new double[s_flSamplesL.Length];
            //
            // ゲイン係数を作成する。
            //
            double s_dApplyGain = Math.Pow(10.0, param.g_curGain / 20.0);
            // Converts dB to a linear factor: 0 gives 1.0, 6 gives about 1.995, and -6 gives about
            // 0.501.
            double s_dBeforeGain = Math.Pow(10.0, param.g_prevGain / 20.0);
            //
            // サンプル数に対応してSTWを作成する。
            //
            for (int s_iIndex = 0; s_iIndex < s_flSamplesL.Length; s_iIndex++)
            {
                // An integer ramp from the previous width index toward the current one, which
                // stops short of the current index within the block. For example, prevAngle 100,
                // curAngle 120 and 4 samples give 100, 105, 110 and 115. The next block, after
                // SetCurrent, starts at 120.
                s_iSTWs[s_iIndex] = param.g_prevAngle + (s_iIndex * (param.g_curAngle - param.g_prevAngle) / s_flSamplesL.Length);
            }
            //
            // サンプル数に対応してゲインを作成する。
            //
            for (int s_iIndex = 0; s_iIndex < ((s_flSamplesL.Length + 1) / 2); s_iIndex++)
            {
                // The first half ramps linearly and the second half holds the applied factor. With
                // 4 samples, index 0 holds the before factor, index 1 the halfway point, and
                // indices 2 and 3 the applied factor. With 5 samples the loop also reaches index
                // 2, and both of its writes store the applied factor.
                s_dGs[s_iIndex] = s_dBeforeGain + (s_iIndex * (s_dApplyGain - s_dBeforeGain) / (s_flSamplesL.Length / 2));
                s_dGs[s_iIndex + (s_flSamplesL.Length / 2)] = s_dApplyGain;
            }
            //
            // サンプル数に対応して出力speakerボリュームを作成する。
            //
            for (int s_iIndex = 0; s_iIndex < ((s_flSamplesL.Length + 1) / 2); s_iIndex++)
            {
                // Uses the same half-block ramp for output volume, but applies the volume directly
                // as a linear factor with no dB conversion. The arithmetic here is done in float.
                s_dOuts[s_iIndex] = param.g_prevOutputVolume + (s_iIndex * (param.g_curOutputVolume - param.g_prevOutputVolume) / (s_flSamplesL.Length / 2));
                s_dOuts[s_iIndex + (s_flSamplesL.Length / 2)] = param.g_curOutputVolume;
            }
            //
            // Stereo Width (Mid / Side)
            //
            if (param.g_format == true)
            {
                // Each pair is widened, gained, clipped and then scaled by output volume. Because
                // clipping comes before the volume step, a volume below 1 leaves the result under
                // the clip level.
                for (int s_iIndex = 0; s_iIndex < s_flSamplesL.Length; s_iIndex++)
                {
                    // The ramped width index is a table index and must stay within 0–150, or the
                    // lookup throws.
                    COM_SetCvtMSSample2(s_iBitsPerSample, ref s_flSamplesL[s_iIndex], ref s_flSamplesR[s_iIndex], s_iSTWs[s_iIndex]);
                    COM_SetCvtdBSample2(s_iBitsPerSample, ref s_flSamplesL[s_iIndex], ref s_flSamplesR[s_iIndex], s_dGs[s_iIndex]);
                    COM_ClipSample(ref s_flSamplesL[s_iIndex], ref s_flSamplesR[s_iIndex]);
                    COM_SetCvtdBSample2(s_iBitsPerSample, ref s_flSamplesL[s_iIndex], ref s_flSamplesR[s_iIndex], s_dOuts[s_iIndex]);
                }
            }
            else
            {
                // Without g_format the width step is skipped, and each pair goes straight to gain,
                // clip and volume.
                for (int s_iIndex = 0; s_iIndex < s_flSamplesL.Length; s_iIndex++)
                {
                    COM_SetCvtdBSample2(s_iBitsPerSample, ref s_flSamplesL[s_iIndex], ref s_flSamplesR[s_iIndex], s_dGs[s_iIndex]);
                    COM_ClipSample(ref s_flSamplesL[s_iIndex], ref s_flSamplesR[s_iIndex]);
                    COM_SetCvtdBSample2(s_iBitsPerSample, ref s_flSamplesL[s_iIndex], ref s_flSamplesR[s_iIndex], s_dOuts[s_iIndex]);
                }
            }
            //
            // Clipping 仕上げ
            //
            COM_Clipping(ref s_flSamplesL, ref s_flSamplesR);
        }

        /// <summary>
        /// サンプル データのClipping
        /// </summary>
        /// <param name="s_flSamplesL">Sampleを格納するfloat配列</param>
        /// <param name="s_flSamplesR">Sampleを格納するfloat配列</param>
        public static void COM_Clipping(ref float[] s_flSamplesL, ref float[] s_flSamplesR)
        {
            // Loops over the left array's length, so the right array must be at least as long.
            for (int s_iIndex = 0; s_iIndex < s_flSamplesL.Length; s_iIndex++)
            {
                COM_ClipSample(ref s_flSamplesL[s_iIndex], ref s_flSamplesR[s_iIndex]);
            }
        }

        /// <summary>
        /// サンプル データのClipping
        /// </summary>
        /// <param name="s_flSample">Sample</param>
        public static void COM_ClipSample(ref float s_flSample)
        {
            // Clamps to ±0.99999994, the largest float below 1. At this limit the 24-bit
            // conversion gives 0.99999994 × 2^31 = 2147483520, which still fits in an int. NaN
            // fails both comparisons and is passed through unchanged.
            if (s_flSample > 0.99999994f)
            {
                s_flSample = 0.99999994f;
            }
            else 
                if (s_flSample < -0.99999994f)
                {
                    s_flSample = -0.99999994f;
                }
        }

        /// <summary>
        /// サンプル データのClipping
        /// </summary>
        /// <param name="s_flSampleL">Sample</param>
        /// <param name="s_flSampleR">Sample</param>
        public static void COM_ClipSample(ref float s_flSampleL, ref float s_flSampleR)
        {
            // Clamps each channel on its own, so the left/right balance can shift when only one
            // channel exceeds the limit.
            COM_ClipSample(ref s_flSampleL);
            COM_ClipSample(ref s_flSampleR);
        }

        /// <summary>
        /// 音声データをM/S形式へ変換(Stereo)
        /// </summary>
        /// <param name="s_iBitsPerSample">Bit長</param>
        /// <param name="s_flSampleM">M Sample</param>
        /// <param name="s_flSampleS">S Sample</param>
        /// <param name="s_angle">Side Level テーブルのインデックス</param>
        public static void COM_SetCvtMSSample2(int s_iBitsPerSample, ref float s_flSampleM, ref float s_flSampleS, int s_angle)
        {
            // Copies both inputs first, because the first assignment below overwrites the left
            // slot while the second assignment still needs the original values.
            float s_flM = s_flSampleM;
            float s_flS = s_flSampleS;
            // Left becomes M + S·k and right becomes M − S·k, where k comes from the side-level
            // table. Index 0 gives k = 0, so both outputs equal the mid input. The table values
            // grow with the index.
            s_flSampleM = s_flM + (s_flS * s_flSideLevelCoe[s_angle]);
            s_flSampleS = s_flM - (s_flS * s_flSideLevelCoe[s_angle]);
        }

        /// <summary>
        /// 音声データをの出力レベル値(dB)で変更(Stereo)
        /// </summary>
        /// <param name="s_iBitsPerSample">Bit長</param>
        /// <param name="s_flSampleL">L Sample</param>
        /// <param name="s_flSampleR">R Sample</param>
        /// <param name="s_dGainCoe">ゲイン係数</param>
        public static void COM_SetCvtdBSample2(int s_iBitsPerSample, ref float s_flSampleL, ref float s_flSampleR, double s_dGainCoe)
        {
            // Multiplies in double, narrows to float, and does not clip.
            s_flSampleL = (float)(s_flSampleL * s_dGainCoe);
            s_flSampleR = (float)(s_flSampleR * s_dGainCoe);
        }

        /// <summary>
        /// 音声データをM/S形式(Mid / Side)からL/R形式へ変更(Stereo)
        /// </summary>
        /// <param name="s_iBitsPerSample">Bit長</param>
        /// <param name="s_flSamplesL">L Sample</param>
        /// <param name="s_flSamplesR">R Sample</param>
        public static void COM_MSDecode(int s_iBitsPerSample, ref float[] s_flSamplesL, ref float[] s_flSamplesR)
        {
            //
            // Mid/Side形式から、L/R形式へ変換
            //
            for (int s_iIndex = 0; s_iIndex < s_flSamplesL.Length; s_iIndex++)
            {
                // Saves the left value, because the first call overwrites it while the second call
                // still needs it. The right value is passed by value and read before its own slot
                // is assigned.
                float s_flTmpSampleL = s_flSamplesL[s_iIndex];
                // The first sample receives M + S·k and the second M − S·k. Here k comes from
                // StereoWidth.g_iAngle, which stays the same for the whole block instead of
                // ramping.
                COM_SetCvtMSSample(s_iBitsPerSample, ref s_flSamplesL[s_iIndex], s_flTmpSampleL, s_flSamplesR[s_iIndex], LRCH.RCH);
                COM_SetCvtMSSample(s_iBitsPerSample, ref s_flSamplesR[s_iIndex], s_flTmpSampleL, s_flSamplesR[s_iIndex], LRCH.LCH);
            }
        }

        /// <summary>
        /// M/S形式からL/R形式へ変更(Stereo)　（Samples）
        /// </summary>
        /// <param name="s_iBitsPerSample">Bit長</param>
        /// <param name="s_flSample">Sample</param>
        /// <param name="s_flSampleL">L Sample</param>
        /// <param name="s_flSampleR">R Sample</param>
        /// <param name="s_iSign"> 符号(1/-1)</param>
        public static void COM_SetCvtMSSample(int s_iBitsPerSample, ref float s_flSample, float s_flSampleL, float s_flSampleR, int s_iSign)
        {
            // Stores the computed value through the ref parameter. s_iBitsPerSample takes no part
            // in the result.
            s_flSample = COM_CalcMSSample(s_iSign, s_flSampleL, s_flSampleR);
        }

        /// <summary>
        /// M/S形式からL/R形式へ変更(Stereo)
        /// </summary>
        /// <param name="s_iSign">符号(1/-1)</param>
        /// <param name="s_flSampleL">L Sample</param>
        /// <param name="s_flSampleR">R Sample</param>
        /// <returns>
        ///  結果
        /// </returns>
        private static float COM_CalcMSSample(int s_iSign, float s_flSampleL, float s_flSampleR)
        {
            // Reads StereoWidth.g_iAngle on every call, so a change to it mid-loop affects the
            // remaining samples.
            return    s_flSampleL + (s_iSign * (s_flSampleR * s_flSideLevelCoe[StereoWidth.g_iAngle]));
        }

        /// <summary>
        /// 音声データをの出力レベル値(dB)で変更(Stereo)
        /// </summary>
        /// <param name="s_iBitsPerSample">Bit長</param>
        /// <param name="s_flSamplesL">L Sampleを格納したfloat配列</param>
        /// <param name="s_flSamplesR">R Sampleを格納したfloat配列</param>
        public static void COM_AdjustdB(int s_iBitsPerSample, ref float[] s_flSamplesL, ref float[] s_flSamplesR, double s_dSetdB)
        {
            //
            // 逆算でdB値を求める
            //
            double s_dGainCoe = Math.Pow(10.0, s_dSetdB / 20.0);
            //
            // dB値の変更
            //
            for (int s_iIndex = 0; s_iIndex < s_flSamplesL.Length; s_iIndex++)
            {
                // Applies one fixed factor to both channels; for example, s_dSetdB = -6 scales by
                // about 0.501. The results are not clipped.
                COM_SetCvtdBSample(s_iBitsPerSample, ref s_flSamplesL[s_iIndex], s_dGainCoe);
                COM_SetCvtdBSample(s_iBitsPerSample, ref s_flSamplesR[s_iIndex], s_dGainCoe);
            }
        }
        /// <summary>
        /// 音声データをの出力レベル値(dB)で変更 (Samples)
        /// </summary>
        /// <param name="s_iBitsPerSample">Bit長</param>
        /// <param name="s_flSample">Sample</param>
        /// <param name="s_dGainCoe">変化させる割合</param>
        public static void COM_SetCvtdBSample(int s_iBitsPerSample, ref float s_flSample, double s_dGainCoe)
        {
            s_flSample = COM_CalcdBSample(s_flSample, s_dGainCoe);
        }

        /// <summary>
        /// 音声データをの出力レベル値(dB)で変更
        /// </summary>
        /// <param name="s_flSample">Sample</param>
        /// <param name="s_dGainCoe">ゲイン係数</param>
        /// <returns>
        ///  結果
        /// </returns>
        private static float COM_CalcdBSample(float s_flSample, double s_dGainCoe)
        {
            // Multiplies in double, then narrows back to float.
            return (float)(s_flSample * s_dGainCoe);
        }

        /// <summary>
        /// Volume Meter ゲイン値
        /// </summary>
        /// <param name="s_flSample">Sample</param>
        /// <returns>ゲイン値</returns>
        public static double COM_CalcdB(float s_flSample)
        {
            // A sample of 0.5 gives about -6.02 dB and 1.0 gives 0. A sample of 0 gives negative
            // infinity, and the sign of the sample is ignored.
            return (20.0 * Math.Log10(Math.Abs(s_flSample)));
        }

        /// <summary>
        /// サンプルをバイト配列へ変換する
        /// </summary>
        /// <param name="s_flSamplesL">音声の左チャネルのfloat配列</param>
        /// <param name="s_flSamplesR">音声の右チャネルのfloat配列</param>
        /// <param name="s_iBitsPerSample">Bit長</param>
        /// <param name="s_byBuffer">バイト配列</param>
        public static void COM_BufferOut(float[] s_flSamplesL, float[] s_flSamplesR, int s_iBitsPerSample, ref byte[] s_byBuffer)
        {
            // Appends left then right for each frame, which produces interleaved bytes: 6 per
            // frame at 24 bits and 8 per frame at 32 bits.
            for (int s_iIndex = 0; s_iIndex < s_flSamplesL.Length; s_iIndex++)
            {
                COM_SetCvtBuffer(s_iBitsPerSample, s_flSamplesL[s_iIndex]);
                COM_SetCvtBuffer(s_iBitsPerSample, s_flSamplesR[s_iIndex]);
            }
            // Copies out the accumulated bytes and empties the shared list so the next call starts
            // with no bytes.
            s_byBuffer = s_byCvtBuffer.ToArray();
            s_byCvtBuffer.Clear();
        }

        /// <summary>
        /// バイト配列 0～3へBufferをコピーして、保存する。
        /// </summary>
        /// <param name="s_iBitsPerSample">Bit長</param>
        /// <param name="s_flSample">Sample</param>
        private static void COM_SetCvtBuffer(int s_iBitsPerSample, float s_flSample)
        {
            if (24 == s_iBitsPerSample)
            {
                // Scales the sample to a full 32-bit int and keeps only bytes 1–3, which are its
                // top three bytes in little-endian order. For example, 0.5 becomes 1073741824,
                // whose bytes are 00 00 00 40, so 00 00 40 is appended. Samples must already be
                // clipped for the product to fit in an int.
                s_byByteSide = BitConverter.GetBytes((int)(s_flSample * (2147483648.0)));
            }
            else if (32 == s_iBitsPerSample)
            {
                // At 32 bits all four bytes of the float are written unchanged: byte 0 here and
                // bytes 1–3 below.
                s_byByteSide = BitConverter.GetBytes(s_flSample);
                s_byCvtBuffer.Add(s_byByteSide[0]);
            }
            // This shared tail appends bytes 1–3 for both depths.
            s_byCvtBuffer.Add(s_byByteSide[1]);
            s_byCvtBuffer.Add(s_byByteSide[2]);
            s_byCvtBuffer.Add(s_byByteSide[3]);
        }

        /// <summary>
        /// 輝度調整を行う
        /// </summary>
        /// <param name="s_BmImage">PictureBoxから取得したBitmap</param>
        /// <param name="s_flDelta">輝度値</param>
        public static Bitmap COM_AdjustPictureBoxBrightness(System.Drawing.Bitmap s_BmImage, float s_flDelta)
        {
            // Draws into a new bitmap of the same size instead of editing the source.
            var b_BmImage = new Bitmap(s_BmImage.Width, s_BmImage.Height);

            var b_graphics = Graphics.FromImage(b_BmImage);

            // 輝度変更用のマトリクスを設定
            var colorMatrix = new ColorMatrix(
                new float[][]
                {
                    new float[]{1, 0, 0, 0, 0}, 
                    new float[]{0, 1, 0, 0, 0}, 
                    new float[]{0, 0, 1, 0, 0}, 
                    new float[]{0, 0, 0, 1, 0}, 
                    new float[]{s_flDelta, s_flDelta, s_flDelta, 0, 1}
                });
            // ImageAttributesに上で作ったマトリクスセット
            var ia = new ImageAttributes();
            // The matrix's last row adds s_flDelta to red, green and blue and leaves alpha
            // unchanged. A positive delta therefore brightens the image and a negative delta
            // darkens it.
            ia.SetColorMatrix(colorMatrix);

            b_graphics.DrawImage(
                s_BmImage,
                new Rectangle(0, 0, s_BmImage.Width, s_BmImage.Height), // drawing location, size
                0, 0, s_BmImage.Width, s_BmImage.Height,
                GraphicsUnit.Pixel,
                ia);

            b_graphics.Dispose();
            ia.Dispose();
            // Disposes the input bitmap, so the caller must not use it after this call. The caller
            // owns the returned bitmap.
            s_BmImage.Dispose();

            return b_BmImage;
        }
    }
}
