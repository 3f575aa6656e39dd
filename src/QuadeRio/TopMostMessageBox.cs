using System.Drawing;
using System.Windows.Forms;

namespace QuadeRio
{
    /// <summary>
    /// A message box shown above all windows, through a hidden top-most owner form.
    /// </summary>
    public static class TopMostMessageBox
    {
        public static DialogResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            using (Form owner = new Form())
            {
                owner.TopMost = true;
                owner.ShowInTaskbar = false;
                owner.StartPosition = FormStartPosition.Manual;
                owner.Location = new Point(-2000, -2000);
                owner.Size = new Size(1, 1);
                owner.Show();
                return MessageBox.Show(owner, text, caption, buttons);
            }
        }
    }
}
