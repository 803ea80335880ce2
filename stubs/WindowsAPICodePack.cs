// Stand-in for the parts of the Windows API Code Pack that the vendored files in src/Microsoft and
// FileBrowser use. The Code Pack is not served here and its dialogs need the Windows shell; the
// folder picker hands on to WinForms' FolderBrowserDialog.
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// A dialog that hosts DialogControls and is asked before and after a control's property changes.
    /// </summary>
    public interface IDialogControlHost
    {
        bool IsControlPropertyChangeAllowed(string propertyName, DialogControl control);

        void ApplyControlPropertyChange(string propertyName, DialogControl control);
    }

    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    /// <summary>
    /// Folder picker: shows FolderBrowserDialog at InitialDirectory and gives the chosen folder in
    /// FileName.
    /// </summary>
    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (null != InitialDirectory)
                {
                    dialog.SelectedPath = InitialDirectory;
                }
                if (DialogResult.OK != dialog.ShowDialog())
                {
                    return CommonFileDialogResult.Cancel;
                }
                FileName = dialog.SelectedPath;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Resources
{
    internal static class LocalizedMessages
    {
        internal static string DialogControlNameCannotBeEmpty
        {
            get { return "A dialog control needs a name."; }
        }

        internal static string DialogControlsCannotBeRenamed
        {
            get { return "A dialog control cannot be renamed."; }
        }

        internal static string RecoverySettingsFormatString
        {
            get { return "delegate: {0}, state: {1}, ping interval: {2} ms"; }
        }
    }
}

namespace Microsoft.WindowsAPICodePack.ApplicationServices
{
    /// <summary>
    /// The method called to recover after a crash, and the state handed to it.
    /// </summary>
    public class RecoveryData
    {
        public System.Func<object, int> Callback { get; set; }

        public object State { get; set; }
    }
}
