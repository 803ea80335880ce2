namespace MineNor
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelAppName = new System.Windows.Forms.Label();
            this.labelAppVersion = new System.Windows.Forms.Label();
            this.tier_up = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.browse = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.export = new System.Windows.Forms.Button();
            this.pictureBox6 = new System.Windows.Forms.PictureBox();
            this.pictureBox7 = new System.Windows.Forms.PictureBox();
            this.button4 = new System.Windows.Forms.Button();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.labelGain = new System.Windows.Forms.Label();
            this.trackBarGain = new System.Windows.Forms.TrackBar();
            this.label5 = new System.Windows.Forms.Label();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.labelRecorder = new System.Windows.Forms.Label();
            this.pictureBox8 = new System.Windows.Forms.PictureBox();
            this.label31 = new System.Windows.Forms.Label();
            this.label36 = new System.Windows.Forms.Label();
            this.labelBattery = new System.Windows.Forms.Label();
            this.m3AppCombobox1 = new System.Windows.Forms.ComboBox();
            this.labelAutoPowerOff = new System.Windows.Forms.Label();
            this.m3AppCombobox2 = new System.Windows.Forms.ComboBox();
            this.file_transfer = new System.Windows.Forms.Button();
            this.format = new System.Windows.Forms.Button();
            this.factory_reset = new System.Windows.Forms.Button();
            this.label37 = new System.Windows.Forms.Label();
            this.label38 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.timerFolderCheck = new System.Windows.Forms.Timer(this.components);
            this.timerVolSmoothChange = new System.Windows.Forms.Timer(this.components);
            this.timerDeviceCheck = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarGain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).BeginInit();
            this.SuspendLayout();
            // 
            // labelAppName
            // 
            this.labelAppName.AutoSize = true;
            this.labelAppName.Location = new System.Drawing.Point(10, 8);
            this.labelAppName.Name = "labelAppName";
            this.labelAppName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            // 
            // labelAppVersion
            // 
            this.labelAppVersion.AutoSize = true;
            this.labelAppVersion.Location = new System.Drawing.Point(560, 12);
            this.labelAppVersion.Name = "labelAppVersion";
            // 
            // tier_up
            // 
            this.tier_up.Location = new System.Drawing.Point(10, 35);
            this.tier_up.Name = "tier_up";
            this.tier_up.Size = new System.Drawing.Size(30, 26);
            this.tier_up.Image = global::MineNor.Properties.Resources.tier_up;
            this.tier_up.Click += new System.EventHandler(this.tier_up_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(45, 37);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(200, 20);
            this.textBox1.ReadOnly = true;
            // 
            // browse
            // 
            this.browse.Location = new System.Drawing.Point(250, 35);
            this.browse.Name = "browse";
            this.browse.Size = new System.Drawing.Size(30, 26);
            this.browse.Image = global::MineNor.Properties.Resources.browse;
            this.browse.Click += new System.EventHandler(this.browse_Click);
            // 
            // listView1
            // 
            this.listView1.Location = new System.Drawing.Point(10, 68);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(270, 552);
            this.listView1.MultiSelect = false;
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.List;
            this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
            // 
            // pictureBox3
            // 
            this.pictureBox3.Location = new System.Drawing.Point(290, 35);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(250, 150);
            this.pictureBox3.Image = global::MineNor.Properties.Resources.M3_top_illust;
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(290, 190);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(250, 18);
            this.label4.Text = "";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(290, 212);
            this.label2.Name = "label2";
            this.label2.Text = "00:00:00";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(490, 212);
            this.label3.Name = "label3";
            this.label3.Text = "00:00:00";
            // 
            // trackBar1
            // 
            this.trackBar1.Location = new System.Drawing.Point(290, 232);
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Size = new System.Drawing.Size(250, 30);
            this.trackBar1.Enabled = false;
            this.trackBar1.Maximum = 1000;
            this.trackBar1.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBar1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trackBar1_MouseDown);
            this.trackBar1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.trackBar1_MouseDown);
            this.trackBar1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar1_MouseUp);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(290, 270);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(40, 34);
            this.button2.Image = global::MineNor.Properties.Resources.play_play;
            this.button2.Enabled = false;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(335, 270);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(40, 34);
            this.button3.Text = "■";
            this.button3.Enabled = false;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // export
            // 
            this.export.Location = new System.Drawing.Point(500, 270);
            this.export.Name = "export";
            this.export.Size = new System.Drawing.Size(40, 34);
            this.export.Image = global::MineNor.Properties.Resources.export;
            this.export.Click += new System.EventHandler(this.export_Click);
            // 
            // pictureBox6
            // 
            this.pictureBox6.Location = new System.Drawing.Point(290, 315);
            this.pictureBox6.Name = "pictureBox6";
            this.pictureBox6.Size = new System.Drawing.Size(250, 10);
            this.pictureBox6.Image = global::MineNor.Properties.Resources.levelmeter2;
            // 
            // pictureBox7
            // 
            this.pictureBox7.Location = new System.Drawing.Point(290, 330);
            this.pictureBox7.Name = "pictureBox7";
            this.pictureBox7.Size = new System.Drawing.Size(250, 10);
            this.pictureBox7.Image = global::MineNor.Properties.Resources.levelmeter2;
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(290, 350);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(34, 30);
            this.button4.Image = global::MineNor.Properties.Resources.speaker_3;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Location = new System.Drawing.Point(330, 350);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(210, 30);
            this.pictureBox2.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox2_Paint);
            this.pictureBox2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox2_MouseDown);
            this.pictureBox2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox2_MouseDown);
            // 
            // labelGain
            // 
            this.labelGain.AutoSize = true;
            this.labelGain.Location = new System.Drawing.Point(290, 392);
            this.labelGain.Name = "labelGain";
            this.labelGain.Text = "Gain +0 dB";
            // 
            // trackBarGain
            // 
            this.trackBarGain.Location = new System.Drawing.Point(370, 385);
            this.trackBarGain.Name = "trackBarGain";
            this.trackBarGain.Size = new System.Drawing.Size(170, 30);
            this.trackBarGain.Maximum = 24;
            this.trackBarGain.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBarGain.ValueChanged += new System.EventHandler(this.trackBarGain_ValueChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(560, 35);
            this.label5.Name = "label5";
            this.label5.Text = "Stereo Width";
            // 
            // pictureBox4
            // 
            this.pictureBox4.Location = new System.Drawing.Point(560, 55);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(170, 320);
            this.pictureBox4.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox4_Paint);
            this.pictureBox4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox4_MouseDown);
            this.pictureBox4.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox4_MouseDown);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(745, 70);
            this.label7.Name = "label7";
            this.label7.Text = "0°";
            this.label7.Tag = 0;
            this.label7.MouseClick += new System.Windows.Forms.MouseEventHandler(this.labelAngle_MouseClick);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(745, 115);
            this.label8.Name = "label8";
            this.label8.Text = "30°";
            this.label8.Tag = 30;
            this.label8.MouseClick += new System.Windows.Forms.MouseEventHandler(this.labelAngle_MouseClick);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(745, 160);
            this.label9.Name = "label9";
            this.label9.Text = "60°";
            this.label9.Tag = 60;
            this.label9.MouseClick += new System.Windows.Forms.MouseEventHandler(this.labelAngle_MouseClick);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(745, 205);
            this.label10.Name = "label10";
            this.label10.Text = "90°";
            this.label10.Tag = 90;
            this.label10.MouseClick += new System.Windows.Forms.MouseEventHandler(this.labelAngle_MouseClick);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(745, 250);
            this.label11.Name = "label11";
            this.label11.Text = "120°";
            this.label11.Tag = 120;
            this.label11.MouseClick += new System.Windows.Forms.MouseEventHandler(this.labelAngle_MouseClick);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(745, 295);
            this.label12.Name = "label12";
            this.label12.Text = "150°";
            this.label12.Tag = 150;
            this.label12.MouseClick += new System.Windows.Forms.MouseEventHandler(this.labelAngle_MouseClick);
            // 
            // labelRecorder
            // 
            this.labelRecorder.AutoSize = true;
            this.labelRecorder.Location = new System.Drawing.Point(290, 430);
            this.labelRecorder.Name = "labelRecorder";
            this.labelRecorder.Text = "Recorder";
            // 
            // pictureBox8
            // 
            this.pictureBox8.Location = new System.Drawing.Point(290, 450);
            this.pictureBox8.Name = "pictureBox8";
            this.pictureBox8.Size = new System.Drawing.Size(120, 160);
            this.pictureBox8.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(420, 450);
            this.label31.Name = "label31";
            this.label31.Text = "Disconnected";
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(420, 472);
            this.label36.Name = "label36";
            this.label36.Text = "";
            // 
            // labelBattery
            // 
            this.labelBattery.AutoSize = true;
            this.labelBattery.Location = new System.Drawing.Point(420, 503);
            this.labelBattery.Name = "labelBattery";
            this.labelBattery.Text = "Battery";
            // 
            // m3AppCombobox1
            // 
            this.m3AppCombobox1.Location = new System.Drawing.Point(510, 500);
            this.m3AppCombobox1.Name = "m3AppCombobox1";
            this.m3AppCombobox1.Size = new System.Drawing.Size(110, 21);
            this.m3AppCombobox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m3AppCombobox1.SelectionChangeCommitted += new System.EventHandler(this.m3AppCombobox1_SelectionChangeCommitted);
            // 
            // labelAutoPowerOff
            // 
            this.labelAutoPowerOff.AutoSize = true;
            this.labelAutoPowerOff.Location = new System.Drawing.Point(420, 533);
            this.labelAutoPowerOff.Name = "labelAutoPowerOff";
            this.labelAutoPowerOff.Text = "Auto Power Off";
            // 
            // m3AppCombobox2
            // 
            this.m3AppCombobox2.Location = new System.Drawing.Point(510, 530);
            this.m3AppCombobox2.Name = "m3AppCombobox2";
            this.m3AppCombobox2.Size = new System.Drawing.Size(110, 21);
            this.m3AppCombobox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m3AppCombobox2.SelectionChangeCommitted += new System.EventHandler(this.m3AppCombobox2_SelectionChangeCommitted);
            // 
            // file_transfer
            // 
            this.file_transfer.Location = new System.Drawing.Point(640, 450);
            this.file_transfer.Name = "file_transfer";
            this.file_transfer.Size = new System.Drawing.Size(40, 34);
            this.file_transfer.Image = global::MineNor.Properties.Resources.file_transfer;
            this.file_transfer.Click += new System.EventHandler(this.file_transfer_Click);
            // 
            // format
            // 
            this.format.Location = new System.Drawing.Point(690, 450);
            this.format.Name = "format";
            this.format.Size = new System.Drawing.Size(40, 34);
            this.format.Image = global::MineNor.Properties.Resources.format;
            this.format.Click += new System.EventHandler(this.format_Click);
            // 
            // factory_reset
            // 
            this.factory_reset.Location = new System.Drawing.Point(740, 450);
            this.factory_reset.Name = "factory_reset";
            this.factory_reset.Size = new System.Drawing.Size(90, 34);
            this.factory_reset.Text = "Factory Reset";
            this.factory_reset.Click += new System.EventHandler(this.factory_reset_Click);
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(700, 503);
            this.label37.Name = "label37";
            this.label37.Text = "";
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.Location = new System.Drawing.Point(700, 533);
            this.label38.Name = "label38";
            this.label38.Text = "";
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.Images.Add(global::MineNor.Properties.Resources.icon_folder);
            this.imageList1.Images.Add(global::MineNor.Properties.Resources.icon_music_file);
            // 
            // timerFolderCheck
            // 
            this.timerFolderCheck.Interval = 1000;
            this.timerFolderCheck.Tick += new System.EventHandler(this.timerFolderCheck_Tick);
            // 
            // timerVolSmoothChange
            // 
            this.timerVolSmoothChange.Interval = 10;
            // 
            // timerDeviceCheck
            // 
            this.timerDeviceCheck.Enabled = true;
            this.timerDeviceCheck.Interval = 1000;
            this.timerDeviceCheck.Tick += new System.EventHandler(this.timerDeviceCheck_Tick);
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(860, 630);
            this.Controls.Add(this.labelAppName);
            this.Controls.Add(this.labelAppVersion);
            this.Controls.Add(this.tier_up);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.browse);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.trackBar1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.export);
            this.Controls.Add(this.pictureBox6);
            this.Controls.Add(this.pictureBox7);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.labelGain);
            this.Controls.Add(this.trackBarGain);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.pictureBox4);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.labelRecorder);
            this.Controls.Add(this.pictureBox8);
            this.Controls.Add(this.label31);
            this.Controls.Add(this.label36);
            this.Controls.Add(this.labelBattery);
            this.Controls.Add(this.m3AppCombobox1);
            this.Controls.Add(this.labelAutoPowerOff);
            this.Controls.Add(this.m3AppCombobox2);
            this.Controls.Add(this.file_transfer);
            this.Controls.Add(this.format);
            this.Controls.Add(this.factory_reset);
            this.Controls.Add(this.label37);
            this.Controls.Add(this.label38);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarGain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.Label labelAppName;
        public System.Windows.Forms.Label labelAppVersion;
        public System.Windows.Forms.Button tier_up;
        public System.Windows.Forms.TextBox textBox1;
        public System.Windows.Forms.Button browse;
        public System.Windows.Forms.ListView listView1;
        public System.Windows.Forms.PictureBox pictureBox3;
        public System.Windows.Forms.Label label4;
        public System.Windows.Forms.Label label2;
        public System.Windows.Forms.Label label3;
        public System.Windows.Forms.TrackBar trackBar1;
        public System.Windows.Forms.Button button2;
        public System.Windows.Forms.Button button3;
        public System.Windows.Forms.Button export;
        public System.Windows.Forms.PictureBox pictureBox6;
        public System.Windows.Forms.PictureBox pictureBox7;
        public System.Windows.Forms.Button button4;
        public System.Windows.Forms.PictureBox pictureBox2;
        public System.Windows.Forms.Label labelGain;
        public System.Windows.Forms.TrackBar trackBarGain;
        public System.Windows.Forms.Label label5;
        public System.Windows.Forms.PictureBox pictureBox4;
        public System.Windows.Forms.Label label7;
        public System.Windows.Forms.Label label8;
        public System.Windows.Forms.Label label9;
        public System.Windows.Forms.Label label10;
        public System.Windows.Forms.Label label11;
        public System.Windows.Forms.Label label12;
        public System.Windows.Forms.Label labelRecorder;
        public System.Windows.Forms.PictureBox pictureBox8;
        public System.Windows.Forms.Label label31;
        public System.Windows.Forms.Label label36;
        public System.Windows.Forms.Label labelBattery;
        public System.Windows.Forms.ComboBox m3AppCombobox1;
        public System.Windows.Forms.Label labelAutoPowerOff;
        public System.Windows.Forms.ComboBox m3AppCombobox2;
        public System.Windows.Forms.Button file_transfer;
        public System.Windows.Forms.Button format;
        public System.Windows.Forms.Button factory_reset;
        public System.Windows.Forms.Label label37;
        public System.Windows.Forms.Label label38;
        public System.Windows.Forms.ImageList imageList1;
        public System.Windows.Forms.Timer timerFolderCheck;
        public System.Windows.Forms.Timer timerVolSmoothChange;
        public System.Windows.Forms.Timer timerDeviceCheck;
    }
}
