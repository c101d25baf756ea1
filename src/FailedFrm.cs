/*
 * Shows a fixed, topmost result dialog whose colour and big label are picked by the flag: green
 * "PASS" when true, red "FAIL" when false.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RunMemtest
{
    /// <summary>
    /// The result of a run: PASS after one that completed, FAIL after errors or an auto run that
    /// never finished.
    /// </summary>
    public class FailedFrm : Form
    {
        public FailedFrm(bool bPass)
        {
            Text = "RunMemtest";
            ClientSize = new Size(320, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            BackColor = bPass ? Color.LimeGreen : Color.Red;

            Label lb_Result = new Label();
            lb_Result.Dock = DockStyle.Fill;
            lb_Result.TextAlign = ContentAlignment.MiddleCenter;
            lb_Result.Font = new Font(Font.FontFamily, 28, FontStyle.Bold);
            lb_Result.Text = bPass ? "PASS" : "FAIL";

            Button btn_OK = new Button();
            btn_OK.Text = "OK";
            btn_OK.Dock = DockStyle.Bottom;
            // Without this, the button would take the form's red or green background, since child
            // controls inherit the form's BackColor.
            btn_OK.BackColor = SystemColors.Control;
            btn_OK.DialogResult = DialogResult.OK;

            // The button is added after the label, so docking places it at the bottom first and
            // the Fill label gets only the space above it.
            Controls.Add(lb_Result);
            Controls.Add(btn_OK);
            // Enter presses OK, which closes the dialog with DialogResult.OK.
            AcceptButton = btn_OK;
        }
    }
}
