/*
 * Drives the main window's recorder connection through RecorderStandIn and checks what the window
 * shows and what reaches the recorder. Unplug and PlugIn switch the recorder and then poll the
 * form's thread until the status label shows the new state. Replug chains the two, and the other
 * test classes use it to start from a settled connection. Choose sets a combo index and runs the
 * commit handler as a user choice would. FromRecorder hands raw messages to Connect.g_IDInDevice
 * so a test controls exactly which reply arrives. The class is in the App collection, so its tests
 * do not run in parallel with the others against the one shared form.
 */
using System;
using System.Windows.Forms;
using MineNor;
using Sanford.Multimedia.Midi;
using Xunit;

namespace MineNor.Tests
{
    [Collection("App")]
    public class ConnectTests
    {
        private static void Unplug(Form1 form)
        {
            RecorderStandIn.REC_Unplug();
            // The label is read through AppHost.Ui so the check runs on the form's thread, and
            // WaitUntil keeps polling because the disconnect need not have reached the window yet.
            AppHost.WaitUntil(() => AppHost.Ui(() => "Disconnected" == form.label31.Text), "the window to show Disconnected");
        }

        private static void PlugIn(Form1 form)
        {
            RecorderStandIn.REC_PlugIn();
            // "Connected" alone is not taken as settled: no Connect function bit may still be
            // running and the battery combo must be enabled again, so the next steps don't race
            // the first exchange with the recorder.
            AppHost.WaitUntil(() => AppHost.Ui(() => "Connected" == form.label31.Text && 0 == Connect.g_uiRunning_Func && form.m3AppCombobox1.Enabled), "the connection");
        }

        public static void Replug(Form1 form)
        {
            Unplug(form);
            PlugIn(form);
        }

        private static void Choose(Form1 form, ComboBox combo, int index)
        {
            // Setting SelectedIndex from code does not raise SelectionChangeCommitted, which
            // WinForms raises only for user choices, so the protected OnSelectionChangeCommitted
            // is invoked to run the form's handler.
            AppHost.Ui(() => combo.SelectedIndex = index);
            AppHost.Raise(combo, "OnSelectionChangeCommitted", EventArgs.Empty);
        }

        /// <summary>
        /// Hands a message to the program as if the recorder had sent it.
        /// </summary>
        private static void FromRecorder(params byte[] message)
        {
            // This skips RecorderStandIn entirely, so only the message given here arrives and
            // nothing else answers for the recorder.
            Connect.g_IDInDevice.Receive(message, null);
        }

        [Fact]
        public void ConnectsShowsTheRecordersStateAndChangesItsSettings()
        {
            Form1 form = AppHost.Form;
            // 9 << 29 bytes is 9 × 512 MiB = 4.5 GiB, which the window shows below as "4.50 GB
            // Used".
            RecorderStandIn.g_ullUsedBytes = 9UL << 29;
            Unplug(form);
            AppHost.Ui(() =>
            {
                Assert.Equal("", form.label36.Text);
                Assert.Equal("--:--:--", form.label38.Text);
                Assert.Equal("-- GB / -- GB Used", form.label37.Text);
                Assert.False(form.m3AppCombobox1.Enabled || form.m3AppCombobox2.Enabled);
                Assert.Equal(-1, form.m3AppCombobox1.SelectedIndex);
            });

            PlugIn(form);
            AppHost.Ui(() =>
            {
                Assert.Equal("Ver.1.20", form.label36.Text);
                // The battery combo's index matches the recorder's battery type byte one to one.
                Assert.Equal(RecorderStandIn.g_byBatteryType, form.m3AppCombobox1.SelectedIndex);
                Assert.Equal("32.0 GB / 4.50 GB Used", form.label37.Text);
                Assert.Equal("21:21:35", form.label38.Text);
            });
            // Connecting also starts the app mode on the recorder and sets its clock to the PC's
            // time, checked to within five seconds either way.
            Assert.True(RecorderStandIn.g_BoAppStarted);
            Assert.InRange((RecorderStandIn.g_DTClock - DateTime.Now).TotalSeconds, -5, 5);

            // Lithium, and Never, which is last in the list but 0 on the recorder.
            Choose(form, form.m3AppCombobox1, 2);
            Choose(form, form.m3AppCombobox2, 3);
            // Both values must reach the recorder, and their acknowledgements must clear
            // g_uiRunning_Func and re-enable the combo before the next step.
            AppHost.WaitUntil(() => 2 == RecorderStandIn.g_byBatteryType && 0 == RecorderStandIn.g_byAutoPowerOff
                                    && AppHost.Ui(() => 0 == Connect.g_uiRunning_Func && form.m3AppCombobox1.Enabled), "the recorder to acknowledge");

            // Replugging reads the settings back from the recorder, so the texts prove they were
            // stored there and not just left in the combos.
            Replug(form);
            AppHost.Ui(() =>
            {
                Assert.Equal("Lithium", form.m3AppCombobox1.Text);
                Assert.Equal("Never", form.m3AppCombobox2.Text);
            });
        }

