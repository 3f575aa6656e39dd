using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuadeRio
{
    /// <summary>
    /// A message box shown above all windows, through a hidden top-most owner form. A call from a
    /// worker thread is shown on the thread of the program's window, which owns all its forms.
    /// </summary>
    public static class TopMostMessageBox
    {
        public static DialogResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            Form main = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (main != null && main.InvokeRequired)
                return (DialogResult)main.Invoke(new Func<DialogResult>(() => Show(text, caption, buttons)));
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
