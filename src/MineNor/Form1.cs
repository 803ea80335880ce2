/*
 * Form1 is the main window, and it passes each UI event to static helper classes: FileBrowser,
 * Player, Volume, Gain, StereoWidth and Connect. Those classes share their state through static
 * fields rather than through instances. Form1_Load sets up the lists, the device state and the
 * seek-bar geometry. timerDeviceCheck polls each tick to connect or tear down the recorder link.
 * On closing, the form stops playback, notifies a connected device, closes both device handles and
 * saves the last opened directory.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NAudio.Wave;
using MineNor.Properties;

namespace MineNor
{
    public partial class Form1 : Form
    {
        public static Form1 g_Fo1Form1;
        /// <summary>
        /// This is set on a left press or drag in trackBar1 and cleared in trackBar1_MouseUp after
        /// the seek. Only a release while it is set commits a seek.
        /// </summary>
        public static bool g_BoControlSeekBar = false;          //シークバー操作中

        /// <summary>
        /// The auto power-off setting of each entry of m3AppCombobox2, in list order.
        /// </summary>
        private static readonly Connect.E_AUTO_POWER_OFF[] s_enumAutoPowerOffList =
        {
            Connect.E_AUTO_POWER_OFF.AUTO_POWER_OFF_10MIN,
            Connect.E_AUTO_POWER_OFF.AUTO_POWER_OFF_60MIN,
            Connect.E_AUTO_POWER_OFF.AUTO_POWER_OFF_10HOUR,
            Connect.E_AUTO_POWER_OFF.AUTO_POWER_OFF_OFF,
        };

        public Form1()
        {
            // Volume and StereoWidth read g_Fo1Form1 in their static initialisers, so nothing here
            // touches them.
            InitializeComponent();
            Text = Common.g_StrPC_App_Name;
            Icon = Resources.M3_icon;
            labelAppName.Text = Common.g_StrPC_App_Name_for_Label;
            labelAppVersion.Text = "Ver." + Common.g_StrPC_App_Version;
        }

        /// <summary>
        /// The combo-box lists are filled before CON_AllInit, and the status label and dimmed
        /// recorder image show the disconnected state until timerDeviceCheck finds a device.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            FileBrowser.FB_DispLastOpenDirectory(this);
            m3AppCombobox1.Items.AddRange(Connect.g_StrBatteryTypeStrArray);
            m3AppCombobox2.Items.AddRange(Connect.g_StrAutoPowerOffStrArray);
            Connect.CON_AllInit();
            Connect.CON_UpdateSdRemainTime(null, true);
            label31.Text = "Disconnected";
            pictureBox8.Image = Common.COM_AdjustPictureBoxBrightness(Resources.M3_angle, Connect.s_flDisconnectedBrightnessDelta);
            // The seek width must be set before the tick width. With trackBar1 at 250 px and a
            // range of 0 to 1000, s_dTicWidth is (250 − 2 × margin) / 1000 pixels per tick.
            Player.s_dSeekWidth = trackBar1.Width - (Player.s_iTrackBarMergin * 2);
            Player.s_dTicWidth = Player.s_dSeekWidth / (trackBar1.Maximum - trackBar1.Minimum);
            Gain.GAIN_GainBarEnabled(this, false);
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The two stop tasks are discarded rather than awaited, so closing goes on without
            // waiting for them to finish.
            _ = Player.PLAY_BufferingStop();
            _ = Player.PLAY_PlayingControlStop();
            Player.g_IWwaveOut.Stop();
            if (Connect.E_CONNECT_STATE.CONNECTED == Connect.g_enumConnected)
            {
                Connect.CON_NoticeAppStop();
            }
            Form1_CloseMidiDevices();
            FileBrowser.FB_WriteLastOpenDirectory();
        }

        /// <summary>
        /// Recording is stopped before the input is closed. A null handle is skipped, and the
        /// fields are left set, so a caller that needs them cleared nulls them itself.
        /// </summary>
        private static void Form1_CloseMidiDevices()
        {
            if (null != Connect.g_IDInDevice)
            {
                Connect.g_IDInDevice.StopRecording();
                Connect.g_IDInDevice.Close();
            }
            if (null != Connect.g_ODOutDevice)
            {
                Connect.g_ODOutDevice.Close();
            }
        }

        private async void listView1_DoubleClick(object sender, EventArgs e)
        {
            await FileBrowser.FB_FileSel(this);
        }

        private void browse_Click(object sender, EventArgs e)
        {
            FileBrowser.FB_DirSel(this);
        }

        private void tier_up_Click(object sender, EventArgs e)
        {
            FileBrowser.FB_ParentDirSel(this);
        }

        /// <summary>
        /// The list is reloaded from the current folder on each tick, so files added or removed
        /// outside the program appear.
        /// </summary>
        private void timerFolderCheck_Tick(object sender, EventArgs e)
        {
            // A folder that has gone is left to FB_FileSel, which falls back when it is next used.
            if (Directory.Exists(FileBrowser.g_StDirecotryPath))
            {
                FileBrowser.FB_ChangeFileList(this, FileBrowser.g_StDirecotryPath);
            }
        }

        /// <summary>
        /// This acts as a toggle: Playing pauses and Paused resumes, while any other state, such as
        /// Stopped, starts playback through PLAY_Play.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            switch (Player.g_IWwaveOut.PlaybackState)
            {
                case PlaybackState.Playing:
                    Player.PLAY_Pause(this);
                    break;
                case PlaybackState.Paused:
                    Player.PLAY_Resume(this);
                    break;
                default:
                    Player.PLAY_Play(this);
                    break;
            }
        }

        /// <summary>
        /// Buffering is stopped first, then the playing control, and both are awaited before
        /// PLAY_Stop resets the player.
        /// </summary>
        private async void button3_Click(object sender, EventArgs e)
        {
            await Player.PLAY_BufferingStop();
            await Player.PLAY_PlayingControlStop();
            Player.PLAY_Stop(this);
        }

        /// <summary>
        /// MouseMove is wired here too, so dragging with the left button held keeps updating the
        /// position and time. Moving with no button pressed does nothing.
        /// </summary>
        private void trackBar1_MouseDown(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Left == e.Button)
            {
                g_BoControlSeekBar = true;
                Player.PLAY_CalcSeekBarPos(this, e);
                Player.PLAY_RefreshPlayingPosTime(this);
            }
        }

        private async void trackBar1_MouseUp(object sender, MouseEventArgs e)
        {
            if (g_BoControlSeekBar)
            {
                // The flag stays true while the seek is awaited, so further drags are still
                // treated as seek-bar use until it completes.
                await Player.PLAY_ControlSeekBar(this);
                g_BoControlSeekBar = false;
            }
        }

        private void pictureBox2_Paint(object sender, PaintEventArgs e)
        {
            Volume.VOL_VolBarPaint(pictureBox2, sender, e);
        }

        private void pictureBox2_MouseDown(object sender, MouseEventArgs e)
        {
            Volume.VOL_VolBarControl(this, sender, e);
        }

        /// <summary>
        /// Only a volume of exactly 0 counts as muted and triggers unmute; any other value mutes.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            if (0 == Volume.g_flVol)
            {
                Volume.VOL_VolUnMute(this);
            }
            else
            {
                Volume.VOL_VolMute(this);
            }
        }

        /// <summary>
        /// The designer range is 0 to 24, and GAIN_GainBarControl reads the bar's value from the
        /// form.
        /// </summary>
        private void trackBarGain_ValueChanged(object sender, EventArgs e)
        {
            Gain.GAIN_GainBarControl(this);
        }

        private void pictureBox4_Paint(object sender, PaintEventArgs e)
        {
            StereoWidth.SW_StereoWidthArcPaint(pictureBox4, sender, e);
        }

        /// <summary>
        /// MouseMove is wired here too, so dragging sets the width continuously.
        /// </summary>
        private void pictureBox4_MouseDown(object sender, MouseEventArgs e)
        {
            StereoWidth.SW_StereoWidthControl(pictureBox4, sender, e);
        }

        /// <summary>
        /// For example, clicking label9, whose Tag is 60, sets the stereo width to 60.
        /// </summary>
        private void labelAngle_MouseClick(object sender, MouseEventArgs e)
        {
            // Each preset label holds its angle in Tag.
            StereoWidth.SW_StereoWidthValueSet(pictureBox4, e, Convert.ToInt32(((Label)sender).Tag));
        }

        private void export_Click(object sender, EventArgs e)
        {
            // Form2 is shown modally and disposed when the dialog closes.
            using (Form2 s_Fo2Form2 = new Form2())
            {
                s_Fo2Form2.ShowDialog(this);
            }
        }

        /// <summary>
        /// While not connected, a successful scan starts a connection. In any other state, a failed
        /// scan tears down the link: handles are closed before being nulled, then the state, status
        /// text, SD time and all values are reset.
        /// </summary>
        private void timerDeviceCheck_Tick(object sender, EventArgs e)
        {
            if (Connect.E_CONNECT_STATE.NOT_CONNECTED == Connect.g_enumConnected)
            {
                if (Connect.CON_ScanDevice())
                {
                    Connect.CON_StartConnect();
                }
            }
            else if (!Connect.CON_ScanDevice())
            {
                Form1_CloseMidiDevices();
                Connect.g_IDInDevice = null;
                Connect.g_ODOutDevice = null;
                Connect.g_enumConnected = Connect.E_CONNECT_STATE.NOT_CONNECTED;
                Connect.CON_MakeConnectStateString(Connect.E_CONNECT_STATE.NOT_CONNECTED);
                Connect.CON_UpdateSdRemainTime(null, true);
                Connect.CON_AllInit();
            }
        }

        private void m3AppCombobox1_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // The selected index itself is sent as the parameter value, so the order of
            // g_StrBatteryTypeStrArray defines the codes.
            Connect.CON_SendParameterChange((byte)Connect.E_PARAM_TYPE.BATTERY_TYPE, (byte)m3AppCombobox1.SelectedIndex);
        }

        private void m3AppCombobox2_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // The index is mapped through s_enumAutoPowerOffList, so index 3 sends
            // AUTO_POWER_OFF_OFF. The array must keep the same order as g_StrAutoPowerOffStrArray.
            Connect.CON_SendParameterChange((byte)Connect.E_PARAM_TYPE.AUTO_POWER_OFF, (byte)s_enumAutoPowerOffList[m3AppCombobox2.SelectedIndex]);
        }

        private void file_transfer_Click(object sender, EventArgs e)
        {
            // This button and the two below only send their requests through Connect, with no
            // confirmation or connection check in this form.
            Connect.CON_RequestCardReader();
        }

        private void format_Click(object sender, EventArgs e)
        {
            Connect.CON_RequestCardFormat();
        }

        private void factory_reset_Click(object sender, EventArgs e)
        {
            Connect.CON_RequestFactoryReset();
        }
    }
}
