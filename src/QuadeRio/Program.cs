using System;
using System.IO;
using System.Windows.Forms;

namespace QuadeRio
{
    static class Program
    {
        /// <summary>
        /// Starts the demo base edition: no edition flag is set and no key exists.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            frmMainControl frm = new frmMainControl();
            frm.strApplicationTitle = "QuadeRio - Winmail.dat Converter (Demo)";
            frm.strMessageBoxCaption = "QuadeRio";
            frm.strInstallationPath = Path.GetDirectoryName(Application.ExecutablePath);
            frm.blDemo = true;
            Application.Run(frm);
        }
    }
}
