/*
 * Draws the stereo width gauge as a semicircular arc centred near the right edge of its picture
 * box and turns left clicks on it into g_iAngle, 0 to 150 degrees, which Player passes to the
 * signal processing for each chunk. The value arc and thumb are drawn only for MS-format files;
 * for other files the panel is disabled and only the track is drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MineNor
{

    class StereoWidth
    {
        public static int g_iAngle = 0;

        private const int s_iMargin = 10;      //ゲージのイラスト内余白[px]
        private const int s_iBarThickness = 5;
        private const int s_iCircleRadius = 8;

        /// <summary>
        /// The box size is read once, when the class is first used, and all drawing uses these
        /// values; this requires Form1.g_Fo1Form1 to be set already.
        /// </summary>
        private static int s_ix = Form1.g_Fo1Form1.pictureBox4.ClientSize.Width;
        private static int s_iy = Form1.g_Fo1Form1.pictureBox4.ClientSize.Height;

        private const int s_ir = 150;   //半円半径[px] 幅ぴっちり

        private const int s_iMinAngle = 0;
        private const int s_iMaxAngle = 150;
        private const int s_iAngleInterval = 30;
        private const int s_iAngleRange = 8;

        public const float g_flNotMSRAWIllustBrightnessDelta = -0.375f;       //MSRAW形式ではない画像表示を明るさ調整でグレーめに表示

        public static void SW_StereoWidthArcPaint(PictureBox s_PBpictureBox4, object sender, PaintEventArgs e)
        {
            //円弧
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // 半円の描画 直線的な奴
            using (Pen p = new Pen(Color.FromArgb(89, 89, 89), s_iBarThickness))
            {
                // The 300 px square starts at s_ix - 160, putting the circle's centre 10 px from
                // the right edge at mid-height; GDI+ angle 270 points straight up and a negative
                // sweep runs counterclockwise toward the left.
                e.Graphics.DrawArc(p,
                                    s_ix - s_iMargin - s_ir,
                                    (s_iy - (2 * s_ir)) / 2,
                                    2 * s_ir,
                                    2 * s_ir,
                                    270,
                                    -s_iMaxAngle);
            }

            //値有効なRAWのみ
            if (true == FileBrowser.g_BoMSFormat)
            {
                // 値の描画_外側のバー
                using (Pen p2 = new Pen(Color.FromArgb(221, 221, 221), s_iBarThickness))
                {
                    //値の描画_値
                    using (Pen p = new Pen(Color.FromArgb(221, 221, 221), s_iCircleRadius))
                    {
                        // 先端を丸にする
                        p.EndCap = LineCap.RoundAnchor;

                        //角度指定 上から90度で右回り
                        if (0 != g_iAngle)
                        {
                            e.Graphics.DrawArc(p2,    //左上x,y,幅,高さ,初期角度,角度
                                                    s_ix - s_iMargin - s_ir,
                                                    (s_iy - (2 * s_ir)) / 2,
                                                    2 * s_ir,
                                                    2 * s_ir,
                                                    270,
                                                    -g_iAngle);
                        }

                        // The thumb is a 1 degree arc with a round anchor cap, drawn at the
                        // value's angle measured counterclockwise from the top.
                        e.Graphics.DrawArc(p,
                                            s_ix - s_iMargin - s_ir,
                                            (s_iy - (2 * s_ir)) / 2,
                                            2 * s_ir,
                                            2 * s_ir,
                                            270 - g_iAngle,
                                            -1);           //四角の描画要領で、円弧の長さは1にするしかないのか・・・

                    }
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// StereoWidthのゲージ
        /// </summary>
        public static void SW_StereoWidthControl(PictureBox s_PBpictureBox4, object sender, MouseEventArgs e)
        {
            //左クリック
            if (e.Button == MouseButtons.Left)
            {
                //マウス位置と円軌道間での角度 atan2
                double dWidth = s_PBpictureBox4.ClientSize.Width;
                double dHight = s_PBpictureBox4.ClientSize.Height;

                // dx and dy are offsets from the arc's centre. Atan2(dx, -dy) measures from
                // straight up, and the negation makes leftward positive: a click level with the
                // centre and left of it gives 90, one straight above gives 0.
                double dx = e.X - dWidth + s_iMargin;
                double dy = e.Y - (dHight / 2);

                g_iAngle = (int)(-(57.3 * Math.Atan2(dx, -dy)));    //57.3 度ラジアン変換用数値

                //上下左右の境界判定しないと当たらないので回避
                if (0 > g_iAngle)
                {
                    g_iAngle = s_iMinAngle;
                }
                if (s_iMaxAngle < g_iAngle)
                {
                    g_iAngle = s_iMaxAngle;
                }

                //画面描画更新
                s_PBpictureBox4.Invalidate();
            }
        }

        /// <summary>
        /// StereoWidthのゲージ
        /// </summary>
        /// <param name="e"></param>
        public static void SW_StereoWidthValueSet(PictureBox s_PBpictureBox4, MouseEventArgs e, int s_iAngle)
        {
            //左クリック
            if (e.Button == MouseButtons.Left)
            {
                // Sets a given angle directly, without the mouse geometry, and redraws.
                g_iAngle = s_iAngle;
                s_PBpictureBox4.Invalidate();
            }
        }

        /// <summary>
        /// MSフォーマットに応じて、StereoWidthパネルの使用可否を切り替える
        /// </summary>
        public static void SW_StereoWidthEnabled(Form1 s_Fo1Form1, bool s_BoEnabled)
        {
            // Toggles pictureBox4 and the labels around it together.
            s_Fo1Form1.label5.Enabled = s_BoEnabled;
            s_Fo1Form1.pictureBox4.Enabled = s_BoEnabled;
            s_Fo1Form1.label7.Enabled = s_BoEnabled;
            s_Fo1Form1.label8.Enabled = s_BoEnabled;
            s_Fo1Form1.label12.Enabled = s_BoEnabled;
            s_Fo1Form1.label9.Enabled = s_BoEnabled;
            s_Fo1Form1.label10.Enabled = s_BoEnabled;
            s_Fo1Form1.label11.Enabled = s_BoEnabled;
        }
    }
}
