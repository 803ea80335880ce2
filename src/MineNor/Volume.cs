/*
 * Draws the volume gauge as a horizontal bar with a round thumb and sets g_flVol, 0 to 1, from
 * left clicks on it; Player passes g_flVol to the signal processing for each chunk. Mute stores
 * the current value and sets 0, unmute restores it, and the speaker button image follows the value
 * in thirds.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using MineNor.Properties;

namespace MineNor
{
    class Volume
    {
        public static float g_flVol = 1;                       //ボリューム
        /// <summary>
        /// Starts equal to g_flVol, 1, because static fields initialize in textual order, so
        /// unmuting before any mute restores full volume.
        /// </summary>
        public static float g_flBefMute = g_flVol;             //消音前の状態保持用

        private const int s_iMargin = 10;      //ゲージのイラスト内余白[px]
        private const int s_iBarThickness = 5;
        private const int s_iCircleRadius = 8;

        /// <summary>
        /// The box size is read once at first use, which requires Form1.g_Fo1Form1 to be set
        /// already.
        /// </summary>
        private static int s_ix = Form1.g_Fo1Form1.pictureBox2.ClientSize.Width;
        private static int s_iy = Form1.g_Fo1Form1.pictureBox2.ClientSize.Height;

        //スピーカー画像
        readonly static Image s_ImgButtonMute = Resources.speaker_mute;
        readonly static Image s_ImgButtonVol1 = Resources.speaker_1;
        readonly static Image s_ImgButtonVol2 = Resources.speaker_2;
        readonly static Image s_ImgButtonVol3 = Resources.speaker_3;

        public enum SPEAKER_MARK
        {
            MUTE,
            ONE_THURD,
            TWO_THURDS,
            THREE_THURDS,
        }

        public static void VOL_VolBarPaint(PictureBox s_PBpictureBox2, object sender, PaintEventArgs e)
        {
            //固定設定項目
            //描画変数行わないとなんかうまくいかんかった 笑
            int iVolVal = (int)(g_flVol * (s_ix - (s_iMargin * 2)));    //ボリュームが１の時のマージンを含んだ長さを最大長とする

            //アンチエイリアス有効
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            //外側のバー
            using (Pen p = new Pen(Color.FromArgb(89, 89, 89), s_iBarThickness))
            {
                e.Graphics.DrawLine(
                                    p,
                                    s_iMargin,             //始点
                                    s_iy / 2,             //始点
                                    s_ix - s_iMargin,     //終点
                                    s_iy / 2);            //終点
                                                            //中心が[pictureBox幅-2*s_iMargin] * ボリューム係数 + s_iMargin    に位置しているわ
            }

            //外側のバー
            using (Pen p = new Pen(Color.FromArgb(221, 221, 221), s_iBarThickness))
            {
                using (Brush s = new SolidBrush(Color.FromArgb(221, 221, 221)))
                {
                    //値の描画
                    //iVolValが0であった時はDrawLine行かないようにしておかないと動かない
                    if (0 != g_flVol)
                    {
                        e.Graphics.DrawLine(
                                            p,
                                            s_iMargin,                      //始点
                                            s_iy / 2,                      //始点
                                            s_iMargin + iVolVal,            //終点
                                            s_iy / 2);                     //終点
                    }

                    //値の描画円
                    e.Graphics.FillEllipse(s,
                                            s_iMargin + iVolVal - s_iCircleRadius,  //x,
                                            (s_iy / 2) - s_iCircleRadius,           //y,
                                            s_iCircleRadius * 2,                    //幅,
                                            s_iCircleRadius * 2);                   //高さ,
                }
            }
        }

        public static void VOL_VolBarControl(Form1 s_Fo1Form1, object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                int ix = e.X;

                //ゲージ枠外でクリックしても安全側に処理
                if (ix < s_iMargin)
                {
                    ix = s_iMargin;
                }
                if (ix > (s_Fo1Form1.pictureBox2.ClientSize.Width - s_iMargin))
                {
                    ix = s_Fo1Form1.pictureBox2.ClientSize.Width - s_iMargin;
                }

                ////イラスト内余白を除いた実際の吹き出し領域の長さで割ってボリューム係数を求める
                g_flVol = (float)(ix - s_iMargin) / (s_Fo1Form1.pictureBox2.ClientSize.Width - (s_iMargin * 2));

                //通常音量の0か0以上で一気に表示画像切り替わる位置を作る
                VOL_ChangeSpeakerMark(s_Fo1Form1);

                s_Fo1Form1.pictureBox2.Invalidate();

            }
        }

        public static void VOL_VolMute(Form1 s_Fo1Form1)
        {
            g_flBefMute = g_flVol;      //消音前の状態保持
            g_flVol = 0;                              //消音

            s_Fo1Form1.button4.Image = s_ImgButtonMute;     //画像変更
            s_Fo1Form1.pictureBox2.Invalidate();            //描画更新
        }

        public static void VOL_VolUnMute(Form1 s_Fo1Form1)
        {
            // Unmute restores the stored level and picks the icon from it, while mute sets the
            // mute icon directly.
            g_flVol = g_flBefMute;
            VOL_ChangeSpeakerMark(s_Fo1Form1);

            s_Fo1Form1.pictureBox2.Invalidate();            //描画更新
        }

        public static void VOL_ChangeSpeakerMark(Form1 s_Fo1Form1)
        {
            // Exact zero shows the mute icon, and the rest of the 0 to 1 range is split at one
            // third and two thirds. Values set by VOL_VolBarControl stay within 0 to 1, so one
            // branch matches; a value above 1 would leave the image unchanged.
            if (0 == g_flVol)
            {
                s_Fo1Form1.button4.Image = s_ImgButtonMute;
            }
            else if (0 < g_flVol && 0.33333334f > g_flVol)
            {
                s_Fo1Form1.button4.Image = s_ImgButtonVol1;
            }
            else if (0.33333334f <= g_flVol && 0.6666667f > g_flVol)
            {
                s_Fo1Form1.button4.Image = s_ImgButtonVol2;
            }
            else if (0.6666667f <= g_flVol && 1.0f >= g_flVol)
            {
                s_Fo1Form1.button4.Image = s_ImgButtonVol3;
            }
        }
    }
}
