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

        private static readonly object s_ObjCaptureLock = new object();
        private static WaveFileWriter s_WFWCapture;

        private IWaveProvider m_IWPProvider;
        private long m_lPosition;
        private int m_iRun;

        public int DesiredLatency { get; set; } = 300;

        public float Volume { get; set; } = 1;

        public PlaybackState PlaybackState { get; private set; } = PlaybackState.Stopped;

        public void Init(IWaveProvider waveProvider)
        {
            m_IWPProvider = waveProvider;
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
        /// Bytes handed to the output since the last Stop.
        /// </summary>
        public long GetPosition()
        {
            return Interlocked.Read(ref m_lPosition);
        }

        /// <summary>
        /// Takes from the provider the bytes that the elapsed time is due, until paused or stopped.
        /// </summary>
        private void WO_Run(int iRun)
        {
            WaveFormat waveFormat = m_IWPProvider.WaveFormat;
            Stopwatch stopwatch = Stopwatch.StartNew();
            long lHanded = 0;

            while (iRun == Volatile.Read(ref m_iRun))
            {
                long lDue = (long)(stopwatch.Elapsed.TotalSeconds * waveFormat.AverageBytesPerSecond);
                lDue -= lDue % waveFormat.BlockAlign;
                if (lDue > lHanded)
                {
                    byte[] byBuffer = new byte[lDue - lHanded];
                    int iRead = m_IWPProvider.Read(byBuffer, 0, byBuffer.Length);
                    if (iRun != Volatile.Read(ref m_iRun))
                    {
                        break;
                    }
                    if (0 == iRead)
                    {
                        PlaybackState = PlaybackState.Stopped;
                        break;
                    }
                    lHanded = lDue;
                    Interlocked.Add(ref m_lPosition, iRead);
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
