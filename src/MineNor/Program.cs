/*
 * Runs the main form as a single instance: a named mutex is tried without waiting, and a second
 * launch shows a warning instead of a window. The mutex is held until the form closes.
 */
using System;
using System.Windows.Forms;

namespace MineNor
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            System.Threading.Mutex mutex = new System.Threading.Mutex(false, Common.g_StrPC_App_Name);
            Boolean IsNotActivated = false;
            try
            {
                if (mutex.WaitOne(0, false))
                {
                    IsNotActivated = true;
                }
            }
            catch (System.Threading.AbandonedMutexException)
            {
                // An abandoned mutex still passes ownership to this thread, so a previous instance
                // that ended without releasing does not block startup.
                IsNotActivated = true;
            }

            try
            {
                if (IsNotActivated)                                     //Mutex取得成功
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    //演出
                    Form1.g_Fo1Form1 = new Form1();
                    // StereoWidth and Volume read Form1.g_Fo1Form1 in static initializers, so it
                    // must be set before those classes are first used.
                    Application.Run(Form1.g_Fo1Form1);
                    mutex.ReleaseMutex();
                }
                else                                                    // Mutex取得失敗
                {
                    MessageBox.Show("\"" + Common.g_StrPC_App_Name + "\" is already running.", Common.g_StrPC_App_Name,
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Program.cs " + ex);
                MessageBox.Show(ex.Message);
            }
            mutex.Close();
        }
    }
}