        [Fact]
        public void DecodesTheCardsRemainingTimeAndSizes()
        {
            Form1 form = AppHost.Form;
            // 15.5 GiB card, 512 MiB used, each in ten 7-bit groups, low first.
            byte[] message = new byte[31];
            // A SysEx frame from 0xF0 to 0xF7; index 6 is the card flag cleared below, and indexes
            // 7 to 9 hold hours, minutes and seconds 1, 2, 3, shown as 01:02:03.
            new byte[] { 0xF0, 0x52, 0x00, 0x00, 0x67, 0x00, 0x01, 1, 2, 3 }.CopyTo(message, 0);
            for (int i = 0; i < 10; i++)
            {
                // Each byte takes the next 7 bits. For 1 << 29, bit 29 falls in group 4 (29 = 4 ×
                // 7 + 1), so index 24 gets 2 and every other byte is 0. For 31 << 29, index 14
                // gets 62.
                message[10 + i] = (byte)(((31UL << 29) >> (7 * i)) & 0x7F);
                message[20 + i] = (byte)(((1UL << 29) >> (7 * i)) & 0x7F);
            }
            message[30] = 0xF7;
            AppHost.Ui(() => Connect.CON_UpdateSdRemainTime(message, false));
            Assert.Equal("01:02:03", AppHost.Ui(() => form.label38.Text));
            // The texts keep three significant figures: 15.5 GB, 1.50 GB, 32.0 GB, and 512 MB
            // padded with a space.
            Assert.Equal("15.5 GB /  512 MB Used", AppHost.Ui(() => form.label37.Text));

            // Only group 4 of the size was non-zero; 6 there is 6 << 28 = 6 × 256 MiB = 1.5 GiB.
            message[10] = 0; message[11] = 0; message[12] = 0; message[13] = 0; message[14] = 6;   // 1.5 GiB
            AppHost.Ui(() => Connect.CON_UpdateSdRemainTime(message, false));
            Assert.Equal("1.50 GB /  512 MB Used", AppHost.Ui(() => form.label37.Text));

            message[6] = 0x00;      // no card
            AppHost.Ui(() => Connect.CON_UpdateSdRemainTime(message, false));
            Assert.Equal("--:--:--", AppHost.Ui(() => form.label38.Text));
            Assert.Equal("-- GB / -- GB Used", AppHost.Ui(() => form.label37.Text));
            // Replug brings the window back to the recorder's own values after these hand-made
            // messages.
            Replug(form);
        }

        [Fact]
        public void CombosComeBackOnlyWhenNoChangeIsPending()
        {
            Form1 form = AppHost.Form;
            Replug(form);
            AppHost.Ui(() =>
            {
                // Two pending changes are set up by hand: both bits in the running-function mask
                // and both combos disabled.
                Connect.g_uiRunning_Func = (1u << (int)Connect.E_RUNNING_FUNC.CHANGE_BATTERY_TYPE) | (1u << (int)Connect.E_RUNNING_FUNC.CHANGE_AUTO_POWER_OFF);
                form.m3AppCombobox1.Enabled = form.m3AppCombobox2.Enabled = false;
            });

            FromRecorder(0xF0, 0x52, 0x00, 0x00, 0x00, 0x10, 0xF7);      // battery type acknowledged
            // Each acknowledgement clears only its own bit, so the auto power-off bit is still
            // set.
            AppHost.WaitUntil(() => AppHost.Ui(() => 1u << (int)Connect.E_RUNNING_FUNC.CHANGE_AUTO_POWER_OFF == Connect.g_uiRunning_Func), "the battery bit to clear");
            FromRecorder(0xF0, 0x52, 0x00, 0x00, 0x00, 0x0F, 0xF7);      // a clock that was not being set
            // A fixed wait, because nothing may change here: an acknowledgement for a function
            // that is not running must not enable the combos while a bit is still set.
            System.Threading.Thread.Sleep(300);
            Assert.False(AppHost.Ui(() => form.m3AppCombobox1.Enabled));
            FromRecorder(0xF0, 0x52, 0x00, 0x00, 0x00, 0x11, 0xF7);      // auto power-off acknowledged
            // Only once the mask is empty do both combos come back.
            AppHost.WaitUntil(() => AppHost.Ui(() => 0 == Connect.g_uiRunning_Func && form.m3AppCombobox1.Enabled && form.m3AppCombobox2.Enabled), "the combo boxes");
        }
    }
}
