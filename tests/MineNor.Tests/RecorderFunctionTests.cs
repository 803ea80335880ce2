/*
 * Presses the main window's format, factory reset and card reader buttons against RecorderStandIn,
 * then checks the confirmation texts and the recorder's state afterwards. Press queues the click
 * with BeginInvoke, because each button opens a modal question. It then returns the text
 * AppHost.Answer found while giving the answer.
 */
using System;
using System.Windows.Forms;
using MineNor;
using Sanford.Multimedia.Midi;
using Xunit;

namespace MineNor.Tests
{
    [Collection("App")]
    public class RecorderFunctionTests
    {
        private static string Press(Button button, string answer)
        {
            AppHost.Form.BeginInvoke(new Action(button.PerformClick));
            return AppHost.Answer(answer);
        }

        [Fact]
        public void FormatsTheCardAndResetsTheRecorderOnlyWhenTheUserSaysYes()
        {
            Form1 form = AppHost.Form;
            // 4.5 GiB is used before the format, so clearing it can be seen.
            RecorderStandIn.g_ullUsedBytes = 9UL << 29;
            ConnectTests.Replug(form);

            Assert.Contains("erase all data", Press(form.format, "No"));
            // Answering No leaves the card untouched.
            Assert.Equal(9UL << 29, RecorderStandIn.g_ullUsedBytes);
            Press(form.format, "Yes");
            AppHost.WaitUntil(() => AppHost.Ui(() => "32.0 GB / 0.00 MB Used" == form.label37.Text), "the storage after the format");
            Assert.Equal("24:51:18", AppHost.Ui(() => form.label38.Text));

            // The battery type moves away from its default, so the factory reset has something
            // visible to undo.
            AppHost.Ui(() => form.m3AppCombobox1.SelectedIndex = 2);
            AppHost.Raise(form.m3AppCombobox1, "OnSelectionChangeCommitted", EventArgs.Empty);
            AppHost.WaitUntil(() => 2 == RecorderStandIn.g_byBatteryType, "the battery type to change");
            Assert.Contains("reset all settings", Press(form.factory_reset, "Yes"));
            AppHost.WaitUntil(() => AppHost.Ui(() => "Alkaline" == form.m3AppCombobox1.Text && "10 hours" == form.m3AppCombobox2.Text
                                                    && form.m3AppCombobox1.Enabled), "the defaults");
            // The reset clock is set again.
            AppHost.WaitUntil(() => Math.Abs((RecorderStandIn.g_DTClock - DateTime.Now).TotalSeconds) < 5, "the clock");
        }

        [Fact]
        public void CardReaderLeavesMidiModeAndThenTheButtonsHaveNoRecorder()
        {
            Form1 form = AppHost.Form;
            ConnectTests.Replug(form);
            try
            {
                // The card reader mode drops the recorder out of MIDI mode, so the window goes to
                // Disconnected.
                Assert.Contains("disconnected", Press(form.file_transfer, "Yes"));
                AppHost.WaitUntil(() => AppHost.Ui(() => "Disconnected" == form.label31.Text), "the window to show Disconnected");
                Assert.False(RecorderStandIn.g_BoPluggedIn);

                Press(form.format, "Yes");
                // With no recorder, the format's message cannot open the output device, and that
                // error is shown.
                Assert.Contains("Output Device Open Error!", AppHost.Answer("OK"));
            }
            finally
            {
                // Replugging in finally leaves a connected recorder for later tests even when an
                // assertion fails.
                ConnectTests.Replug(form);
            }
        }
    }
}
