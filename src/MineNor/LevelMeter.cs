using System;
using System.Drawing;
using System.Windows.Forms;
using MineNor.Properties;

namespace MineNor
{
    /// <summary>
    /// Draws one channel's level into its PictureBox: the lit image up to the level over the unlit
    /// one. Player calls it from its worker task, so the drawing is posted to the UI thread.
    /// </summary>
    class LevelMeter
    {
        private const double s_dMindB = -60.0;                          //表示下限[dB]

        readonly static Image s_ImgLevelMeterOn = Resources.levelmeter;
        readonly static Image s_ImgLevelMeterOff = Resources.levelmeter2;

        public static void LVM_LevelMeterPaint(PictureBox s_PBpictureBox, double s_ddB)
        {
            // -60 dB or less (and -infinity) is empty, 0 dB or more is full, linear between.
            double s_dRate = Math.Min(Math.Max((s_ddB - s_dMindB) / -s_dMindB, 0.0), 1.0);
            s_PBpictureBox.BeginInvoke(new Action(() => LVM_Draw(s_PBpictureBox, s_dRate)));
        }

        public static void LVM_LevelMeterOff(PictureBox s_PBpictureBox)
        {
            LVM_LevelMeterPaint(s_PBpictureBox, double.NegativeInfinity);
        }

        private static void LVM_Draw(PictureBox s_PBpictureBox, double s_dRate)
        {
            int s_iWidth = s_PBpictureBox.ClientSize.Width;
            int s_iHeight = s_PBpictureBox.ClientSize.Height;
            Bitmap s_BmImage = new Bitmap(s_iWidth, s_iHeight);
            using (Graphics g = Graphics.FromImage(s_BmImage))
            {
                g.DrawImage(s_ImgLevelMeterOff, 0, 0, s_iWidth, s_iHeight);
                int s_iLit = (int)(s_iWidth * s_dRate);
                if (0 < s_iLit)
                {
                    g.DrawImage(s_ImgLevelMeterOn,
                                new Rectangle(0, 0, s_iLit, s_iHeight),
                                new Rectangle(0, 0, (int)(s_ImgLevelMeterOn.Width * s_dRate), s_ImgLevelMeterOn.Height),
                                GraphicsUnit.Pixel);
                }
            }
            Image s_ImgOld = s_PBpictureBox.Image;
            s_PBpictureBox.Image = s_BmImage;
            s_ImgOld?.Dispose();
        }
    }
}
