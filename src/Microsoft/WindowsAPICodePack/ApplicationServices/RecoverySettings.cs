using System;
using System.Globalization;
using System.Windows;
using Microsoft.WindowsAPICodePack.Resources;

namespace Microsoft.WindowsAPICodePack.ApplicationServices
{
    /// <summary>
    /// Represents the settings associated with an application recovery callback.
    /// </summary>
    public class RecoverySettings
    {
        /// <summary>
        /// Both fields are set only by the constructor and are never changed afterwards.
        /// </summary>
        private RecoveryData recoveryData;
        private uint pingInterval;

        /// <summary>
        /// Creates an instance of a <see cref="Microsoft.WindowsAPICodePack.ApplicationServices.RecoverySettings"/> class.
        /// </summary>
        /// <param name="data">The recovery data.</param>
        /// <param name="interval">An interval in milliseconds after which this recovery callback will be invoked.
        /// This should not be a large interval like 5 minutes, since Windows Error Reporting normally gives you about
        /// two minutes to do your save operation.</param>
        public RecoverySettings(RecoveryData data, UInt32 interval)
        {
            this.recoveryData = data;
            // The interval is in milliseconds and is stored as given, with no range check.
            this.pingInterval = interval;
        }
        /// <summary>
        /// Gets the recovery data that needs to be recovered by WER upon a crash.
        /// </summary>
        public RecoveryData RecoveryData
        {
            get { return recoveryData; }
        }
        /// <summary>
        /// Gets a time interval in milliseconds after which this recovery callback will be invoked.
        /// </summary>
        /// <remark>
        /// This should not be a large interval like 5 minutes, since Windows Error Reporting normally gives you about
        /// two minutes to do your save operation.
        /// </remark>
        public UInt32 PingInterval
        {
            get { return pingInterval; }
        }

        /// <summary>
        /// For internal use only. Returns the instance information to display in the host application warning dialog.
        /// </summary>
        /// <returns>The string containing the instance information.</returns>
        public override string ToString()
        {
            // Invariant culture keeps the text the same under any user locale. The argument order
            // (callback method, state, interval) must match the placeholders in the format string.
            // RecoveryData, its Callback and its State must be non-null here.
            return string.Format(
                CultureInfo.InvariantCulture, 
                LocalizedMessages.RecoverySettingsFormatString, 
                this.recoveryData.Callback.Method.ToString(), 
                this.recoveryData.State.ToString(),
                this.PingInterval);
        }
    }
}
