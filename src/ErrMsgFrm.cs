/*
 * Shows text in a form with one read-only, scrolling text box that SetData fills. A close by the
 * user is cancelled and turned into a hide, so the same form can be shown again with new text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RunMemtest
{
    /// <summary>
    /// Shows one tester's error text. MainWindow keeps one and shows it again, so closing hides it.
    /// </summary>
    public class ErrMsgFrm : Form
    {
        private TextBox m_txtMsg;

        public ErrMsgFrm()
        {
            Text = "Error Message";
            ClientSize = new Size(480, 240);
            m_txtMsg = new TextBox();
            m_txtMsg.Multiline = true;
            m_txtMsg.ReadOnly = true;
            m_txtMsg.ScrollBars = ScrollBars.Vertical;
            m_txtMsg.Dock = DockStyle.Fill;
            Controls.Add(m_txtMsg);
        }

        public void SetData(string sMsg)
        {
            m_txtMsg.Text = sMsg;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a close by the user becomes a hide. Closes for other reasons, such as the
            // application shutting down, still go through.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
