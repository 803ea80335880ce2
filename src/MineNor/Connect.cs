/*
 * Manages a USB-MIDI link to one recorder: it finds the device, opens its ports, checks its
 * identity, and exchanges SysEx messages that read and set battery type, auto power off, clock,
 * firmware version and SD card state, showing them on the main form. CON_ScanDevice picks the port
 * indexes and CON_StartConnect opens them and sends a universal identity request. The device's
 * reply triggers an app-start notice, and the device's answer to that starts
 * CON_RequestAllParameter, which chains four requests before the state becomes CONNECTED. Every
 * received message is posted to the captured SynchronizationContext, so UI updates and the shared
 * static flags, delegates and busy bitmask are touched on that context's thread.
 */
using Sanford.Multimedia.Midi;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace MineNor
{
	/// <summary>
	/// Static-only class; all connection state lives in its static fields, so only one device link
	/// exists at a time.
	/// </summary>
	class Connect
	{
		#region 定数宣言
		/// <summary>
		/// Negative brightness offset passed to Common.COM_AdjustPictureBoxBrightness to dim the
		/// device picture while disconnected.
		/// </summary>
		public const float s_flDisconnectedBrightnessDelta	= - 0.2f;
		/// <summary>
		/// Number of ASCII version digits read from a VERSION_REPLY, starting at byte 6.
		/// </summary>
		private const int s_iVER_DATA_SIZE = 4;
		/// <summary>
		/// X coordinate of the right edge that the SD time and storage labels are right-aligned to
		/// after their text changes.
		/// </summary>
		private const int s_iSD_Card_Remain_Time_Right_End = 830;

		#region ハンドルを受け取った SysEx メッセージが自分宛てのものであるかを判定する
		/// <summary>
		/// SysEx start byte; every outgoing message begins with it.
		/// </summary>
		private const byte	s_bySYSEX_STATUS_BYTE	   = 0xF0;
		/// <summary>
		/// End-of-exclusive byte; every outgoing message ends with it.
		/// </summary>
		private const byte	s_bySYSEX_END			   = 0xF7;
		/// <summary>
		/// Manufacturer byte at index 1 that routes a received message to the function-code switch
		/// instead of the universal branch.
		/// </summary>
		private const byte	s_bySYSEX_ZOOM_ID		   = 0x52;
		/// <summary>
		/// Universal non-real-time SysEx ID from the MIDI standard, used for the identity request
		/// and reply.
		/// </summary>
		private const byte	s_bySYSEX_UNIVERSAL_ID	   = 0x7E;
		/// <summary>
		/// Compared with bytes 6 to 9 of the identity reply, which the MIDI standard defines as
		/// family code and model number; a mismatch rejects the device.
		/// </summary>
		private static readonly byte[] s_bySYSEX_DEVICE_ID = { 0x74, 0x00, 0x02, 0x00} ;
		#endregion

		#region MIDIチャンネル
		/// <summary>
		/// Its value is written as the channel byte at index 2; only MIDI_CH1 is used.
		/// </summary>
		private enum E_MIDI_CH : byte
		{
			MIDI_CH1 = 0, 
			MIDI_CH2, 	
			MIDI_CH3, 	
			MIDI_CH4, 	
			MIDI_CH5, 	
			MIDI_CH6, 	
			MIDI_CH7, 	
			MIDI_CH8, 	
			MIDI_CH9, 	
			MIDI_CH10, 	
			MIDI_CH11, 
			MIDI_CH12, 
			MIDI_CH13, 
			MIDI_CH14, 
			MIDI_CH15, 
			MIDI_CH16, 

			NUM,
		};
		#endregion

		#region SysEx実行ファンクションコード
		/// <summary>
		/// Values are written at byte 4 of outgoing messages and matched against byte 4 of received
		/// ones. Members after an explicit value take the next number, so PARAM_DATA_DUMP_REQUEST
		/// is 70 and STOP_PC_APP is 83.
		/// </summary>
		private enum E_FUNCTION_TYPE : byte
		{
		//	          0x00
			RESPONDENCE = 0,       
			
		//	          0x10
			VERSION_REQUEST = 16,  
			/// <summary>
			/// Takes 17, one past VERSION_REQUEST.
			/// </summary>
			VERSION_REPLY,         
		            	   
		    /// <summary>
		    /// Received dumps with this code are accepted and ignored.
		    /// </summary>
		    EDIT_BUFFER_DUMP = 40, 
		              
		            	             
		//	          0x30
			PARAMETER_CHANGE = 49,
		            	          
		            	          
		            	          
		    /// <summary>
		    /// Carries one parameter value back; byte 5 is the E_PARAM_TYPE and byte 6 the value.
		    /// </summary>
		    PARAM_DATA_DUMP = 69,
		    PARAM_DATA_DUMP_REQUEST,
		            	      
		    /// <summary>
		    /// Sub function sent by CON_NoticeAppStart; the device's answer arrives as RESPONDENCE
		    /// with RECEIVE_STARTAPP.
		    /// </summary>
		    START_PC_APP	= 82,
		    STOP_PC_APP,

		   	/// <summary>
		   	/// Carries an E_RECORDER_EDITOR_MESSAGE_TYPE at byte 5 in both directions.
		   	/// </summary>
		   	RECORDER_EDITOR_MESSAGE = 103,

			NUM,
		};
		#endregion

		#region 応答メッセージ
		/// <summary>
		/// Matched against byte 5 of a RESPONDENCE message. Members are numbered implicitly, so
		/// inserting or reordering one changes the values of all later ones.
		/// </summary>
		private enum E_RESPONDENCE_TYPE : byte
		{
			ACK = 0,               // 一般応答
			EEROR_FLASHERASE1,     // フラッシュ消去不良１
			EEROR_FLASHERASE2,     // フラッシュ消去不良２
			ERROR_FLASHWRITE1,	   // フラッシュ書込不良１
			ERROR_FLASHWRITE2,	   // フラッシュ書込不良２
			ERROR_TIMEOUT,         // アップデート・タイムアウト 
			ERROR_ADDRESS,         // ライトデータのアドレス異常
			ERROR_SIZE,            // サイズ異常
			ERROR_CRC,             // アップデートデータのCRCエラー
			ERROR_COMMUNICATION,   // アップデート・コミュニケーションエラー
			ERROR_DATANUMBER,      // 送信されたアップデートデータのカウント数エラー
			ERROR_DISABLEVERUP,    // アップデート禁止
			ERROR_LOW_BATTERY,     // 電池が少ない
			ACK_VERSIONBOOT,       // バージョン情報に対する応答（BootROM）
			ACK_VERSIONMAIN, 	   // バージョン情報に対する応答（MainProg）
			/// <summary>
			/// Answer to the date/time parameter change; clears the CHANGE_DATE_TIME busy bit.
			/// </summary>
			ACK_DATETIME,
			/// <summary>
			/// Answer to a battery type change; clears the CHANGE_BATTERY_TYPE busy bit.
			/// </summary>
			ACK_BATTERYTYPE,

		    /// <summary>
		    /// Answer to an auto power off change; clears the CHANGE_AUTO_POWER_OFF busy bit.
		    /// </summary>
		    ACK_AUTOPOWEROFF,
		    FINISH_AUDIOCALIBRATION,  
		    FINISH_WRITEAUDIOCALIBRATIONGAIN,
		    ERROR_WRITEAUDIOCALIBRATIONGAIN,

			/// <summary>
			/// Device's answer to the app-start notice; it starts the full parameter read and the
			/// clock sync.
			/// </summary>
			RECEIVE_STARTAPP,
			/// <summary>
			/// Device's end command; receiving it closes the main form.
			/// </summary>
			RECEIVE_ENDAPP,
			FINISH_CHECKSUM,

			NUM,
		};
		#endregion

		#region パラメータ受信メッセージ
		/// <summary>
		/// Sent as the category byte in parameter change and dump request messages and read back
		/// from byte 5 of PARAM_DATA_DUMP, so the order of members is part of the wire format.
		/// </summary>
		public enum E_PARAM_TYPE : byte
		{
			DATE_TIME,

			BATTERY_TYPE,
			AUTO_POWER_OFF,

			NUM,
		};
		#region バッテリータイプ
		/// <summary>
		/// Cast directly from byte 6 of a battery dump; a value outside 0 to 2 is stored but leaves
		/// the combo box selection unchanged.
		/// </summary>
		public enum E_BATTERY_TYPE : int
		{
			ALKALINE = 0,
			NIMH,
			LITHIUM,

			NUM,
		};
		/// <summary>
		/// Indexed by E_BATTERY_TYPE; its order matches the combo box indexes set in
		/// CON_ParameterReceived.
		/// </summary>
		public static readonly string[]
			g_StrBatteryTypeStrArray =
			new string[(int)E_BATTERY_TYPE.NUM]
			{
				"Alkaline",
				"Ni-MH",
				"Lithium",
			};
		#endregion

		#region オートパワーオフ時間
		/// <summary>
		/// Cast directly from byte 6 of an auto power off dump.
		/// </summary>
		public enum E_AUTO_POWER_OFF : int
		{
			AUTO_POWER_OFF_OFF = 0,
			AUTO_POWER_OFF_10MIN,
			AUTO_POWER_OFF_60MIN,
			AUTO_POWER_OFF_10HOUR,

			NUM,
		};
		/// <summary>
		/// Its order follows the combo box indexes set in CON_ParameterReceived (10 min is 0, Never
		/// is 3), not the numeric enum values, where OFF is 0.
		/// </summary>
		public static readonly string[]
			g_StrAutoPowerOffStrArray =
			new string[(int)E_AUTO_POWER_OFF.NUM]
			{
				"10 min",
				"60 min",
				"10 hours",
				"Never",
			};
		#endregion
		#endregion

		#region レコーダーエディターメッセージ
		/// <summary>
		/// Sent and matched at byte 5 of RECORDER_EDITOR_MESSAGE; implicit numbering makes member
		/// order part of the wire format.
		/// </summary>
		private enum E_RECORDER_EDITOR_MESSAGE_TYPE : byte
		{
			SD_CARD_REMAIN_TIME_SEND,                  // SDカードの残り時間送信

			SD_CARD_REMAIN_TIME_REQUEST,               // SDカードの残り時間要求

			START_SD_CARD_READER,                      // SDカードのリーダー開始
			START_SD_CARD_READER_ACK,                  // SDカードのリーダー開始応答

			STOP_SD_CARD_READER,                       // SDカードのリーダー終了
			STOP_SD_CARD_READER_ACK,                   // SDカードのリーダー終了応答

			SD_CARD_FORMAT_REQUEST,                    // SDカードのフォーマット要求
			SD_CARD_FORMAT_FINISHED,                   // SDカードのフォーマット終了
			SD_CARD_FORMAT_ERROR,                      // SDカードのフォーマットエラー

			FACTORY_RESET_REQUEST,                     // ファクトリーリセット要求
			FACTORY_RESET_FINISHED,                    // ファクトリーリセット終了

			START_JIG_MODE,                            // JIGモード開始
			STOP_JIG_MODE,                             // JIGモード終了
			JIG_MESSAGE,                               // JIGモードでの通常メッセージの送受信のための中継メッセージ

		    NUM,
		};
		#endregion

		#region 一般メッセージコード
		/// <summary>
		/// Values used at bytes 3 and 4 of universal SysEx messages: sub ID 06 with 01 for the
		/// identity request and 02 for its reply.
		/// </summary>
		private enum E_SYSEX_UNIVERSAL : byte
		{
			//		        0x01
			GENERALINFO_REQUEST = 1,       

			//		        0x02
			GENERALINFO_REPLY,             

			//		        0x06
			FUNCTION_GENERALINFO = 6,

			NUM,

		};
		#endregion

		#region バージョン情報種別
		/// <summary>
		/// Written after VERSION_REQUEST and read back from byte 5 of the reply; only MAIN is
		/// requested and handled.
		/// </summary>
		private enum E_VERSION_TYPE : byte
		{
			BOOT,	// BootROM
			MAIN,	// MainProg

			NUM,
		};
		#endregion

		#region 通信状態
		/// <summary>
		/// Stored in g_enumConnected; CONNECTING is set at the start of CON_StartConnect and
		/// CONNECTED only at the end of the parameter chain.
		/// </summary>
		public enum E_CONNECT_STATE : int
		{
			NOT_CONNECTED = 0,	// 無し
			CONNECTING,         // 接続中
			CONNECTED,			// 接続完了

			NUM,
		};
		#endregion

		#region 接続関係のエラーメッセージ
		/// <summary>
		/// Substring that marks a MIDI port as the target device in IsValidDevice.
		/// </summary>
		internal static readonly string s_StrDevice_Name 
			= "ZOOM M3";
		/// <summary>
		/// Exact port name also accepted by IsValidDevice.
		/// </summary>
		private static readonly string s_StrDevice_Name_Audio 
			= "ZOOM M3 Driver";
		private static readonly string s_StrError_Message_Error 
			= "Error!";
		private static readonly string s_StrError_Message_No_SD_Card 
			= "No SD Card!";
		private static readonly string s_StrError_Message_No_Output_Device 
			= "Output Device Open Error!";
		private static readonly string s_StrError_Message_No_Input_Device 
			= "Input Device Open Error!";
		private static readonly string s_StrError_Message_Illegal_Device
			= "Illegal Device!";
		/// <summary>
		/// Confirmation text shown before starting the card reader.
		/// </summary>
		private static readonly string s_StrPopup_Message_Card_Reader 
			= "ZOOM M3 Editor will be disconnected.\nTo exit File Transfer, please disconnect USB cable.\nDo you want to continue?";
		private static readonly string s_StrPopup_Message_Card_Format
			= "This will erase all data on the internal SD card.\nDo you want to continue?";
		private static readonly string s_StrPopup_Message_Factory_Reset
			= "This will reset all settings.\nDo you want to continue?";
		#endregion

		#endregion

		#region 変数宣言
		/// <summary>
		/// Reset to false on connect and after the connect-time parameter read.
		/// </summary>
		public static bool		g_BoClose_Flg 				= false;
		/// <summary>
		/// True while CON_RequestAllParameter's chain runs; the receive handlers call the stored
		/// continuation delegates only while it is set.
		/// </summary>
		public static bool		g_BoRequest_All_Flg			= false;
		/// <summary>
		/// Set once the identity reply matches; until then every manufacturer-specific message is
		/// dropped in CON_HandleSysExMessageReceived.
		/// </summary>
		public static bool		g_BoID_OK_Flg 				= false;

		public static E_BATTERY_TYPE		g_enumBattery_Type		= E_BATTERY_TYPE.ALKALINE;
		public static E_AUTO_POWER_OFF		g_enumAuto_Power_Off 	= E_AUTO_POWER_OFF.AUTO_POWER_OFF_10HOUR;
		
		/// <summary>
		/// Connection state; set back to NOT_CONNECTED on every failure path in CON_StartConnect.
		/// </summary>
		public static E_CONNECT_STATE	g_enumConnected 		= E_CONNECT_STATE.NOT_CONNECTED;

		#region 進行中の機能
		/// <summary>
		/// Each value other than NONE is a bit position in g_uiRunning_Func; for example
		/// CHANGE_BATTERY_TYPE is 2, so its busy flag is mask value 4.
		/// </summary>
		public enum E_RUNNING_FUNC : byte
		{
			NONE = 0,						// なし

			CHANGE_DATE_TIME,			    // 日時設定中
			CHANGE_BATTERY_TYPE,			// バッテリー設定中
			CHANGE_AUTO_POWER_OFF,			// オートパワーオフ設定中
			START_CARD_READER,				// リーダー開始中
			CARD_FORMAT,					// SDカードフォーマット中
			FACTORY_RESET,					// ファクトリーリセット中
			AUDIO_CALIBRATION,				// オーディオキャリブレーション中

			NUM,
		};
		/// <summary>
		/// Busy bitmask of functions awaiting a device answer; the combo boxes are re-enabled only
		/// when the last set bit clears and the mask returns to 0.
		/// </summary>
		public static uint g_uiRunning_Func = 0;
		#endregion

		#region USBデバイス
		/// <summary>
		/// Opened in CON_StartConnect; its SysEx events feed CON_HandleSysExMessageReceived.
		/// </summary>
		public static InputDevice  g_IDInDevice  = null;
		/// <summary>
		/// Null until CON_StartConnect; CON_Check_MidiOut refuses to send while it is null.
		/// </summary>
		public static OutputDevice g_ODOutDevice = null;
		/// <summary>
		/// Port indexes chosen by CON_ScanDevice; -1 means no matching port was found.
		/// </summary>
		private static int s_iInputDeviceID = -1;
		private static int s_iOutputDeviceID = -1;
		#endregion

		#endregion

		#region 受信成功時に起動する関数のデリゲート
		/// <summary>
		/// Each delegate holds the next step of the CON_RequestAllParameter chain for one reply
		/// type; a new request of the same kind overwrites the previous one.
		/// </summary>
		private static System.Action s_ActReceiveVersionMainProc		= null;
		private static System.Action s_ActReceiveBatteryTypeProc		= null;
		private static System.Action s_ActReceiveAutoPowerOffProc		= null;
		private static System.Action s_ActReceiveRemainTimeProc			= null;
		/// <summary>
		/// Called with the raw identity reply; set by CON_SendIDRequest before the request is sent.
		/// </summary>
		private static System.Action<byte[]> s_ActReceiveIDReplyProc	= null;
		#endregion

		#region スレッド同期用のSynchronizationContext
		/// <summary>
		/// Captured in CON_StartConnect from the calling thread; MIDI callbacks post to it so
		/// handlers run there. If CON_StartConnect runs on a thread without a context, it is null
		/// and posting fails.
		/// </summary>
		static SynchronizationContext context;
		#endregion

		#region ALL=====USB-MIDIデバイス接続デバイス検出
		/// <summary>
		/// Returns true only when both an input and an output port match; the device must then be
		/// opened with CON_StartConnect.
		/// </summary>
		public static bool CON_ScanDevice()
		{
			// Reset first so a device unplugged since the last scan is not reported as found.
			s_iInputDeviceID = -1;
			s_iOutputDeviceID = -1;

			if (InputDevice.DeviceCount > 0) {
				// The loop does not stop at a match, so with several matching ports the highest
				// index wins.
				for (int iCount = 0; iCount < InputDevice.DeviceCount; iCount++) {
					if (IsValidDevice(InputDevice.GetDeviceCapabilities(iCount).name)){
				        s_iInputDeviceID = iCount;
					}
				}
			}
			
			if (OutputDeviceBase.DeviceCount > 0) {
				for (int iCount = 0; iCount < OutputDeviceBase.DeviceCount; iCount++) {
					if(
						IsValidDevice(OutputDeviceBase.GetDeviceCapabilities(iCount).name)) {
				        s_iOutputDeviceID = iCount;
					}
				}
			}

			if (s_iInputDeviceID != -1 && s_iOutputDeviceID != -1) {
				return true;
			} else {
			 	return false;
			}
		}

		/// <summary>
		/// Accepts the exact driver name or any name containing the device name string.
		/// </summary>
		private static bool IsValidDevice (string name)
		{
			if (s_StrDevice_Name_Audio == name) {
				return true;
			}
			if (name.Contains(s_StrDevice_Name))
			{ // ZOOM M3 が含まれていれば OK
				return true;
			}
			return false;
		}
		#endregion

		#region コンボボックス全体の設定
		/// <summary>
		/// Enables or disables both settings combo boxes together; busy operations disable them so
		/// no second change is sent while a reply is pending.
		/// </summary>
		private static void CON_AllComboBoxEnable (bool s_BoEnable)
		{
			Form1.g_Fo1Form1.m3AppCombobox1.Enabled = s_BoEnable;
			Form1.g_Fo1Form1.m3AppCombobox2.Enabled = s_BoEnable;
		}
		#endregion

		#region ALL=====すべて初期化
		/// <summary>
		/// Clears both selections to -1 so nothing shows until parameter dumps arrive, and disables
		/// the boxes.
		/// </summary>
		public static void CON_AllInit()
		{
			Form1.g_Fo1Form1.m3AppCombobox1.SelectedIndex = -1;
			Form1.g_Fo1Form1.m3AppCombobox2.SelectedIndex = -1;
			CON_AllComboBoxEnable (false);
		}
		#endregion

		#region ALL=====M3を接続
		/// <summary>
		/// Returns true once the ports are open and the identity request is sent; the link becomes
		/// CONNECTED later, after the reply chain finishes. Ports already opened are closed on each
		/// failure path before returning false.
		/// </summary>
		public static bool CON_StartConnect()
		{
			// 状態を接続中へ
			g_enumConnected = E_CONNECT_STATE.CONNECTING;
			// Clears busy bits left from a previous session.
			g_uiRunning_Func = 0;
			g_BoClose_Flg = false;
			g_BoRequest_All_Flg	= false;
			
			try {
				g_ODOutDevice = new OutputDevice(s_iOutputDeviceID);
				// Running status off makes every sent message carry its own status byte.
				g_ODOutDevice.RunningStatusEnabled = false;
			} catch (Exception e) {
				MessageBox.Show(e.Message, s_StrError_Message_No_Output_Device, MessageBoxButtons.OK, MessageBoxIcon.Error);
				g_enumConnected = E_CONNECT_STATE.NOT_CONNECTED;
				return false;
			}

			try {
				// Captured before the input device starts so no SysEx event can arrive before the
				// context exists.
				context = SynchronizationContext.Current;
				// Port index from CON_ScanDevice; -1 if no scan succeeded, in which case the
				// constructor's exception is caught below.
				g_IDInDevice = new InputDevice (s_iInputDeviceID, true, true);
				g_IDInDevice.SysExMessageReceived += CON_HandleSysExMessageReceived;

				try {
					// Starts delivery of incoming messages; on failure both ports are closed here
					// because the outer catch would close only the output port.
					g_IDInDevice.StartRecording();
				} catch (Exception e) {
					g_IDInDevice.Close();
					g_ODOutDevice.Close();
					MessageBox.Show(e.Message, s_StrError_Message_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					g_enumConnected = E_CONNECT_STATE.NOT_CONNECTED;
					return false;
				}

				// IDリクエストを送ってから受信
				CON_SendIDRequest(replyData => {

					// 機種が違ったら
					if (!s_bySYSEX_DEVICE_ID.SequenceEqual(replyData.Skip(6).Take(4).ToArray())) {
						// Wrong model: both ports are closed and the ID flag stays false, so any
						// late manufacturer messages are ignored.
						g_IDInDevice.StopRecording();
						g_IDInDevice.Close();
						g_ODOutDevice.Close();
						MessageBox.Show(s_StrError_Message_Illegal_Device, Common.g_StrPC_App_Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
						g_enumConnected = E_CONNECT_STATE.NOT_CONNECTED;
						return;
					}

					// Opens the gate in the receive handler for manufacturer-specific messages.
					g_BoID_OK_Flg = true;

					// 接続に成功したので、M3向けに通知。バージョン情報などのリクエストはそれに対するレスポンスをトリガに行う。
					CON_NoticeAppStart();
				});

				// Reached right after sending the identity request; the reply is handled
				// asynchronously through the callback above.
				return true;
			} catch (Exception err) {
				g_ODOutDevice.Close();
				MessageBox.Show(err.Message, s_StrError_Message_No_Input_Device, MessageBoxButtons.OK, MessageBoxIcon.Error);
				g_enumConnected = E_CONNECT_STATE.NOT_CONNECTED;
				return false;
			}
		}
		#endregion

		#region 通信状態文字列を作る
		/// <summary>
		/// Acts only on a change of state, using label31's current text as the previous state, so
		/// repeated calls with the same state leave the picture alone.
		/// </summary>
		public static void CON_MakeConnectStateString (E_CONNECT_STATE connect_state)
		{
			bool s_BoConnected = false;
			System.Drawing.Image old_image = null;
			if(Form1.g_Fo1Form1.label31.Text.Equals ("Connected")) {
				s_BoConnected = true;
			}

			if(E_CONNECT_STATE.CONNECTED == connect_state) {
				if (!s_BoConnected) {
					old_image = Form1.g_Fo1Form1.pictureBox8.Image;
					// The replaced image is kept in old_image and disposed at the end, after the
					// picture box no longer refers to it.
					Form1.g_Fo1Form1.pictureBox8.Image = MineNor.Properties.Resources.M3_angle;
					Form1.g_Fo1Form1.label31.Text = "Connected";
					CON_AllComboBoxEnable (true);
				}
			} else if (E_CONNECT_STATE.NOT_CONNECTED == connect_state) {
				if (s_BoConnected) {
		    		old_image = Form1.g_Fo1Form1.pictureBox8.Image;
					// Dimmed copy of the device picture shown while disconnected.
					Form1.g_Fo1Form1.pictureBox8.Image 
						= Common.COM_AdjustPictureBoxBrightness (MineNor.Properties.Resources.M3_angle, s_flDisconnectedBrightnessDelta);
					// Clears the firmware version text shown while connected.
					Form1.g_Fo1Form1.label36.Text = "";
					Form1.g_Fo1Form1.label31.Text = "Disconnected";
		    		CON_AllComboBoxEnable (false);
		    	}
			}
			if(old_image != null) {
		    	old_image.Dispose();
		    }
		}
		#endregion

		#region SDカードの残り時間の状態更新
		/// <summary>
		/// With reset_string true, data is not read and the labels show placeholder dashes;
		/// otherwise byte 6 equal to 1 selects decoding and any other value also shows
		/// placeholders.
		/// </summary>
		public static void CON_UpdateSdRemainTime (byte[] data, bool reset_string)
		{
			string s_StrSd_Remain_Time = "--:--:--";
			string s_StrSd_Card_Storage = "-- GB / -- GB Used";
			ulong  s_ullSDCard_Size = 0;
			ulong  s_ullStorage_Size = 0;
			// Card size starts at byte 10; the storage value follows at byte 20, ten bytes each.
			uint nData_Index = 10;

			if(!reset_string) {
				if(0x01 == data [6]) { // SDカードを挿入している
					// Bytes 7 to 9 are hours, minutes and seconds, padded to two digits each, for
					// example 1, 5, 9 becomes "01:05:09".
					s_StrSd_Remain_Time = string.Format ("{0:D2}:{1:D2}:{2:D2}", data [7], data [8], data [9]);
					// Sizes are sent as 7-bit groups, least significant first, because SysEx data
					// bytes cannot use the top bit. For example, group bytes 0, 0, 0, 0, 8 give 8
					// << 28 = 2147483648 bytes.
					s_ullSDCard_Size  = data [nData_Index++];
					s_ullSDCard_Size += (ulong)data [nData_Index++] << 7;
					s_ullSDCard_Size += (ulong)data [nData_Index++] << 14;
					s_ullSDCard_Size += (ulong)data [nData_Index++] << 21;
					s_ullSDCard_Size += (ulong)data [nData_Index++] << 28;
					s_ullSDCard_Size += (ulong)data [nData_Index++] << 35;
					s_ullSDCard_Size += (ulong)data [nData_Index++] << 42;
					s_ullSDCard_Size += (ulong)data [nData_Index++] << 49;
					s_ullSDCard_Size += (ulong)data [nData_Index++] << 56;
					s_ullSDCard_Size += (ulong)data [nData_Index++] << 63;

					s_ullStorage_Size  = data [nData_Index++];
					s_ullStorage_Size += (ulong)data [nData_Index++] << 7;
					s_ullStorage_Size += (ulong)data [nData_Index++] << 14;
					s_ullStorage_Size += (ulong)data [nData_Index++] << 21;
					s_ullStorage_Size += (ulong)data [nData_Index++] << 28;
					s_ullStorage_Size += (ulong)data [nData_Index++] << 35;
					s_ullStorage_Size += (ulong)data [nData_Index++] << 42;
					s_ullStorage_Size += (ulong)data [nData_Index++] << 49;
					s_ullStorage_Size += (ulong)data [nData_Index++] << 56;
					s_ullStorage_Size += (ulong)data [nData_Index++] << 63;

					s_StrSd_Card_Storage = string.Format("{0} / {1} Used", CON_GetSizeString (s_ullSDCard_Size), CON_GetSizeString (s_ullStorage_Size));
				}
			}

			Form1.g_Fo1Form1.label38.Text = s_StrSd_Remain_Time;
			Form1.g_Fo1Form1.label37.Text = s_StrSd_Card_Storage;
			// Text changes resize the labels, so Left is recomputed to keep their right edges at
			// the fixed coordinate.
			Form1.g_Fo1Form1.label38.Left = s_iSD_Card_Remain_Time_Right_End -  Form1.g_Fo1Form1.label38.Width;
			Form1.g_Fo1Form1.label37.Left = s_iSD_Card_Remain_Time_Right_End -  Form1.g_Fo1Form1.label37.Width;
		}

		#region size文字列取得
		/// <summary>
		/// Formats a byte count as seven characters, value plus " MB" or " GB": MB below 1024 MB,
		/// otherwise GB. Values under 10 get two decimals, 10 to 99 one decimal, 100 and up none.
		/// Decimals are truncated, not rounded.
		/// </summary>
		static string CON_GetSizeString (ulong size)
		{
			char[] s_cSize_Str = {' ', ' ', ' ', ' ', ' ', ' ', 'B'};	//XXX.X MB or GB
			// Integer divisions drop remainders at each step, so the fractions below come from
			// these truncated values.
			ulong  s_ullSize = size / 1024;								//Size取得( kb単位 )
			ulong  s_ullSize_Mb = s_ullSize / 1024;						//Mb計算
			ulong  s_ullSize_Gb = s_ullSize_Mb / 1024;					//Gb計算
			ulong  s_ullSize_Tmp = 0;
			ulong  s_ullThousands = 0;
			ulong  s_ullHundreds = 0;
			ulong  s_ullTens = 0;
			ulong  s_ullOnes = 0;
			ulong  s_ullLists = 0;

			s_cSize_Str [4] = ' ';
			if(s_ullSize_Mb < 1024) {
				s_ullSize_Tmp = s_ullSize_Mb;
				s_cSize_Str [5] = 'M';
			} else {
				s_ullSize_Tmp = s_ullSize_Gb;
				s_cSize_Str [5] = 'G';
			}
			// Digits are written as 48 plus the digit, 48 being the character '0'.
			s_ullThousands = s_ullSize_Tmp / 1000;
			if (0 != s_ullThousands) {
				s_cSize_Str [0] = (char)(48 + s_ullThousands);
			} else {
				s_cSize_Str [0] = ' ';
			}
			s_ullSize_Tmp = s_ullSize_Tmp % 1000;
			s_ullHundreds = s_ullSize_Tmp / 100;
			if(0 != s_ullHundreds || 0 != s_ullThousands) {
				s_cSize_Str [1] = (char)(48 + s_ullHundreds);
			} else {
				s_cSize_Str [1] = ' ';
			}
			s_ullSize_Tmp = s_ullSize_Tmp % 100;
			s_ullTens = s_ullSize_Tmp / 10;
			if(0 != s_ullTens || 0 != s_ullHundreds || 0 != s_ullThousands) {
				s_cSize_Str [2] = (char)(48 + s_ullTens);
			} else {
				s_cSize_Str [2] = ' ';
			}
			s_ullOnes = s_ullSize_Tmp % 10;
			// Two or more integer digits: either one decimal for 10 to 99 or right-aligned whole
			// digits for 100 and up.
			if(0 != s_ullTens || 0 != s_ullHundreds || 0 != s_ullThousands) {
				if (0 == s_ullHundreds && 0 == s_ullThousands) {
					// Two-digit case: for 15872 MB, Gb is 15, giving '1', '5', '.', then (15872 %
					// 1024) * 10 / 1024 = 512 * 10 / 1024 = 5, so "15.5 GB".
					s_cSize_Str [0] = (char)(48 + s_ullTens);
					s_cSize_Str [1] = (char)(48 + s_ullOnes);
					s_cSize_Str [2] = '.';
					if(s_ullSize_Mb < 1024) {
						s_ullLists = (s_ullSize % 1024) * 10;
						s_ullLists = s_ullLists / 1024;
					} else {
						s_ullLists = (s_ullSize_Mb % 1024) * 10;
						s_ullLists = s_ullLists / 1024;
					}
					s_cSize_Str [3] = (char)(48 + s_ullLists);
				} else {
					// Three or more digits: for 512 MB the characters are ' ', '5', '1', '2', so "
					// 512 MB".
					s_cSize_Str [3] = (char)(48 + s_ullOnes);
				}
			} else {
				// Single digit case: for 3584 MB, Gb is 3, tenths are 512 * 10 / 1024 = 5 and
				// hundredths (512 * 100 / 1024) % 10 = 0, giving "3.50 GB".
				s_cSize_Str [0] = (char)(48 + s_ullOnes);
				s_cSize_Str [1] = '.';
				if(s_ullSize_Mb < 1024) {
					s_ullLists = (s_ullSize % 1024) * 10;
					s_ullLists = s_ullLists / 1024;
				} else {
					s_ullLists = (s_ullSize_Mb % 1024) * 10;
					s_ullLists = s_ullLists / 1024;
				}
				s_cSize_Str [2] = (char)(48 + s_ullLists);
				if(s_ullSize_Mb < 1024) {
					s_ullLists = (((s_ullSize % 1024) * 100) / 1024) % 10;
				} else {
					s_ullLists = (((s_ullSize_Mb % 1024) * 100) / 1024) % 10;
				}
				s_cSize_Str [3] = (char)(48 + s_ullLists);
			}

			return new string (s_cSize_Str);
		}
		#endregion
		#endregion

		#region M3からのレスポンスを受信
		/// <summary>
		/// Runs on the MIDI input thread, so all handling is posted to the captured context. Byte 1
		/// selects the branch: manufacturer messages go to the function-code switch, universal
		/// messages only to the identity-reply callback.
		/// </summary>
		static void CON_HandleSysExMessageReceived(object sender, SysExMessageEventArgs e)
		{
			context.Post(dummy => {
				// Bytes are read inside the posted delegate, so the message object is captured and
				// read later on the context's thread.
				byte[] aReceiveMessage = e.Message.GetBytes(); //受信メッセージ
				if (s_bySYSEX_ZOOM_ID == aReceiveMessage[1]) {	//        ZOOMのシステムエクスクルーシブなら
					if(!g_BoID_OK_Flg) {
						return;
					}
					// Byte 4 is the function code after the F0, 52, channel and 00 prefix.
					switch (aReceiveMessage[4]) {			//FUNCTIONコード
						case (byte)E_FUNCTION_TYPE.EDIT_BUFFER_DUMP:
						break;
						case (byte)E_FUNCTION_TYPE.RESPONDENCE:							//            動作応答
					    	CON_RespondenceReceived (aReceiveMessage);
						break;
						case (byte)E_FUNCTION_TYPE.VERSION_REPLY:							//            バージョン情報返信
					    	CON_VersionReceived (aReceiveMessage);
						break;
						case (byte)E_FUNCTION_TYPE.PARAM_DATA_DUMP:
							CON_ParameterReceived (aReceiveMessage);
						break;
						case (byte)E_FUNCTION_TYPE.RECORDER_EDITOR_MESSAGE:
							CON_EditorMessageReceived (aReceiveMessage);	// Recorder編集機能	
						break;

						default:
						break;
					}
				} else if (s_bySYSEX_UNIVERSAL_ID == aReceiveMessage[1]) {
					// Bytes 3 and 4 must be 06 and 02, the identity reply; the callback is only
					// present after CON_SendIDRequest.
					if (((byte)E_SYSEX_UNIVERSAL.FUNCTION_GENERALINFO == aReceiveMessage[3])                     //                 汎用メッセージID
						&& ((byte)E_SYSEX_UNIVERSAL.GENERALINFO_REPLY == aReceiveMessage[4]) && null != s_ActReceiveIDReplyProc){
						s_ActReceiveIDReplyProc(aReceiveMessage);
					}
				}
				return;
			}, null);
		}
		#endregion

		#region M3への通知
		/// <summary>
		/// Tells the device the app has started; the device answers with RECEIVE_STARTAPP, which
		/// starts the parameter read. The send runs on a pool thread.
		/// </summary>
		public static void CON_NoticeAppStart()
		{
			if (CON_Check_MidiOut()) {
				Task.Run(() => {
					byte[] NoticeAppStartData = new byte[] {//      F0		: Status Byte						  
																    s_bySYSEX_STATUS_BYTE,
																	//      52		: Device ID :ZOOM																	 
																	s_bySYSEX_ZOOM_ID,
																	//      00		: Midi CH
																	(byte)E_MIDI_CH.MIDI_CH1,
																	//      00		: Function ID							  
																	(byte)E_FUNCTION_TYPE.RESPONDENCE,
																	//      52		: Sub Function ID
																	(byte)E_FUNCTION_TYPE.START_PC_APP,
																	//      F7		: EOX Byte				   				  
																	s_bySYSEX_END};
					g_ODOutDevice.Send(new SysExMessage(NoticeAppStartData));
				});
			}
		}

		/// <summary>
		/// Sends the matching stop notice with sub function STOP_PC_APP.
		/// </summary>
		public static void CON_NoticeAppStop()
		{
			if (CON_Check_MidiOut()) {
				Task.Run(() => {
					byte[] NoticeAppStopData = new byte[] {//      F0		: Status Byte						  
																    s_bySYSEX_STATUS_BYTE,
																	//      52		: Device ID :ZOOM																	 
																	s_bySYSEX_ZOOM_ID,
																	//      00		: Midi CH
																	(byte)E_MIDI_CH.MIDI_CH1,
																	//      00		: Function ID							  
																	(byte)E_FUNCTION_TYPE.RESPONDENCE,
																	//      53		: Sub Function ID
																	(byte)E_FUNCTION_TYPE.STOP_PC_APP,
																	//      F7		: EOX Byte				   				  
																	s_bySYSEX_END};
					g_ODOutDevice.Send(new SysExMessage(NoticeAppStopData));
				});
			}
		}
		#endregion

		#region M3へバージョン要求送信
		/// <summary>
		/// Stores the continuation before sending so it exists when the reply is posted to the
		/// context; it runs only while g_BoRequest_All_Flg is set.
		/// </summary>
		static void CON_RequestFirmwareVersionMain (System.Action receiveCompleteProc)
		{
			if (CON_Check_MidiOut()) {
				s_ActReceiveVersionMainProc = receiveCompleteProc;

				Task.Run(() => {
					byte[] RequestVersionMain = new byte[] {//      F0		: Status Byte						  
															s_bySYSEX_STATUS_BYTE,
															//      52		: Device ID :ZOOM																	 
															s_bySYSEX_ZOOM_ID,
															//      00		: Midi CH
															(byte)E_MIDI_CH.MIDI_CH1,
															//      00		: Function ID							  
															(byte)E_FUNCTION_TYPE.RESPONDENCE,
															//      10		: Sub Function ID
															(byte)E_FUNCTION_TYPE.VERSION_REQUEST,
															//      01		: Main Program
															(byte)E_VERSION_TYPE.MAIN,
															//      F7		: EOX Byte				   				  
															s_bySYSEX_END};
					g_ODOutDevice.Send(new SysExMessage(RequestVersionMain));
				});
			}
		}
		#endregion

		#region M3へバッテリータイプ要求送信
		/// <summary>
		/// Asks for the battery type dump; the reply arrives as PARAM_DATA_DUMP with category
		/// BATTERY_TYPE at byte 5.
		/// </summary>
		static void CON_RequestParameterBatteryType (System.Action receiveCompleteProc)
		{
			if (CON_Check_MidiOut()) {
				s_ActReceiveBatteryTypeProc = receiveCompleteProc;

				Task.Run(() => {
					byte[] RequestBatteryType = new byte[] {//      F0		: Status Byte						  
																    s_bySYSEX_STATUS_BYTE,
																	//      52		: Device ID :ZOOM																	 
																	s_bySYSEX_ZOOM_ID,
																	//      00		: Midi CH
																	(byte)E_MIDI_CH.MIDI_CH1,
																	//      00		: Function ID							  
																	(byte)E_FUNCTION_TYPE.RESPONDENCE,
																	//      46		: Sub Function ID
																	(byte)E_FUNCTION_TYPE.PARAM_DATA_DUMP_REQUEST,
																	//      01		: Data Top Pos
																	(byte)E_PARAM_TYPE.BATTERY_TYPE,
																	//      F7		: EOX Byte				   				  
																	s_bySYSEX_END};
					g_ODOutDevice.Send(new SysExMessage(RequestBatteryType));
				});
			}
		}
		#endregion

		#region M3へオートパワーオフ要求送信
		/// <summary>
		/// Asks for the auto power off dump; the reply arrives as PARAM_DATA_DUMP with category
		/// AUTO_POWER_OFF.
		/// </summary>
		static void CON_RequestParameterAutoPowerOff (System.Action receiveCompleteProc)
		{
			if (CON_Check_MidiOut()) {
				s_ActReceiveAutoPowerOffProc = receiveCompleteProc;

				Task.Run(() => {
					byte[] RequestAutoPowerOff = new byte[] {//      F0		: Status Byte						  
																    s_bySYSEX_STATUS_BYTE,
																	//      52		: Device ID :ZOOM																	 
																	s_bySYSEX_ZOOM_ID,
																	//      00		: Midi CH
																	(byte)E_MIDI_CH.MIDI_CH1,
																	//      00		: Function ID							  
																	(byte)E_FUNCTION_TYPE.RESPONDENCE,
																	//      46		: Sub Function ID
																	(byte)E_FUNCTION_TYPE.PARAM_DATA_DUMP_REQUEST,
																	//      02		: Data Top Pos
																	(byte)E_PARAM_TYPE.AUTO_POWER_OFF,
																	//      F7		: EOX Byte				   				  
																	s_bySYSEX_END};
					g_ODOutDevice.Send(new SysExMessage(RequestAutoPowerOff));
				});
			}
		}
		#endregion

		#region M3へレコーダーエディター機能送信
		#region SDカードの残り時間要求
		/// <summary>
		/// Asks for SD card time and size; the reply is SD_CARD_REMAIN_TIME_SEND, handled in
		/// CON_EditorMessageReceived.
		/// </summary>
		private static void CON_RequestRemainTime (System.Action receiveCompleteProc)
		{
			if (CON_Check_MidiOut()) {
				s_ActReceiveRemainTimeProc = receiveCompleteProc;

				Task.Run(() => {
					byte[] RequestRemainTime = new byte[] {//      F0		: Status Byte						  
																    s_bySYSEX_STATUS_BYTE,
																	//      52		: Device ID :ZOOM																	 
																	s_bySYSEX_ZOOM_ID,
																	//      00		: Midi CH
																	(byte)E_MIDI_CH.MIDI_CH1,
																	//      00		: Function ID							  
																	(byte)E_FUNCTION_TYPE.RESPONDENCE,
																	//      67		: Sub Function ID
																	(byte)E_FUNCTION_TYPE.RECORDER_EDITOR_MESSAGE,
																	//      01		: Data
																	(byte)E_RECORDER_EDITOR_MESSAGE_TYPE.SD_CARD_REMAIN_TIME_REQUEST,
																	//      F7		: EOX Byte				   				  
																	s_bySYSEX_END};
					g_ODOutDevice.Send(new SysExMessage(RequestRemainTime));
				});
			}
		}
		#endregion

		#region SDカードリーダー開始・フォーマット・ファクトリーリセット要求
		public static void CON_RequestCardReader ()
		{
			CON_RequestEditorFunction (s_StrPopup_Message_Card_Reader, E_RUNNING_FUNC.START_CARD_READER, E_RECORDER_EDITOR_MESSAGE_TYPE.START_SD_CARD_READER);
		}

		public static void CON_RequestCardFormat ()
		{
			CON_RequestEditorFunction (s_StrPopup_Message_Card_Format, E_RUNNING_FUNC.CARD_FORMAT, E_RECORDER_EDITOR_MESSAGE_TYPE.SD_CARD_FORMAT_REQUEST);
		}

		public static void CON_RequestFactoryReset ()
		{
			CON_RequestEditorFunction (s_StrPopup_Message_Factory_Reset, E_RUNNING_FUNC.FACTORY_RESET, E_RECORDER_EDITOR_MESSAGE_TYPE.FACTORY_RESET_REQUEST);
		}

		/// <summary>
		/// Asks with the popup string and, on Yes, marks the function busy, disables the combo boxes
		/// and sends the request. The recorder's reply clears the busy bit.
		/// </summary>
		private static void CON_RequestEditorFunction (string popup_message, E_RUNNING_FUNC running_func, E_RECORDER_EDITOR_MESSAGE_TYPE message_type)
		{
			if (DialogResult.Yes != MessageBox.Show(popup_message, Common.g_StrPC_App_Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning)) {
				return;
			}
			if (CON_Check_MidiOut()) {
				// Sets the busy bit for this function; the reply handlers in
				// CON_EditorMessageReceived clear the card format and factory reset bits, while no
				// reply handled there clears START_CARD_READER.
				g_uiRunning_Func |= 1u << ((int)running_func);
				CON_AllComboBoxEnable (false);

				Task.Run(() => {
					byte[] RequestFunction = new byte[] {//      F0		: Status Byte
																    s_bySYSEX_STATUS_BYTE,
																	//      52		: Device ID
																	s_bySYSEX_ZOOM_ID,
																	//      00		: Midi CH
																	(byte)E_MIDI_CH.MIDI_CH1,
																	//      00		: Function ID
																	(byte)E_FUNCTION_TYPE.RESPONDENCE,
																	//      67		: Sub Function ID
																	(byte)E_FUNCTION_TYPE.RECORDER_EDITOR_MESSAGE,
																	//      XX		: Data
																	(byte)message_type,
																	//      F7		: EOX Byte
																	s_bySYSEX_END};
					g_ODOutDevice.Send(new SysExMessage(RequestFunction));
				});
			}
		}
		#endregion
		#endregion

		#region M3からの動作応答を受信
		/// <summary>
		/// Byte 5 selects the answer. Each acknowledgement clears its own busy bit only if it was
		/// set, and re-enables the combo boxes only when no other bit remains.
		/// </summary>
		private static void CON_RespondenceReceived(byte[] data) {
			switch (data[5]) {
			case (byte)E_RESPONDENCE_TYPE.ACK_DATETIME:
				{
					// 日時設定中ならコンボボックスを有効化
					if (((g_uiRunning_Func >> ((int)E_RUNNING_FUNC.CHANGE_DATE_TIME)) & 1) == 1)
					{
						g_uiRunning_Func &= ~(1u << ((int)E_RUNNING_FUNC.CHANGE_DATE_TIME));
						if (g_uiRunning_Func == (int)E_RUNNING_FUNC.NONE)
						{
							CON_AllComboBoxEnable (true);
						}
					}
				}
				break;
			case (byte)E_RESPONDENCE_TYPE.ACK_BATTERYTYPE:
				{
					// バッテリー設定中ならコンボボックスを有効化
					if (((g_uiRunning_Func >> ((int)E_RUNNING_FUNC.CHANGE_BATTERY_TYPE)) & 1) == 1)
					{
						g_uiRunning_Func &= ~(1u << ((int)E_RUNNING_FUNC.CHANGE_BATTERY_TYPE));
						if (g_uiRunning_Func == (int)E_RUNNING_FUNC.NONE)
						{
							CON_AllComboBoxEnable (true);
						}
					}
				}
				break;
			case (byte)E_RESPONDENCE_TYPE.ACK_AUTOPOWEROFF:
				{
					// オートパワーオフ設定中ならコンボボックスを有効化
					if (((g_uiRunning_Func >> ((int)E_RUNNING_FUNC.CHANGE_AUTO_POWER_OFF)) & 1) == 1)
					{
						g_uiRunning_Func &= ~(1u << ((int)E_RUNNING_FUNC.CHANGE_AUTO_POWER_OFF));
						if (g_uiRunning_Func == (int)E_RUNNING_FUNC.NONE)
						{
							CON_AllComboBoxEnable (true);
						}
					}
				}
				break;
			case (byte)E_RESPONDENCE_TYPE.RECEIVE_STARTAPP:
				CON_RequestAllParameter(true);
				// Runs after the read chain starts, so CHANGE_DATE_TIME becomes busy while the
				// chain is pending.
				CON_SendDateTime (DateTime.Now);
				break;
			case (byte)E_RESPONDENCE_TYPE.RECEIVE_ENDAPP: // 終了命令
				Form1.g_Fo1Form1.Close();
				break;
			}
		}
		#endregion

		#region M3へIDリクエストメッセージ送信
		/// <summary>
		/// Sends the MIDI standard identity request synchronously; the callback is stored first so
		/// the posted reply always finds it.
		/// </summary>
		private static void CON_SendIDRequest(System.Action<byte[]> receiveCompleteProc)
		{
			if (CON_Check_MidiOut()) {
				byte[] midiId = new byte[] {
											//      F0		: Status Byte						  
												s_bySYSEX_STATUS_BYTE,
											//      7E		: Device ID :Universal
												s_bySYSEX_UNIVERSAL_ID,
											//      00		: Midi CH
												(byte)E_MIDI_CH.MIDI_CH1,
											//      06		: Sub ID  
												(byte)E_SYSEX_UNIVERSAL.FUNCTION_GENERALINFO,
											//      01		: Inquiry Message
												(byte)E_SYSEX_UNIVERSAL.GENERALINFO_REQUEST,
											//      F7		: EOX Byte				   				  
												s_bySYSEX_END};
				s_ActReceiveIDReplyProc = receiveCompleteProc;
				g_ODOutDevice.Send(new SysExMessage(midiId));
			}
		}
		#endregion

		#region M3への送信成功か否かを返す
		/// <summary>
		/// Guard used by every send path; shows an error box and returns false when the output port
		/// was never opened.
		/// </summary>
		static bool CON_Check_MidiOut()
		{
			if (null == g_ODOutDevice) {
				MessageBox.Show(s_StrError_Message_No_Output_Device, Common.g_StrPC_App_Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;
		}
		#endregion

		#region M3へパラメータ要求送信
		/// <summary>
		/// Chains four requests, each sent from the previous reply's handler: version, battery
		/// type, auto power off, remaining time. With when_connecting true, the last reply marks
		/// the link CONNECTED and re-enables the combo boxes. The flag is cleared at the end so
		/// replies outside the chain do not re-run its steps.
		/// </summary>
		static void CON_RequestAllParameter (bool when_connecting)
		{
			g_BoRequest_All_Flg	= true;

			CON_RequestFirmwareVersionMain (() => {
				CON_RequestParameterBatteryType (() => {
					CON_RequestParameterAutoPowerOff (() => {
						CON_RequestRemainTime (() => {
							if(when_connecting) {
								g_enumConnected = E_CONNECT_STATE.CONNECTED;
								CON_MakeConnectStateString (E_CONNECT_STATE.CONNECTED);
								CON_AllComboBoxEnable (true);
								// Clears all busy bits, including CHANGE_DATE_TIME set by the
								// clock sync sent alongside the chain.
								g_uiRunning_Func = 0;
								g_BoClose_Flg = false;
							}
							g_BoRequest_All_Flg	= false;
						});
					});
				});
			});
		}
		#endregion

		#region バージョン文字列を取得
		/// <summary>
		/// Bytes 6-9 are four ASCII digits. For example, "0120" becomes "01.20" and then "1.20".
		/// Only the four digits are decoded, so the trailing zero byte stays out of the string.
		/// </summary>
		static void CON_VersionReceived (byte[] data)
		{
		    // Bytes 6 to 9 are copied into a five-byte buffer with a trailing zero byte.
		    byte[] ver = new byte[s_iVER_DATA_SIZE + 1];
		    Array.Copy (data, 6, ver, 0, s_iVER_DATA_SIZE);
		    ver [s_iVER_DATA_SIZE] = 0x00;
		    string version_string = Encoding.UTF8.GetString(ver, 0, s_iVER_DATA_SIZE); // バージョン文字列(4桁)

			version_string = version_string.Insert(2, "."); // ３文字目にドット
			if (version_string[0] == '0') {
				version_string = version_string.Remove(0, 1); // 最初の文字が０だったら消去
			}
			// Byte 5 holds the E_VERSION_TYPE; only MAIN updates the label and advances the chain.
			switch (data [5]) {
		    	case (byte)E_VERSION_TYPE.MAIN: // 情報受信
		        	Form1.g_Fo1Form1.label36.Text = "Ver." + version_string;

					if(g_BoRequest_All_Flg) {
						if(null != s_ActReceiveVersionMainProc) {
							s_ActReceiveVersionMainProc();
						}
					}
				break;
				default:
				break;
			}
		}
		#endregion

		#region パラメータを受信
		/// <summary>
		/// Byte 5 is the parameter category and byte 6 its value; the value is stored in the static
		/// field, then mirrored into the matching combo box.
		/// </summary>
		static void CON_ParameterReceived (byte[] data)
		{
		    int nParameter = data[6];
		
		    switch (data [5]) {
		    	case (byte)E_PARAM_TYPE.BATTERY_TYPE:
					g_enumBattery_Type = (E_BATTERY_TYPE)nParameter;
					switch (g_enumBattery_Type) {
					    case E_BATTERY_TYPE.ALKALINE:
							// Setting SelectedIndex can raise the combo box's change events.
							Form1.g_Fo1Form1.m3AppCombobox1.SelectedIndex = 0;
						break;
					    case E_BATTERY_TYPE.NIMH:
							Form1.g_Fo1Form1.m3AppCombobox1.SelectedIndex = 1;
						break;
					    case E_BATTERY_TYPE.LITHIUM:
							Form1.g_Fo1Form1.m3AppCombobox1.SelectedIndex = 2;
						break;
					}
					
					if(g_BoRequest_All_Flg) {
						if(null != s_ActReceiveBatteryTypeProc) {
							s_ActReceiveBatteryTypeProc();
						}
					}
		    	break;
				case (byte)E_PARAM_TYPE.AUTO_POWER_OFF:
					g_enumAuto_Power_Off = (E_AUTO_POWER_OFF)nParameter;
					switch (g_enumAuto_Power_Off) {
					    case E_AUTO_POWER_OFF.AUTO_POWER_OFF_10MIN:
							Form1.g_Fo1Form1.m3AppCombobox2.SelectedIndex = 0;
						break;
					    case E_AUTO_POWER_OFF.AUTO_POWER_OFF_60MIN:
							Form1.g_Fo1Form1.m3AppCombobox2.SelectedIndex = 1;
						break;
					    case E_AUTO_POWER_OFF.AUTO_POWER_OFF_10HOUR:
							Form1.g_Fo1Form1.m3AppCombobox2.SelectedIndex = 2;
						break;
					    case E_AUTO_POWER_OFF.AUTO_POWER_OFF_OFF:
							Form1.g_Fo1Form1.m3AppCombobox2.SelectedIndex = 3;
						break;
					}
					
					if(g_BoRequest_All_Flg) {
						if(null != s_ActReceiveAutoPowerOffProc) {
							s_ActReceiveAutoPowerOffProc();
						}
					}
		        break;
		    }
		}
		#endregion

		#region レコーダーエディター受信
		private static void CON_EditorMessageReceived (byte[] data)
		{
			// Byte 5 selects the recorder message type; types not listed here are ignored.
			switch(data[5]) {
				case (byte)E_RECORDER_EDITOR_MESSAGE_TYPE.SD_CARD_REMAIN_TIME_SEND:
					// Refreshes the SD labels; within the connect chain this reply is the last
					// step.
					CON_UpdateSdRemainTime (data, false);

					if(g_BoRequest_All_Flg) {
						if(null != s_ActReceiveRemainTimeProc) {
							s_ActReceiveRemainTimeProc();
						}
					}
				break;
				case (byte)E_RECORDER_EDITOR_MESSAGE_TYPE.SD_CARD_FORMAT_FINISHED:
					// Completion counts only if a format was requested from this app, that is, its
					// busy bit is set.
					if (((g_uiRunning_Func >> ((int)E_RUNNING_FUNC.CARD_FORMAT)) & 1) == 1) {
						g_uiRunning_Func &= ~(1u << ((int)E_RUNNING_FUNC.CARD_FORMAT));
						if (g_uiRunning_Func == (int)E_RUNNING_FUNC.NONE) {
							CON_AllComboBoxEnable (true);
						}
						// Re-requests the SD time and size so the labels show the formatted card.
						CON_RequestRemainTime (() => {
							g_BoRequest_All_Flg	= false;
						});
					}
				break;
				case (byte)E_RECORDER_EDITOR_MESSAGE_TYPE.SD_CARD_FORMAT_ERROR:
					if (((g_uiRunning_Func >> ((int)E_RUNNING_FUNC.CARD_FORMAT)) & 1) == 1) {
						g_uiRunning_Func &= ~(1u << ((int)E_RUNNING_FUNC.CARD_FORMAT));
						if (g_uiRunning_Func == (int)E_RUNNING_FUNC.NONE) {
							CON_AllComboBoxEnable (true);
						}
						// A format error is reported as a missing card.
						MessageBox.Show (s_StrError_Message_No_SD_Card, Common.g_StrPC_App_Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				break;
				case (byte)E_RECORDER_EDITOR_MESSAGE_TYPE.FACTORY_RESET_FINISHED:
					if (((g_uiRunning_Func >> ((int)E_RUNNING_FUNC.FACTORY_RESET)) & 1) == 1) {
						g_uiRunning_Func &= ~(1u << ((int)E_RUNNING_FUNC.FACTORY_RESET));
						if (g_uiRunning_Func == (int)E_RUNNING_FUNC.NONE) {
							CON_AllComboBoxEnable (true);
						}
						// After a reset the clock is sent again and every parameter re-read;
						// passing false leaves the connection state as it is.
						CON_SendDateTime (DateTime.Now);
						CON_RequestAllParameter (false);
					}
				break;
			}
		}
		#endregion

		#region M3へパラメータ変更の送信
		/// <summary>
		/// Marks battery type or auto power off busy until its acknowledgement arrives, then sends
		/// category and value as a PARAMETER_CHANGE. Other categories are sent without a busy bit.
		/// </summary>
		public static void CON_SendParameterChange (byte prm_type, byte val)
		{
			if (CON_Check_MidiOut()) {
				switch ((E_PARAM_TYPE)prm_type) {
					case E_PARAM_TYPE.BATTERY_TYPE:
						// Shifting 1 by CHANGE_BATTERY_TYPE (2) sets mask value 4.
						g_uiRunning_Func |= 1 << ((int)E_RUNNING_FUNC.CHANGE_BATTERY_TYPE);
					break;
					case E_PARAM_TYPE.AUTO_POWER_OFF:
						g_uiRunning_Func |= 1 << ((int)E_RUNNING_FUNC.CHANGE_AUTO_POWER_OFF);
					break;
					default:
					break;
				}
				Task.Run(() => {
					byte[] ParameterSendData = new byte[] {
													//      F0		: Status Byte						  
														s_bySYSEX_STATUS_BYTE,
													//      52		: Device ID :ZOOM																	 
														s_bySYSEX_ZOOM_ID,
													//      00		: Midi CH
														(byte)E_MIDI_CH.MIDI_CH1,
													//      00		: Function ID							  
														(byte)E_FUNCTION_TYPE.RESPONDENCE,
													//      31		: Sub Function ID
														(byte)E_FUNCTION_TYPE.PARAMETER_CHANGE,
													//      XX		: Parameter Category Code							  
														prm_type,
													//      XX		: Parameter							  
														val,
													//      F7		: EOX Byte				   				  
														s_bySYSEX_END };
					g_ODOutDevice.Send(new SysExMessage(ParameterSendData));
				});
			}
		}
		#endregion

		#region M3へ機能実行命令送信
		/// <summary>
		/// Disables the combo boxes and sets CHANGE_DATE_TIME busy; ACK_DATETIME clears the bit and
		/// re-enables them if no other bit is set.
		/// </summary>
		public static void CON_SendDateTime (DateTime date_time)
		{
			if (CON_Check_MidiOut()) {
				CON_AllComboBoxEnable (false);

				g_uiRunning_Func |= 1 << ((int)E_RUNNING_FUNC.CHANGE_DATE_TIME);
				Task.Run(() => {
					byte[] FunctionData = new byte[] {
														//      F0		: Status Byte						  
															s_bySYSEX_STATUS_BYTE,
														//      52		: Device ID :ZOOM																	 
															s_bySYSEX_ZOOM_ID,
														//      00		: Midi CH
															(byte)E_MIDI_CH.MIDI_CH1,
														//      00		: Function ID							  
															(byte)E_FUNCTION_TYPE.RESPONDENCE,
														//      31		: Sub Function ID
															(byte)E_FUNCTION_TYPE.PARAMETER_CHANGE,
														//      00		: Date Time
															(byte)E_PARAM_TYPE.DATE_TIME,
														//      xx xx xx xx xx xx xx : Year(2), Month, Date, Hour, Minute, Sec.
															0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
														//      F7		: EOX Byte				   				  
															s_bySYSEX_END};
					// The year is split into Year / 100 and Year % 100, so each byte stays below
					// 100 and inside the 7-bit SysEx data range.
					FunctionData[06] = (byte)(date_time.Year / 100);
					FunctionData[07] = (byte)(date_time.Year % 100);
					FunctionData[08] = (byte)(date_time.Month);
					FunctionData[09] = (byte)(date_time.Day);
					// Hours, minutes and seconds come from TimeOfDay, which gives the same values
					// as Hour, Minute and Second.
					FunctionData[10] = (byte)(date_time.TimeOfDay.Hours);
					FunctionData[11] = (byte)(date_time.TimeOfDay.Minutes);
					FunctionData[12] = (byte)(date_time.TimeOfDay.Seconds);
					g_ODOutDevice.Send(new SysExMessage(FunctionData));
				});
			}
		}
		#endregion
	}
}
