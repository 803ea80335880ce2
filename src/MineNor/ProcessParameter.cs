/*
 * Carries the settings that COM_AudioProcess ramps between. SetCurrent moves each current value
 * into its previous slot, so each block fades from the last block's settings to the new ones.
 */
namespace MineNor
{
    class ProcessParameter
    {
        public int g_curGain;
        public int g_prevGain;
        public int g_curAngle;
        public int g_prevAngle;
        public float g_curOutputVolume;
        public float g_prevOutputVolume;
        public bool g_format;

        public ProcessParameter()
        {
            g_curGain = g_prevGain = 0;
            g_curAngle = g_prevAngle = 0;
            // Because output volume starts at 0, the first block processed after SetCurrent ramps
            // up from silence.
            g_curOutputVolume = g_prevOutputVolume = 0;
            g_format = false;
        }

        public void SetCurrent(int gain, int angle, float volume)
        {
            // Call SetCurrent once per block. g_format is not touched here.
            g_prevGain = g_curGain;
            g_curGain = gain;
            g_prevAngle = g_curAngle;
            g_curAngle = angle;
            g_prevOutputVolume = g_curOutputVolume;
            g_curOutputVolume = volume;
        }
    }
}
