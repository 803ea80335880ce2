/*
 * Runs the folder browser on Form1: it lists the subfolders and .wav files of the current folder
 * in listView1, moves into or up folders, and checks a chosen file's bext chunk before handing it
 * to Player. The static fields carry state shared across the program. g_StDirecotryPath is the
 * folder shown, g_StPlayFilePath and g_WFRReader hold the file being played, and g_BoMSFormat is
 * set by the bext check and read by Export. FB_ChangeFileList caches the last listing, so repeated
 * refreshes, such as from timerFolderCheck, rebuild listView1 only when the folder contents
 * change. The last folder is kept in the current user's registry between runs.
 */
using Microsoft.Win32;
using NAudio.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MineNor
{
    class FileBrowser
    {
        /// <summary>
        /// Image indices for listView1: 0 marks a folder, 1 marks a wav file.
        /// </summary>
        public enum FILE_ICON
        {
            DIRECTORY = 0,
            WAVFILE
        };

        /// <summary>
        /// A file is accepted only if its bext originator field contains this text.
        /// </summary>
        internal const string s_StCheckOriginatorStr         = "ZOOM M3";
        /// <summary>
        /// If the coding history contains this text, g_BoMSFormat is set, and mid-side decoding is
        /// applied.
        /// </summary>
        private const string s_StCheckMSStr                 = "MSRAW=ON";

        public static string                g_StPlayFilePath,
                                            g_StDirecotryPath;

        public static NAudio.Wave.WaveFileReader
                                            g_WFRReader;

        /// <summary>
        /// Holds the folder to restore if entering a subfolder fails.
        /// </summary>
        private static string               s_StBefDirecotryPath;

        public static bool                  g_BoMSFormat = false;

        /// <summary>
        /// The listing last shown in listView1, compared against fresh listings to detect changes.
        /// </summary>
        private static List<string>         s_DirNames = new List<string>(),
                                            s_FileNames = new List<string>();

        /// <summary>
        /// An empty textBox1 means no folder is shown yet. At a drive root, GetParent returns null
        /// and nothing changes.
        /// </summary>
        public static void FB_ParentDirSel(Form1 s_Fo1Form1)
        {
            if ("" != s_Fo1Form1.textBox1.Text)
            {
                DirectoryInfo directoryInfo = Directory.GetParent(g_StDirecotryPath);
                if (directoryInfo != null &&
                    directoryInfo.Exists)
                {
                    g_StDirecotryPath = directoryInfo.FullName;
                    FB_ChangeFileList(s_Fo1Form1, g_StDirecotryPath);
                    s_Fo1Form1.textBox1.Text = directoryInfo.Name;
                }
            }
        }

        /// <summary>
        /// Handles a selection in listView1 in one of three ways: a folder is entered, a file is
        /// checked and played, and an entry that has vanished triggers a refresh of the current
        /// folder.
        /// </summary>
        public static async Task FB_FileSel(Form1 s_Fo1Form1)
        {
            if (s_Fo1Form1.listView1.SelectedItems.Count > 0)
            {
                string s_StFileName = s_Fo1Form1.listView1.SelectedItems[0].Text;
                string s_StSelPath = Path.Combine(g_StDirecotryPath, s_StFileName);

                if (Directory.Exists(s_StSelPath))
                {
                    try
                    {
                        // The path is switched before listing, so if the listing throws, for
                        // example on a folder that cannot be read, the previous path is put back
                        // and a message is shown.
                        s_StBefDirecotryPath = g_StDirecotryPath;
                        g_StDirecotryPath = s_StSelPath;
                        FB_ChangeFileList(s_Fo1Form1, g_StDirecotryPath);
                        s_Fo1Form1.textBox1.Text = s_StFileName;
                    }
                    catch (Exception)
                    {
                        g_StDirecotryPath = s_StBefDirecotryPath;
                        System.Windows.Forms.MessageBox.Show(string.Format("Invalid Folder: {0}", s_StSelPath));
                    }
                }
                else if (File.Exists(s_StSelPath))
                {
                    bool check = true;
                    try
                    {
                        // Cleared before the check so that an exception from the check ends in the
                        // "not supported" message.
                        check = false;
                        check = FB_CheckRecord(s_StSelPath);
                        if (check)
                        {
                            g_StPlayFilePath = s_StSelPath;
                            // Both stop tasks are awaited before the previous reader is disposed,
                            // so the player has finished with it first.
                            if (null != g_WFRReader)
                            {
                                await Player.PLAY_BufferingStop();
                                await Player.PLAY_PlayingControlStop();
                                g_WFRReader.Dispose();
                            }
                            g_WFRReader = new NAudio.Wave.WaveFileReader(g_StPlayFilePath);
                            s_Fo1Form1.label4.Text = s_Fo1Form1.listView1.SelectedItems[0].Text;
                            Player.PLAY_PlaySetup(s_Fo1Form1);
                            Player.PLAY_Play(s_Fo1Form1);
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(string.Format("File check exception : {0}", e));
                        check = false;
                    }
                    if (!check)
                    {
                        System.Windows.Forms.MessageBox.Show("File not supported.");
                    }
                }
                else
                {
                    // The selected name is neither a folder nor a file any more. If the current
                    // folder itself has gone, the browser falls back to the desktop; the listing
                    // is refreshed either way.
                    if (!Directory.Exists(g_StDirecotryPath))
                    {
                        g_StDirecotryPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                        DirectoryInfo directoryInfo = new DirectoryInfo(g_StDirecotryPath);
                        s_Fo1Form1.textBox1.Text = directoryInfo.Name;
                    }
                    FB_ChangeFileList(s_Fo1Form1, g_StDirecotryPath);
                }
            }
        }

        /// <summary>
        /// Returns true only when a bext chunk's originator field contains the expected text. As a
        /// side effect it sets g_BoMSFormat from that chunk's coding history, even when the
        /// originator does not match.
        /// </summary>
        private static bool FB_CheckRecord(string s_StFilePath)
        {
            int iSeekOffset = 0;

            bool bOriginator = false;

            NAudio.Wave.WaveFileReader reader = new NAudio.Wave.WaveFileReader(s_StFilePath);

            foreach (NAudio.Wave.RiffChunk extra in reader.ExtraChunks)
            {
                if (extra.IdentifierAsString == "bext")
                {
                    byte[] buf = reader.GetChunkData(extra);

                    // Skips the 256-byte description; the 32-byte originator starts at offset 256.
                    iSeekOffset += 256;

                    bOriginator = ByteArrayExtensions.DecodeAsString(buf, 
                        iSeekOffset,
                        32,
                        Encoding.ASCII).Contains(s_StCheckOriginatorStr);

                    // These field sizes add up to 346, which moves the offset from 256 to 602,
                    // where the coding history starts; the rest of the chunk is read as that
                    // history.
                    iSeekOffset += 32 +
                                        32 +
                                            10 + 8 +
                                                4 + 4 + 2 +
                                                                64 +
                                                                    10 +
                                                                    180;

                    g_BoMSFormat = ByteArrayExtensions.DecodeAsString(buf,
                        iSeekOffset, 
                        buf.Length - iSeekOffset, 
                        Encoding.ASCII).Contains(s_StCheckMSStr);

                    break;
                }
            }
            reader.Dispose();
            return bOriginator;
        }

        /// <summary>
        /// Opens a folder picker that starts in the current folder if one is shown. On OK it lists
        /// the chosen folder and starts the periodic folder check.
        /// </summary>
        public static void FB_DirSel(Form1 s_Fo1Form1)
        {
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog directoryBrowser = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();
            directoryBrowser.IsFolderPicker = true;
            
            if ("" != s_Fo1Form1.textBox1.Text)
            {
                directoryBrowser.InitialDirectory = g_StDirecotryPath;
            }
            if (Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok == directoryBrowser.ShowDialog())
            {
                g_StDirecotryPath = directoryBrowser.FileName;
                FB_ChangeFileList(s_Fo1Form1, g_StDirecotryPath);
                DirectoryInfo directoryInfo = new DirectoryInfo(g_StDirecotryPath);
                s_Fo1Form1.textBox1.Text = directoryInfo.Name;
                s_Fo1Form1.timerFolderCheck.Enabled = true;
            }
        }

        /// <summary>
        /// Rebuilds listView1 only when the counts differ or any name differs at the same index.
        /// The comparison depends on order, so [a,b] against a cache of [b,a] counts as a change.
        /// An empty folder with an empty cache leaves the view as it is.
        /// </summary>
        public static void FB_ChangeFileList(Form1 s_Fo1Form1, string s_StDirPath)
        {
            bool isChange = false;
    
            List<string> dirs = new List<string>(),
                         files = new List<string>();

            FB_GetList(s_StDirPath, ref dirs, ref files);

            if (dirs.Count != s_DirNames.Count ||
                files.Count != s_FileNames.Count)
            {
                isChange = true;
            }
            else if (dirs.Count != 0 || files.Count != 0)
            {
                for (int i = 0; i < dirs.Count; i++)
                {
                    if (dirs[i] != s_DirNames[i])
                    {
                        isChange = true;
                        break;
                    }
                }

                for (int i = 0; i < files.Count; i++)
                {
                    if (files[i] != s_FileNames[i])
                    {
                        isChange = true;
                        break;
                    }
                }

            }

           if (isChange)
            {
                s_Fo1Form1.listView1.Items.Clear();
                foreach (string item in dirs)
                {
                    FB_FileListAdd(item, (int)FILE_ICON.DIRECTORY, s_Fo1Form1.listView1);
                }
                foreach (string item in files)
                {
                    FB_FileListAdd(item, (int)FILE_ICON.WAVFILE, s_Fo1Form1.listView1);
                }
                s_DirNames = dirs;
                s_FileNames = files;
            }
        }

        /// <summary>
        /// Lists only the top level, taking folders of any name and files matching *.wav. Names are
        /// appended, so callers pass empty lists.
        /// </summary>
        public static void FB_GetList(string s_StDirPath, ref List<string> dirs, ref List<string> files)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(s_StDirPath);

            SearchOption searchOption = SearchOption.TopDirectoryOnly;

            foreach (DirectoryInfo dir in directoryInfo.EnumerateDirectories("*", searchOption))
            {
                dirs.Add(dir.Name);
            }

            foreach (FileInfo file in directoryInfo.EnumerateFiles("*.wav", searchOption))
            {
                files.Add(file.Name);
            }
        }

        private static void FB_FileListAdd(string s_StFileName, int s_iImageIndex, ListView s_LVlistView1)
        {
            ListViewItem LVI = new ListViewItem(s_StFileName);
            LVI.ImageIndex = s_iImageIndex;
            s_LVlistView1.Items.Add(LVI);
        }

        /// <summary>
        /// Registry subkey under HKEY_CURRENT_USER, built from the application name, that holds the
        /// last opened folder.
        /// </summary>
        internal static readonly string  s_StSubKey = string.Concat(@"SOFTWARE\ZOOM\", Common.g_StrPC_App_Name);
        private static readonly string  s_StKey = "LastOpenDirectory";

        /// <summary>
        /// Uses the stored folder only if it still exists. A missing value makes GetValue return
        /// null, which Directory.Exists treats as false, so the desktop is used instead.
        /// </summary>
        public static void FB_DispLastOpenDirectory(Form1 s_Fo1Form1)
        {
            RegistryKey targetKey = Registry.CurrentUser.OpenSubKey(s_StSubKey, false);

            if (null != targetKey &&
                Directory.Exists((string)targetKey.GetValue(s_StKey)))
            {
                g_StDirecotryPath = (string)targetKey.GetValue(s_StKey);
                targetKey.Dispose();
            }
            else
            {
                targetKey?.Dispose();
                g_StDirecotryPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            }
            FB_ChangeFileList(s_Fo1Form1, g_StDirecotryPath);
            DirectoryInfo directoryInfo = new DirectoryInfo(g_StDirecotryPath);
            s_Fo1Form1.textBox1.Text = directoryInfo.Name;
        }

        public static void FB_WriteLastOpenDirectory()
        {
            // CreateSubKey opens the key with write access, or creates it if it does not exist, so
            // the current folder can be stored on the first run.
            RegistryKey targetKey = Registry.CurrentUser.CreateSubKey(s_StSubKey, true);

            if (null != targetKey)
            {
                targetKey.SetValue(s_StKey, g_StDirecotryPath);
                targetKey.Dispose();
            }
        }
    }

}
