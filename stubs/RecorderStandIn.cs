// Stand-in for the recorder itself, a USB MIDI device that cannot be had here. It shows one input
// and one output port, keeps its own settings, clock and card, and answers the program's SysEx
// messages from that state. Starting the card reader takes its ports away, as the real one does.
using System;

namespace Sanford.Multimedia.Midi
{
    public static class RecorderStandIn
    {
        public static readonly string g_StrPortName = MineNor.Connect.s_StrDevice_Name;
        public const ulong g_ullCardSize = 32UL << 30;
        private const string s_StrVersion = "0120";
        private const int s_iBytesPerSecond = 48000 * 4 * 2;     // 48 kHz, 32-bit float, stereo
        private static readonly DateTime s_DTFactoryClock = new DateTime(2000, 1, 1);

        public static volatile bool g_BoPluggedIn = true;
        public static bool g_BoCardInserted = true;
        public static bool g_BoAppStarted;
        public static byte g_byBatteryType;
        public static byte g_byAutoPowerOff;
        public static ulong g_ullUsedBytes = 9UL << 29;
        private static TimeSpan s_TSClockOffset;

        internal static InputDevice g_IDInput;

        static RecorderStandIn()
        {
            REC_FactoryReset();
        }

        public static DateTime g_DTClock
        {
            get { return DateTime.Now + s_TSClockOffset; }
        }

        public static void REC_PlugIn()
        {
            g_BoPluggedIn = true;
        }

        public static void REC_Unplug()
        {
            g_BoPluggedIn = false;
            g_BoAppStarted = false;
        }

        internal static void REC_CheckPort(int deviceID)
        {
            if (!g_BoPluggedIn || 0 != deviceID)
            {
                throw new ArgumentOutOfRangeException("deviceID", "No such MIDI port.");
            }
        }

        private static void REC_FactoryReset()
        {
            g_byBatteryType = 0;        // Alkaline
            g_byAutoPowerOff = 3;       // 10 hours
            s_TSClockOffset = s_DTFactoryClock - DateTime.Now;
        }

        /// <summary>
        /// Handles one message from the program and answers it.
        /// </summary>
        internal static void REC_Receive(byte[] data)
        {
            if (!g_BoPluggedIn)
            {
                return;
            }
            if (0x7E == data[1] && 0x06 == data[3] && 0x01 == data[4])
            {
                // Identity reply: maker, family and member, then the version digits.
                REC_Reply(new byte[] { 0xF0, 0x7E, 0x00, 0x06, 0x02, 0x52, 0x74, 0x00, 0x02, 0x00,
                                       (byte)s_StrVersion[0], (byte)s_StrVersion[1], (byte)s_StrVersion[2], (byte)s_StrVersion[3], 0xF7 });
                return;
            }
            if (0x52 != data[1] || 0x00 != data[3])
            {
                return;
            }
            switch (data[4])
            {
                case 0x52:      // app start
                    g_BoAppStarted = true;
                    REC_Respond(0x15);
                    break;
                case 0x53:      // app stop
                    g_BoAppStarted = false;
                    REC_Respond(0x16);
                    break;
                case 0x10:      // version request
                    REC_Reply(new byte[] { 0xF0, 0x52, 0x00, 0x00, 0x11, data[5],
                                           (byte)s_StrVersion[0], (byte)s_StrVersion[1], (byte)s_StrVersion[2], (byte)s_StrVersion[3], 0xF7 });
                    break;
                case 0x46:      // parameter dump request
                    byte byValue = (1 == data[5]) ? g_byBatteryType : g_byAutoPowerOff;
                    REC_Reply(new byte[] { 0xF0, 0x52, 0x00, 0x00, 0x45, data[5], byValue, 0xF7 });
                    break;
                case 0x31:      // parameter change
                    REC_ParameterChange(data);
                    break;
                case 0x67:      // recorder editor message
                    REC_EditorMessage(data[5]);
                    break;
            }
        }

        private static void REC_ParameterChange(byte[] data)
        {
            switch (data[5])
            {
                case 0:
                    DateTime s_DTClock = new DateTime(data[6] * 100 + data[7], data[8], data[9], data[10], data[11], data[12]);
                    s_TSClockOffset = s_DTClock - DateTime.Now;
                    REC_Respond(0x0F);
                    break;
                case 1:
                    g_byBatteryType = data[6];
                    REC_Respond(0x10);
                    break;
                case 2:
                    g_byAutoPowerOff = data[6];
                    REC_Respond(0x11);
                    break;
            }
        }

        private static void REC_EditorMessage(byte byType)
        {
            switch (byType)
            {
                case 0x01:      // remaining time request
                    REC_Reply(REC_RemainTimeMessage());
                    break;
                case 0x02:      // start the card reader: acknowledge, then leave MIDI mode
                    REC_Reply(new byte[] { 0xF0, 0x52, 0x00, 0x00, 0x67, 0x03, 0xF7 }, REC_Unplug);
                    break;
                case 0x06:      // format
                    if (g_BoCardInserted)
                    {
                        g_ullUsedBytes = 0;
                    }
                    REC_Reply(new byte[] { 0xF0, 0x52, 0x00, 0x00, 0x67, (byte)(g_BoCardInserted ? 0x07 : 0x08), 0xF7 });
                    break;
                case 0x09:      // factory reset
                    REC_FactoryReset();
                    REC_Reply(new byte[] { 0xF0, 0x52, 0x00, 0x00, 0x67, 0x0A, 0xF7 });
                    break;
            }
        }

        /// <summary>
        /// Card flag, the recording time left on the card in h, m, s, then the card size and the
        /// used bytes, each as ten 7-bit groups, low first.
        /// </summary>
        private static byte[] REC_RemainTimeMessage()
        {
            byte[] byMessage = new byte[31];
            byte[] byHeader = { 0xF0, 0x52, 0x00, 0x00, 0x67, 0x00 };
            Array.Copy(byHeader, byMessage, byHeader.Length);
            if (g_BoCardInserted)
            {
                ulong ullSeconds = (g_ullCardSize - g_ullUsedBytes) / s_iBytesPerSecond;
                byMessage[6] = 0x01;
                byMessage[7] = (byte)Math.Min(ullSeconds / 3600, 0x7F);
                byMessage[8] = (byte)(ullSeconds / 60 % 60);
                byMessage[9] = (byte)(ullSeconds % 60);
                for (int i = 0; i < 10; i++)
                {
                    byMessage[10 + i] = (byte)((g_ullCardSize >> (7 * i)) & 0x7F);
                    byMessage[20 + i] = (byte)((g_ullUsedBytes >> (7 * i)) & 0x7F);
                }
            }
            byMessage[30] = 0xF7;
            return byMessage;
        }

        private static void REC_Respond(byte byCode)
        {
            REC_Reply(new byte[] { 0xF0, 0x52, 0x00, 0x00, 0x00, byCode, 0xF7 });
        }

        private static void REC_Reply(byte[] data, Action afterwards = null)
        {
            InputDevice input = g_IDInput;
            if (null != input)
            {
                input.Receive(data, afterwards);
            }
            else
            {
                afterwards?.Invoke();
            }
        }
    }
}
