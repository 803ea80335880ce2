using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using MineNor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MineNor.Tests
{
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppCollection.Closer>
    {
        public class Closer : IDisposable
        {
            public void Dispose()
            {
                AppHost.Close();
            }
        }
    }

    /// <summary>
    /// Starts the program once through Program.Main on its own UI thread; every test works on that
    /// one window, as the statics of the program expect.
    /// </summary>
    static class AppHost
    {
        private static readonly object s_Lock = new object();
        private static readonly string s_StSubKey = FileBrowser.s_StSubKey;
        private static Thread s_ThUi;
        private static object s_ObjUsersFolder;

        /// <summary>
        /// Closes the window as the user would, so that Program.Main returns and the test host can
        /// end.
        /// </summary>
        public static void Close()
        {
            if (null != s_ThUi)
            {
                Ui(() => Form.Close());
                s_ThUi.Join(10000);
                // Closing saved the tests' last folder: give the user's own back.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(s_StSubKey))
                {
                    if (null == s_ObjUsersFolder)
                    {
                        key.DeleteValue("LastOpenDirectory", false);
                    }
                    else
                    {
                        key.SetValue("LastOpenDirectory", s_ObjUsersFolder);
                    }
                }
            }
        }

        public static Form1 Form
        {
            get
            {
                lock (s_Lock)
                {
                    if (null == Form1.g_Fo1Form1)
                    {
                        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(s_StSubKey))
                        {
                            s_ObjUsersFolder = key?.GetValue("LastOpenDirectory");
                        }
                        Thread ui = new Thread(() => typeof(Form1).Assembly.GetType("MineNor.Program")
                            .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null));
                        ui.SetApartmentState(ApartmentState.STA);
                        ui.IsBackground = true;
                        ui.Start();
                        WaitUntil(() => null != Form1.g_Fo1Form1 && Form1.g_Fo1Form1.IsHandleCreated && Form1.g_Fo1Form1.Visible, "the main window");
                        // Until the message loop runs, Mono's Invoke calls on the caller's thread, beside Load:
                        // once a call reaches the UI thread, Load has returned.
                        WaitUntil(() => ui == (Thread)Form1.g_Fo1Form1.Invoke(new Func<Thread>(() => Thread.CurrentThread)), "Load");
                        s_ThUi = ui;
                    }
                    return Form1.g_Fo1Form1;
                }
            }
        }

        public static T Ui<T>(Func<T> func)
        {
            return (T)Form.Invoke(func);
        }

        public static void Ui(Action action)
        {
            Form.Invoke(action);
        }

        /// <summary>
        /// Raises a control's event through its protected On... method, as the control itself does
        /// on a click or a key, so that the handler the form wired to it runs on the UI thread.
        /// </summary>
        public static void Raise(Control control, string onEvent, EventArgs e)
        {
            MethodInfo method = control.GetType().GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                                                            null, new[] { e.GetType() }, null);
            Ui(() => method.Invoke(control, new object[] { e }));
        }

        public static void WaitUntil(Func<bool> condition, string what, int timeoutMs = 15000)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(stopwatch.ElapsedMilliseconds < timeoutMs, "timed out waiting for " + what);
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Waits for a dialog over the main window, answers it with the button whose text is given, and
        /// returns the message it showed.
        /// </summary>
        public static string Answer(string button)
        {
            string message = null;
            WaitUntil(() => Ui(() =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible
                                   && f.Controls.OfType<Button>().Any(b => b.Text.Replace("&", "") == button));
                if (null == box)
                {
                    return false;
                }
                // A message box may draw its text itself rather than hold it in a control.
                message = string.Join("\n", box.Controls.Cast<Control>().Select(c => c.Text).Concat(
                    box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                       .Where(f => typeof(string) == f.FieldType).Select(f => (string)f.GetValue(box))));
                box.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
                return true;
            }), "a dialog");
            return message;
        }
    }
}
