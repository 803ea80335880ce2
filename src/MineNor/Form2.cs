/*
 * Export dialog: the Export button asks for a target file and, only when the user confirms it,
 * passes this form to Export.EXT_Export, shows whether that succeeded, and closes. Cancelling the
 * file dialog keeps this form open.
 */
using System;
using System.Windows.Forms;

namespace MineNor
{
    /// <summary>
    /// Export dialog: output format, Normalize, and the file to write.
    /// </summary>
    public partial class Form2 : Form
    {
        public Form2()
        {
            InitializeComponent();
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == saveFileDialog.ShowDialog(this))
            {
                if (Export.EXT_OK == Export.EXT_Export(this))
                {
                    MessageBox.Show("Export finished.", Common.g_StrPC_App_Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Export failed.", Common.g_StrPC_App_Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Runs after success and failure alike.
                Close();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
