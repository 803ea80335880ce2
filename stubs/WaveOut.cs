// Stand-in for NAudio.WinMM's WaveOut, the Windows audio output: winmm.dll does not exist here.
// It reads the provider at the format's real-time byte rate, as a sound card would, and when the
// environment variable WAVEOUT_CAPTURE names a file it writes what it plays there as a WAV file.
using System;
using System.Diagnostics;
using System.Threading;

namespace NAudio.Wave
{
    public class WaveOut : IDisposable
    {
        private const int s_iTickMilliSeconds = 10;
        private const int s_iNumberOfBuffers = 2;

        private static readonly object s_ObjCaptureLock = new object();
        private static WaveFileWriter s_WFWCapture;

        private IWaveProvider m_IWPProvider;
        private long m_lPosition;
        private int m_iRun;

        public int DesiredLatency { get; set; } = 300;

        public float Volume { get; set; } = 1;

        public PlaybackState PlaybackState { get; private set; } = PlaybackState.Stopped;

        /// <summary>
        /// Opening a sound card is not instant. Init takes one tick for it, and the player's buffering
        /// task, which PLAY_Play starts before it makes the output, fills the provider in the meantime.
        /// </summary>
        public void Init(IWaveProvider waveProvider)
        {
            m_IWPProvider = waveProvider;
            Thread.Sleep(s_iTickMilliSeconds);
        }

        public void Play()
        {
            if (PlaybackState.Playing == PlaybackState || null == m_IWPProvider)
            {
                return;
            }
            PlaybackState = PlaybackState.Playing;
            int iRun = Interlocked.Increment(ref m_iRun);
            new Thread(() => WO_Run(iRun)) { IsBackground = true }.Start();
        }

        public void Pause()
        {
            if (PlaybackState.Playing == PlaybackState)
            {
                PlaybackState = PlaybackState.Paused;
                Interlocked.Increment(ref m_iRun);
            }
        }

        public void Stop()
        {
            PlaybackState = PlaybackState.Stopped;
            Interlocked.Increment(ref m_iRun);
            Interlocked.Exchange(ref m_lPosition, 0);
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Bytes played since the last Stop.
        /// </summary>
        public long GetPosition()
        {
            return Interlocked.Read(ref m_lPosition);
        }

        /// <summary>
        /// Plays at the real-time rate: as a sound card with two buffers of half the latency each, it
        /// takes a buffer's worth from the provider whenever one of the two has been played. A buffer
        /// is rounded up to a whole frame, so the two together take no less than the latency.
        /// </summary>
        private void WO_Run(int iRun)
        {
            WaveFormat waveFormat = m_IWPProvider.WaveFormat;
            int iBufferBytes = waveFormat.ConvertLatencyToByteSize(DesiredLatency / s_iNumberOfBuffers);
            long lStart = Interlocked.Read(ref m_lPosition);
            long lQueued = 0;
            Stopwatch stopwatch = Stopwatch.StartNew();

            while (iRun == Volatile.Read(ref m_iRun))
            {
                long lPlayed = (long)(stopwatch.Elapsed.TotalSeconds * waveFormat.AverageBytesPerSecond);
                lPlayed = Math.Min(lPlayed - (lPlayed % waveFormat.BlockAlign), lQueued);
                Interlocked.Exchange(ref m_lPosition, lStart + lPlayed);
                while (lQueued - lPlayed <= (s_iNumberOfBuffers - 1) * iBufferBytes)
                {
                    byte[] byBuffer = new byte[iBufferBytes];
                    int iRead = m_IWPProvider.Read(byBuffer, 0, byBuffer.Length);
                    if (0 == iRead)
                    {
                        PlaybackState = PlaybackState.Stopped;
                        return;
                    }
                    lQueued += iRead;
                    WO_Capture(waveFormat, byBuffer, iRead);
                }
                Thread.Sleep(s_iTickMilliSeconds);
            }
        }

        private static void WO_Capture(WaveFormat waveFormat, byte[] byBuffer, int iCount)
        {
            string s_StCapturePath = Environment.GetEnvironmentVariable("WAVEOUT_CAPTURE");
            if (string.IsNullOrEmpty(s_StCapturePath))
            {
                return;
            }
            lock (s_ObjCaptureLock)
            {
                if (null == s_WFWCapture || s_WFWCapture.Filename != s_StCapturePath)
                {
                    s_WFWCapture?.Dispose();
                    s_WFWCapture = new WaveFileWriter(s_StCapturePath, waveFormat);
                }
                s_WFWCapture.Write(byBuffer, 0, iCount);
                s_WFWCapture.Flush();
            }
        }
    }
}
