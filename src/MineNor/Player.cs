/*
 * Plays a WAV file through NAudio with live processing. PLAY_Play starts a buffering task and a
 * control task. The buffering task reads the shared file reader in 50 ms chunks, applies the
 * current gain, stereo width and volume, and queues 32-bit float output into a
 * BufferedWaveProvider that a WaveOut drains. The control task polls the output position every 16
 * ms to move the time label and seek bar, and feeds the level meters from a separate reader.
 * PLAY_PlaySetup must run first, since it creates the parameter object and the bytes-per-tick
 * value. Seek, pause and stop act on this shared static state through cancel flags.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NAudio.Wave;
using MineNor.Properties;

namespace MineNor
{
    class Player
    {
        private static int s_iBufferMilliSeconds = 50;                  //バッファリング用バイト分割単位[ms]
        private static int s_iBufferSleepMilliSeconds = 10;             //スリープ時間[ms]
        private static int s_iBufferDuration = 150;                     //バッファデュレーション[ms]
        /// <summary>
        /// The buffering task adds another chunk only while less than this much audio is queued, so
        /// with 50 ms chunks the queue is topped up from just under 110 ms toward the 150 ms
        /// capacity.
        /// </summary>
        private static int s_iLowestBufferMilliSeconds = 110;           //最低限バッファ残量[ms]
        private static int s_iDesiredLatency = 150;                     //オーディオ出力遅延時間[ms]
        /// <summary>
        /// Also sets the length of the window PLAY_CalcdB measures: 16 ms is 705 frames at 44,100
        /// Hz.
        /// </summary>
        private static int s_iPLAY_PlayingControlDuration = 16;        //シーク位置表示更新間隔[ms]  0[ms]にするとCPU100%になる
        private static int s_iSeekBarSeconds = 0;                       //シーク情報格納[seconds]
        /// <summary>
        /// Current playback point in file bytes, written by the control task each pass and copied
        /// into s_lAftSeekPosition by PLAY_Resume.
        /// </summary>
        private static long s_lSeekBarPosition = 0;                     //シーク情報格納[byte]
        /// <summary>
        /// File byte offset at which the current WaveOut run began; PLAY_GetPlayedPosition adds the
        /// output count to it. It is set from the seek bar when the control task starts, from
        /// s_lSeekBarPosition on resume, and to 0 on stop.
        /// </summary>
        private static long s_lAftSeekPosition = 0;                     //シーク情報格納[byte]
        /// <summary>
        /// Bytes of file per seek bar tick, computed in PLAY_PlaySetup; seek bar value times this
        /// gives a file position.
        /// </summary>
        private static long s_lSeekBarDuration = 0;                     //シーク情報格納[byte]
        /// <summary>
        /// Set by PLAY_BufferingStop and cleared by the buffering task itself on exit, so the next
        /// buffering task starts uncancelled.
        /// </summary>
        private static bool s_BoBufferingCancel = false;                //バッファリング中断制御
        /// <summary>
        /// Same handshake for the control task, cleared when PLAY_PlayingControl leaves its loop.
        /// </summary>
        private static bool s_BoPlayingControlCancel = false;           //データ解析タスク中断制御
        private static List<double> s_ddBL_List = new List<double>();   //L_dB計算結果格納リスト
        private static List<double> s_ddBR_List = new List<double>();   //R_dB計算結果格納リスト
        /// <summary>
        /// Peak-hold state: true when the meter was painted on the last pass; the logic is in
        /// PLAY_PlayingControl.
        /// </summary>
        private static bool s_BoLastTimeLVM_L_RefreshFlg = false;       //最終 LeftLVM描画制御
        private static bool s_BoLastTimeLVM_R_RefreshFlg = false;       //最終 RightLVM描画制御

        /// <summary>
        /// Created anew by each PLAY_PlaySetup; SetCurrent is called on it before every processed
        /// chunk, so control changes reach the sound within one 50 ms chunk.
        /// </summary>
        private static ProcessParameter g_parameter = null;

        //待機中画像
        readonly static Image s_ImgM3_top_illust = Resources.M3_top_illust_2;
        /// <summary>
        /// Dimmed copy of the illustration, shown when the loaded file is not in MS format.
        /// </summary>
        readonly static Image s_ImgInvalidM3_top_illust = Common.COM_AdjustPictureBoxBrightness(Resources.M3_top_illust_2, StereoWidth.g_flNotMSRAWIllustBrightnessDelta);

        //Playボタン画像
        readonly static Image s_ImgButtonPlay = Resources.play_play;
        //Stopボタン画像
        readonly static Image s_ImgButtonPause = Resources.play_pause;

        /// <summary>
        /// Replaced on every PLAY_Play: the previous instance, including this initial one, is
        /// stopped and disposed first.
        /// </summary>
        public static WaveOut g_IWwaveOut = new WaveOut();

        /// <summary>
        /// 再生の状態マーク
        /// </summary>
        enum PLAY_STATE_MARK
        { 
            PLAYING,    // 再生中
            PAUSE,      // 一時停止中
        }

        /// <summary>
        /// 再生準備
        /// </summary>
        public static void PLAY_PlaySetup(Form1 s_Fo1Form1)
        {

            FileBrowser.g_WFRReader.Position = 0;       //ファイル読み込み先頭
            s_lSeekBarPosition = 0;
            s_Fo1Form1.label2.Text = "00:00:00";
            s_Fo1Form1.label3.Text = FileBrowser.g_WFRReader.TotalTime.ToString(@"hh\:mm\:ss");
            s_Fo1Form1.trackBar1.Enabled = true;
            s_Fo1Form1.trackBar1.Value = 0;            //シークバーインデックスを先頭に戻す
            // Integer division, e.g. 10,000,000 bytes over a Maximum of 1,000 gives 10,000 bytes
            // per tick; any remainder makes the last tick land a little short of Length.
            s_lSeekBarDuration = FileBrowser.g_WFRReader.Length / s_Fo1Form1.trackBar1.Maximum;   //シークバー1インデックス当たりのバイト数[byte]

            s_Fo1Form1.button2.Enabled = true;
            s_Fo1Form1.button3.Enabled = true;

            // MSフォーマットに応じて、StereoWidthパネルとイントロ図を使用可否を切り替える
            switch (FileBrowser.g_BoMSFormat)
            {
                // MSフォーマットに応じて、StereoWidthパネルとイントロ図を使用可否を切り替える
                case true:
                    StereoWidth.SW_StereoWidthEnabled(s_Fo1Form1, true);
                    s_Fo1Form1.pictureBox3.Image = s_ImgM3_top_illust;
                    break;

                // MSフォーマットに応じて、StereoWidthパネルとイントロ図を使用可否を切り替える
                case false: //MSフォーマットではない場合StereoWidthパネルを使用不能に設定して読み込めなかった旨の画像を貼る
                    StereoWidth.SW_StereoWidthEnabled(s_Fo1Form1, false);
                    s_Fo1Form1.pictureBox3.Image = s_ImgInvalidM3_top_illust;
                    break;
            }

            //各数値に対応する信号処理のパラメーターを取得
            g_parameter = new ProcessParameter();

            //MSフォーマットかどうか受け取る
            g_parameter.g_format = FileBrowser.g_BoMSFormat;

            //ゲインとステレオ感とボリュームを更新
            g_parameter.SetCurrent(Gain.g_iGain, StereoWidth.g_iAngle, Volume.g_flVol);

            //ゲイン調整ゲージを使用可能に設定
            Gain.GAIN_GainBarEnabled(s_Fo1Form1, true);

        }

        /// <summary>
        /// 再生
        /// </summary>
        public static void PLAY_Play(Form1 s_Fo1Form1)
        {

            // バッファリングと処理が終わるまで待つ(処理とバッファリングと再生と開始タイミングを合わせるための同期用)
            var syncHandle = new SemaphoreSlim(0, 1);

            //MSRAW形式からサイド毎の1チャンネルで読み込むので、読み込み時のバッファサイズは同じでOK.(PLAY_Buffering & PLAY_PlayingControlDuration)
            //同時に再生処理結果の書き出しは2mono > 1stereoになるので、1stereoに合わせて一度に格納する量を確定する。
            //サンプルレートを再生乗数にすると、バッファリング時間が(1/再生乗数)倍になるので、1落とし時は50[ms] * 2倍 = 100[ms]となる。
            s_flSamplesL = new float[(s_iBufferMilliSeconds * FileBrowser.g_WFRReader.WaveFormat.SampleRate) / 1000];
            // Each array holds one 50 ms chunk of frames per side, e.g. 50 × 44,100 / 1000 = 2,205
            // at 44.1 kHz, and the buffering task reuses both arrays for every chunk.
            s_flSamplesR = new float[(s_iBufferMilliSeconds * FileBrowser.g_WFRReader.WaveFormat.SampleRate) / 1000];

            // The byte buffer covers the same 50 ms in the file's block size, e.g. 50 × 8 × 44,100
            // / 1000 = 17,640 bytes at BlockAlign 8, and COM_BufferOut refills it for each chunk.
            s_byBuffer = new byte[(s_iBufferMilliSeconds * FileBrowser.g_WFRReader.BlockAlign * FileBrowser.g_WFRReader.WaveFormat.SampleRate) / 1000];

            // This second reader lets the meters read around the playback point without moving the
            // main reader, which the buffering task owns. The previous play's reader is disposed
            // first.
            s_WFRdBReader?.Dispose();
            s_WFRdBReader = new WaveFileReader(FileBrowser.g_StPlayFilePath);       //dB計算のため再度別の内容で開いておく

            //BufferedWaveProviderインスタンス化
            s_BWPBufWavProvider = new BufferedWaveProvider(
                    WaveFormat.CreateIeeeFloatWaveFormat(       //元ファイルのSampleRateとChannelsに応じてBWPWaveFormatを作っておく
                        FileBrowser.g_WFRReader.WaveFormat.SampleRate,
                        FileBrowser.g_WFRReader.WaveFormat.Channels))
            {
                //BWPBufferDuration = s_iBufferDuration[ms] > バッファリング最低限保持時間s_iLowestBufferMilliSeconds[ms]
                BufferDuration = TimeSpan.FromMilliseconds(s_iBufferDuration),
                DiscardOnBufferOverflow = true,
            };

            // Playボタン画像をPauseにする
            s_Fo1Form1.button2.Image = s_ImgButtonPause;

            // Picks up any control changes made since setup before the first chunk is processed.
            g_parameter.SetCurrent(Gain.g_iGain, StereoWidth.g_iAngle, Volume.g_flVol);

            // Bufferingタスク立ち上げ
            s_TaBuffering = Task.Run(() => PLAY_Buffering(s_BWPBufWavProvider));

            // NAudio の stop disposeマニュアル
            g_IWwaveOut.Stop();
            // The buffering task is already running here, so the provider starts filling while the
            // old output is torn down and the new one is built.
            g_IWwaveOut.Dispose();

            g_IWwaveOut = new WaveOut
            {
                DesiredLatency = s_iDesiredLatency  //バッファリング最低限保持時間s_iLowestBufferMilliSecondsよりは長く
            };

            // The WaveOut pulls from the provider, which holds at most 150 ms and drops samples
            // added beyond that because DiscardOnBufferOverflow is set.
            g_IWwaveOut.Init(s_BWPBufWavProvider);
            g_IWwaveOut.Volume = 1;                     //Volumeは一律で行うため、g_flVol = 1.0で固定し、g_flLRVolは1.0未満にすることはない。

            // 二極化によるブチブチ音を抑制
            s_Fo1Form1.timerVolSmoothChange.Enabled = true;

            //PlayingControlタスク立ち上げ
            s_TaPlayingControl = Task.Run(() =>
                                {
                                        // The semaphore is released before PLAY_PlayingControl
                                        // makes its first Invoke. If PLAY_Play runs on the form's
                                        // thread, that thread is blocked in Wait, and releasing
                                        // afterwards would leave the two waiting on each other.
                                        syncHandle.Release();
                                        PLAY_PlayingControl(s_Fo1Form1);
                                }
            );

            // バッファリングと処理が終わるまでWAVファイルを再生させない
            syncHandle.Wait();
            // Wait returns once the control task has begun, so Play starts with the position
            // poller in place; it does not wait for any amount of buffered audio.
            syncHandle.Dispose();

            g_IWwaveOut.Play();
        }

        /// <summary>
        /// 読み込みと処理とバッファリング
        /// </summary>
        /// <param name="s_BWPBufWavProvider">オリジナルStereo_Floatデータ格納先</param>
        private static void PLAY_Buffering(BufferedWaveProvider s_BWPBufWavProvider)
        {

            //全体サンプル数Lengthをあらかじめバッファリング単位にしておく事で呼び出し毎の判定等の負担を軽減
            long lImProvideMSFileSampleLength = FileBrowser.g_WFRReader.Length
                                                - (FileBrowser.g_WFRReader.Length
                                                % ((FileBrowser.g_WFRReader.WaveFormat.SampleRate
                                                    * FileBrowser.g_WFRReader.WaveFormat.BlockAlign
                                                    * s_iBufferMilliSeconds)
                                                / 1000));

            // lImProvideMSFileSampleLength is Length rounded down to whole 50 ms chunks, e.g.
            // 17,640-byte chunks and a Length of 1,000,000 give 987,840. The loop runs until the
            // reader passes Length or PLAY_BufferingStop sets the cancel flag.
            while (FileBrowser.g_WFRReader.Length > FileBrowser.g_WFRReader.Position
                    && !s_BoBufferingCancel)    //キャンセルされたら終了
            {

                // Refills only when under 110 ms is queued; otherwise the else branch sleeps 10
                // ms, so a full queue costs little CPU.
                if (s_BWPBufWavProvider.BufferedDuration.TotalMilliseconds < s_iLowestBufferMilliSeconds)
                {
                    // 全体サンプル数%1バッファリング単位を残すとLength <= Positionで抜け終了した場合のみ配列をクリアする
                    if (lImProvideMSFileSampleLength == FileBrowser.g_WFRReader.Position)
                    {
                        // When the reader stands exactly at the rounded length, as when playing
                        // from the start, only a partial chunk is left. Zeroing first makes
                        // whatever the final read leaves unwritten silent rather than the previous
                        // chunk's samples.
                        Array.Clear(s_flSamplesL, 0, s_flSamplesL.Length);
                        Array.Clear(s_flSamplesR, 0, s_flSamplesR.Length);
                    }

                    //記録用 モノラルMSRAWフォーマット(s_pMSWFRmsWfr)を介してFloatSample(s_WFRWFRRaw)にバッファリング
                    Common.COM_Sampling(ref FileBrowser.g_WFRReader, ref s_flSamplesL, ref s_flSamplesR);

                    //ゲインとステレオ感とボリュームを更新
                    g_parameter.SetCurrent(Gain.g_iGain, StereoWidth.g_iAngle, Volume.g_flVol);

                    //サンプル操作
                    Common.COM_AudioProcess(32, ref s_flSamplesL, ref s_flSamplesR, g_parameter);

                    // 32bit Floatで書き出し
                    Common.COM_BufferOut(s_flSamplesL, s_flSamplesR, 
                                        32,
                                        ref s_byBuffer);

                    //オーディオバッファリング
                    s_BWPBufWavProvider.AddSamples(s_byBuffer, 0, s_byBuffer.Length);
                }
                else
                {
                    Thread.Sleep(s_iBufferSleepMilliSeconds);                                           //1回目の書き込み終了後、書き込みキューの満杯 or
                }                                                                                       //再生中に書き込みキューの残量が最少バッファリング時間となったら少し待つ
            }

            //バッファリング正常終了
            s_BoBufferingCancel = false;
        }

        /// <summary>
        /// 再生制御
        /// </summary>
        private static void PLAY_PlayingControl(Form1 s_Fo1Form1)
        {

            TimeSpan s_TSSeekBarSeconds;

            // The base offset is read from the seek bar on the form's thread. It is the same tick
            // × bytes-per-tick value PLAY_ControlSeekBar gives the reader, so displayed time and
            // audio start at the same byte.
            s_Fo1Form1.Invoke(new Action(() => s_lAftSeekPosition = s_Fo1Form1.trackBar1.Value * s_lSeekBarDuration));

            // Polls until the played position reaches Length or PLAY_PlayingControlStop sets the
            // cancel flag.
            while (FileBrowser.g_WFRReader.Length > s_lSeekBarPosition && !s_BoPlayingControlCancel)
            {
                // An exception from one pass ends only that pass; the loop carries on with the
                // next.
                try
                {
                    s_lSeekBarPosition = PLAY_GetPlayedPosition();             //シーク位置 = シーク直後位置 + 再生開始からの時間
                    // Bytes to whole seconds, e.g. 3,528,000 bytes at 352,800 bytes per second is
                    // 10 s.
                    s_iSeekBarSeconds = (int)(s_lSeekBarPosition / FileBrowser.g_WFRReader.WaveFormat.AverageBytesPerSecond);

                    //表示内容更新
                    s_TSSeekBarSeconds = new TimeSpan(0, 0, s_iSeekBarSeconds);

                    //画面表示更新
                    if (s_Fo1Form1.label2.Text != s_TSSeekBarSeconds.ToString(@"hh\:mm\:ss")    //更新表示内容が変わった
                            && !Form1.g_BoControlSeekBar)                                                       //シークバー操作中ではない
                    {
                        // Invoke only runs when the displayed second changes and the user is not
                        // dragging the bar, so the form's thread is not called every 16 ms.
                        s_Fo1Form1.Invoke(new Action(() =>
                        {
                            //秒交代
                            s_Fo1Form1.label2.Text = s_TSSeekBarSeconds.ToString(@"hh\:mm\:ss");

                            //曲末尾過ぎはバーも末尾止め
                            if (FileBrowser.g_WFRReader.Length > s_lSeekBarPosition)
                            {
                                // Fraction of the file times Maximum, e.g. half of Length with
                                // Maximum 1,000 sets 500; once the position passes Length the bar
                                // keeps its last value.
                                s_Fo1Form1.trackBar1.Value = (int)((float)s_lSeekBarPosition / FileBrowser.g_WFRReader.Length
                                    * s_Fo1Form1.trackBar1.Maximum);
                            }

                        }));
                    }

                    //dBレベル更新
                    //1～2,3[ms]おきに更新する要領(区間[s_iPos, s_iPos + s_iPLAY_PlayingControlDuration])
                    if (PlaybackState.Playing == g_IWwaveOut.PlaybackState
                        && ((s_iPLAY_PlayingControlDuration * s_WFRdBReader.WaveFormat.SampleRate * s_WFRdBReader.BlockAlign) / 1000) < s_lSeekBarPosition)
                    {
                        // The meter reader is set one 16 ms window before the playback point, e.g.
                        // 5,644 bytes at 44,100 Hz and BlockAlign 8, so PLAY_CalcdB reads the
                        // audio just heard. The check above keeps this offset from going negative
                        // near the start, and its Playing test skips metering while paused.
                        s_WFRdBReader.Position = s_lSeekBarPosition - ((s_iPLAY_PlayingControlDuration * s_WFRdBReader.WaveFormat.SampleRate * s_WFRdBReader.BlockAlign) / 1000);

                        //dBレベルの算出
                        PLAY_CalcdB();

                        // Adds the gain setting directly to the measured level.
                        s_dThisTimedBL += Gain.g_iGain;   //dB計算にGainを反映

                        // Peak hold: a rise paints at once, while a fall or equal level skips one
                        // pass and clears the flag, and the next pass then paints whatever level
                        // it has. E.g. levels -10, -20, -25 dB paint -10, leave it shown for one
                        // more pass, then paint -25.
                        if (false == s_BoLastTimeLVM_L_RefreshFlg)    //最終レベル表示ではない場合、
                        {
                            LevelMeter.LVM_LevelMeterPaint(s_Fo1Form1.pictureBox6, s_dThisTimedBL);
                            s_BoLastTimeLVM_L_RefreshFlg = true;
                        }
                        else if (s_dLastTimedBL < s_dThisTimedBL)     //描画中レベルの方が右端に近いならレベル更新
                        {
                            LevelMeter.LVM_LevelMeterPaint(s_Fo1Form1.pictureBox6, s_dThisTimedBL);
                            s_BoLastTimeLVM_L_RefreshFlg = true;
                        }
                        else                                        //描画中レベルが最大値だったときに最大値を1フレーム表示する
                        {
                            s_BoLastTimeLVM_L_RefreshFlg = false;
                        }

                        // The right meter follows the same peak-hold rule with its own flag.
                        s_dThisTimedBR += Gain.g_iGain;   //dB計算にGainを反映

                        if (false == s_BoLastTimeLVM_R_RefreshFlg)    //最終レベル表示ではない場合、
                        {
                            LevelMeter.LVM_LevelMeterPaint(s_Fo1Form1.pictureBox7, s_dThisTimedBR);
                            s_BoLastTimeLVM_R_RefreshFlg = true;
                        }
                        else if (s_dLastTimedBR < s_dThisTimedBR)     //描画中レベルの方が右端に近いならレベル更新
                        {
                            LevelMeter.LVM_LevelMeterPaint(s_Fo1Form1.pictureBox7, s_dThisTimedBR);
                            s_BoLastTimeLVM_R_RefreshFlg = true;
                        }
                        else                                        //描画中レベルが最大値だったときに最大値を1フレーム表示する
                        {
                            s_BoLastTimeLVM_R_RefreshFlg = false;
                        }

                        //最終の値を更新
                        s_dLastTimedBL = s_dThisTimedBL;
                        // Last values are stored whether or not they were painted, so each
                        // comparison is against the previous pass, not the level on screen.
                        s_dLastTimedBR = s_dThisTimedBR;

                    }

                    Thread.Sleep(s_iPLAY_PlayingControlDuration);
                }
#pragma warning disable 0168 //「警告 CS0168  変数''は宣言されていますが、使用されていません。」抑止
                catch (Exception ex) { }
#pragma warning restore 0168
            }

            //再生正常終了
            s_BoPlayingControlCancel = false;
            //while抜けたタイミングでLVMの表示も終了・クリア
            s_BoLastTimeLVM_L_RefreshFlg = false;
            s_BoLastTimeLVM_R_RefreshFlg = false;
            s_ddBL_List.Clear();
            s_ddBR_List.Clear();

            //while文を回避してここに来た時はファイル最後まで再生したのでStop処理する
            if (FileBrowser.g_WFRReader.Length <= s_lSeekBarPosition)
            {
                // Reached after the played position hit Length, so end of file runs the full stop;
                // when the loop ends through the cancel flag with the position still below Length,
                // the stop is skipped.
                PLAY_Stop(s_Fo1Form1);
            }

            // Recomputed after the loop so PLAY_Resume, which copies s_lSeekBarPosition as its new
            // base, continues from the last output position.
            s_lSeekBarPosition = PLAY_GetPlayedPosition();
            s_iSeekBarSeconds = (int)(s_lSeekBarPosition / FileBrowser.g_WFRReader.WaveFormat.AverageBytesPerSecond);
        }

        /// <summary>
        /// GetPosition() counts output bytes since this WaveOut last started, so the position of
        /// the last seek or resume is added to it. The output is 32-bit float, so its frames are
        /// scaled to the file's BlockAlign.
        /// </summary>
        private static long PLAY_GetPlayedPosition()
        {
            // E.g. 352,800 output bytes at float stereo BlockAlign 8 is 44,100 frames; times a
            // file BlockAlign of 4 that gives 176,400 file bytes, added to the base. Dividing
            // first drops any partial frame.
            return s_lAftSeekPosition + g_IWwaveOut.GetPosition() / s_BWPBufWavProvider.WaveFormat.BlockAlign * FileBrowser.g_WFRReader.BlockAlign;
        }

        /// <summary>
        /// 停止制御
        /// </summary>
        public static void PLAY_Stop(Form1 s_Fo1Form1)
        {
            // The WaveOut is stopped but kept; PLAY_Play replaces it on the next start.
            g_IWwaveOut.Stop();
            FileBrowser.g_WFRReader.Position = 0;       //ファイル読み込み先頭に戻る

            LevelMeter.LVM_LevelMeterOff(s_Fo1Form1.pictureBox6);
            LevelMeter.LVM_LevelMeterOff(s_Fo1Form1.pictureBox7);

            // Goes through Invoke because PLAY_PlayingControl calls this from its worker thread at
            // end of file.
            s_Fo1Form1.Invoke(new Action(() =>
                            {
                                s_Fo1Form1.button2.Image = s_ImgButtonPlay;     //Playボタン画像を戻す

                                // While the user is dragging the seek bar, the display and
                                // s_lAftSeekPosition are left as they are so the drag is not
                                // overwritten.
                                if (false == Form1.g_BoControlSeekBar)
                                {
                                    //表示内容更新
                                    s_Fo1Form1.label2.Text = "00:00:00";
                                    s_Fo1Form1.trackBar1.Value = 0;            //シークバー位置を最初に戻す

                                    s_lAftSeekPosition = 0;
                                }

                                // 二極化によるブチブチ音を抑制終了
                                s_Fo1Form1.timerVolSmoothChange.Enabled = false;
                            }));
        }

        /// <summary>
        /// 一時停止
        /// </summary>
        public static void PLAY_Pause(Form1 s_Fo1Form1)
        {
            LevelMeter.LVM_LevelMeterOff(s_Fo1Form1.pictureBox6);
            LevelMeter.LVM_LevelMeterOff(s_Fo1Form1.pictureBox7);

            s_Fo1Form1.button2.Image = s_ImgButtonPlay;     //Playボタン画像戻す
            
            // 二極化によるブチブチ音を抑制終了
            s_Fo1Form1.timerVolSmoothChange.Enabled = false;

            // Neither task is stopped: the queue stays full so buffering only sleeps, and the
            // control loop skips metering because the state is no longer Playing.
            g_IWwaveOut.Pause();
        }

        /// <summary>
        /// PLAY_Pauseからの再開
        /// </summary>
        public static void PLAY_Resume(Form1 s_Fo1Form1)
        {
            s_Fo1Form1.button2.Image = s_ImgButtonPause;    //Pauseボタン画像戻す

            // 二極化によるブチブチ音を抑制開始
            s_Fo1Form1.timerVolSmoothChange.Enabled = true;

            // The base is taken before Stop, which restarts the WaveOut's byte count from zero, so
            // the reported position continues from the last point.
            s_lAftSeekPosition = s_lSeekBarPosition;
            g_IWwaveOut.Stop();
            g_parameter.SetCurrent(Gain.g_iGain, StereoWidth.g_iAngle, Volume.g_flVol);

            // Emptying the queue drops audio processed before the pause; the still-running
            // buffering task refills it with new chunks.
            s_BWPBufWavProvider.ClearBuffer();   // バッファをクリア
            g_IWwaveOut.Play();

        }

        /// <summary>
        /// seekbar位置の操作
        /// </summary>
        public static async Task PLAY_ControlSeekBar(Form1 s_Fo1Form1)
        {
            // Read before the tasks are stopped, since it decides whether playback restarts.
            bool playing = PlaybackState.Playing == g_IWwaveOut.PlaybackState;   //再生中か否か

            // Both tasks are awaited to completion so neither touches the reader or the position
            // fields while they are changed below.
            await PLAY_BufferingStop();
            await PLAY_PlayingControlStop();

            // E.g. tick 500 × 10,000 bytes per tick puts the reader at byte 5,000,000.
            FileBrowser.g_WFRReader.Position = s_Fo1Form1.trackBar1.Value * s_lSeekBarDuration;
            // PLAY_Play disposes the reader it replaces; when playback does not restart, the old
            // reader is disposed here.
            WaveFileReader oldDBReader = s_WFRdBReader;

            if (true == playing)    //再生中であったら再開
            {
                PLAY_Play(s_Fo1Form1);
            }
            else            //再生中でなかったら一時停止して操作値を保持　半端な位置で保持するとPLAY_Stop()にとんで終了するので再生しない
            {
                // Stopping resets the output without restarting the tasks; the track bar keeps the
                // chosen tick for the next PLAY_Play to read as its base.
                g_IWwaveOut.Stop();
            }

            oldDBReader.Dispose();
        }

        /// <summary>
        /// バッファリング停止
        /// </summary>
        public static async Task PLAY_BufferingStop()
        {
            // タスクが存在して実行中ならば
            if (null != s_TaBuffering && TaskStatus.Running == s_TaBuffering.Status)
            {
                // タスク制御変数を true にする
                s_BoBufferingCancel = true;
                // タスクの終了を待つ
                await s_TaBuffering;
            }
        }

        /// <summary>
        /// 再生制御停止
        /// </summary>
        public static async Task PLAY_PlayingControlStop()
        {
            // タスクが存在して実行中ならば
            if (null != s_TaPlayingControl && TaskStatus.Running == s_TaPlayingControl.Status)
            {
                // タスク制御変数を true にする
                s_BoPlayingControlCancel = true;
                // タスクの終了を待つ
                await s_TaPlayingControl;             //タスクが終了した場合も含む
            }
        }

        /// <summary>
        /// Sets s_dThisTimedBL and s_dThisTimedBR to the largest COM_CalcdB value of each channel
        /// over one 16 ms window read from s_WFRdBReader, e.g. 705 frames at 44,100 Hz. The first
        /// frame sets the values and later frames only raise them; frames past the end come back
        /// null and are skipped.
        /// </summary>
        private static void PLAY_CalcdB()
        {
            //1ブロック当たりのサンプル数(10ms毎) * ブロックの頭から数えた再生した回数
            //前の方ほど右に寄っていく
            for (int i = 0; i < ((s_WFRdBReader.WaveFormat.SampleRate * s_iPLAY_PlayingControlDuration) / 1000); i++)
            {
                float[] flSample = s_WFRdBReader.ReadNextSampleFrame();
                if (null != flSample)
                {
                    // The first channel's original value is kept because the first conversion call
                    // overwrites flSample[0] before the second call needs it.
                    float flMid = flSample[0];
                    if (FileBrowser.g_BoMSFormat)       //MSRAWでないファイルを読み込んでいた場合はMS実施しない
                    {
                        // For MS files the pair is converted in place before measuring; other
                        // files are measured as read.
                        Common.COM_SetCvtMSSample(32,
                                            ref flSample[0], flMid, flSample[1], Common.LRCH.RCH);     //SとM情報の算出
                        Common.COM_SetCvtMSSample(32,
                                            ref flSample[1], flMid, flSample[1], Common.LRCH.LCH);     //SとM情報の算出
                    }

                    if (0 != i)      //計算行う時データがあったらMax取る
                    {
                        s_dThisTimedBL = (s_dThisTimedBL < Common.COM_CalcdB(flSample[0]))
                                            ? Common.COM_CalcdB(flSample[0])
                                            : s_dThisTimedBL;
                        s_dThisTimedBR = (s_dThisTimedBR < Common.COM_CalcdB(flSample[1]))
                                            ? Common.COM_CalcdB(flSample[1])
                                            : s_dThisTimedBR;
                    }
                    else                                //計算行う時データがなかったら計算
                    {
                        s_dThisTimedBL = Common.COM_CalcdB(flSample[0]);
                        s_dThisTimedBR = Common.COM_CalcdB(flSample[1]);
                    }
                }
            }
        }

        /// <summary>
        /// どこで一時停止したか の表示更新
        /// </summary>
        public static void PLAY_RefreshPlayingPosTime(Form1 s_Fo1Form1)
        {
            // E.g. value 250 of Maximum 1,000 on a 240 s file gives 60 s, shown as 00:01:00; the
            // fraction is computed in float so integer division does not round it to 0.
            s_iSeekBarSeconds
                = (int)(((float)s_Fo1Form1.trackBar1.Value / s_Fo1Form1.trackBar1.Maximum)     //シークバー位置は全体の何割を再生しているか
                                                                                            * FileBrowser.g_WFRReader.TotalTime.TotalSeconds);

            //表示内容更新
            TimeSpan s_TSSeekBarSeconds = new TimeSpan(0, 0, s_iSeekBarSeconds);
            s_Fo1Form1.Invoke(new Action(() =>
                            {
                                //画面更新
                                s_Fo1Form1.label2.Text = s_TSSeekBarSeconds.ToString(@"hh\:mm\:ss");
                            }));
        }

        /// <summary>
        /// シークバー位置を計算
        /// </summary>
        /// <param name="e">マウスイベント情報</param>
        public static void PLAY_CalcSeekBarPos(Form1 s_Fo1Form1, MouseEventArgs e)
        {
            // Clicks within the 8 px margin at either end snap to Minimum or Maximum. Between
            // them, pixels past the margin are divided by s_dTicWidth, e.g. X 108 with 0.5 px per
            // tick gives 200 above Minimum.
            if (Player.s_iTrackBarMergin > e.X)
            {
                s_Fo1Form1.trackBar1.Value = s_Fo1Form1.trackBar1.Minimum;
            }
            else if (Player.s_iTrackBarMergin <= e.X && e.X <= s_Fo1Form1.trackBar1.Width - Player.s_iTrackBarMergin)
            {
                s_Fo1Form1.trackBar1.Value = (int)((e.X - Player.s_iTrackBarMergin) / Player.s_dTicWidth)
                                            + s_Fo1Form1.trackBar1.Minimum;
            }
            else if (e.X > s_Fo1Form1.trackBar1.Width - Player.s_iTrackBarMergin)
            {
                s_Fo1Form1.trackBar1.Value = s_Fo1Form1.trackBar1.Maximum;
            }
        }

        /// <summary>
        /// Width in pixels at each end of the track bar that maps to no tick.
        /// </summary>
        public const int s_iTrackBarMergin = 8;    //トラックバーつまみのマージン 画像ファイル指定せず色塗りしているので左右どちらも丸まっていないが既存UI維持のため

        public static double s_dSeekWidth;  //シーク位置操作制御のためのトラックバー情報
        /// <summary>
        /// Pixels per track bar tick as used by PLAY_CalcSeekBarPos, which divides by it, so it
        /// must hold a nonzero value first.
        /// </summary>
        public static double s_dTicWidth;   //シーク位置操作制御のためのトラックバー情報

        //処理格納用
        private static float[] s_flSamplesL;
        /// <summary>
        /// The per-side chunk arrays and the output byte buffer are sized in PLAY_Play and reused
        /// for every chunk by the buffering task.
        /// </summary>
        private static float[] s_flSamplesR;
        private static byte[] s_byBuffer;

        //再生用
        private static BufferedWaveProvider s_BWPBufWavProvider;

        //バッファリングタスク
        private static Task s_TaBuffering;

        //再生制御タスク
        private static Task s_TaPlayingControl;

        //LVM計算用サンプル格納先
        private static WaveFileReader s_WFRdBReader;

        //LVM表示用dB格納
        private static double s_dThisTimedBL;
        /// <summary>
        /// Levels for the current meter pass: PLAY_CalcdB writes the window peak, then
        /// PLAY_PlayingControl adds the gain.
        /// </summary>
        private static double s_dThisTimedBR;

        //LVMの最終値
        private static double s_dLastTimedBL;
        /// <summary>
        /// Previous pass's levels, compared by the peak-hold logic.
        /// </summary>
        private static double s_dLastTimedBR;
    }
}
