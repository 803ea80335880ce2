using System.Windows.Forms;

namespace MineNor
{
    /// <summary>
    /// Gain in whole dB, set from the gain bar on Form1.
    /// </summary>
    class Gain
    {
        public static int g_iGain = 0;                                  //ゲイン[dB]

        public static void GAIN_GainBarEnabled(Form1 s_Fo1Form1, bool s_BoEnabled)
        {
            s_Fo1Form1.trackBarGain.Enabled = s_BoEnabled;
            s_Fo1Form1.labelGain.Enabled = s_BoEnabled;
        }

        public static void GAIN_GainBarControl(Form1 s_Fo1Form1)
        {
            g_iGain = s_Fo1Form1.trackBarGain.Value;
            s_Fo1Form1.labelGain.Text = string.Format("Gain +{0} dB", g_iGain);
        }
    }
}
