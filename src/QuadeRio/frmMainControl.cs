/*
 * Sets up the main conversion form and turns a mail message into an output file base name. The
 * constructor fills the file-name-format combo box and hooks the closing handler. On Load,
 * UserDetails runs first, then SetAsposeEmaiLicence, then UserStatus. UserDetails sets the default
 * destination path and trims the save-as list by edition flags. GetOutputFileName then picks one
 * of eleven naming layouts from intFileNameFormat and builds the name from the message's subject,
 * sender and date, the source file name, or a caller-supplied number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ComboxExtended;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Storage.Mbox;

namespace QuadeRio
{
    public partial class frmMainControl : System.Windows.Forms.Form
    {
		#region Global Variables
        public Aspose.Email.Clients.Exchange.WebService.IEWSClient Client { get; set; }
        int MailNo;
		/// <summary>
		/// Read by UserDetails during Load, and only when blProfessionalEd is true, so it must be
		/// set before the form loads.
		/// </summary>
		public bool blEnterpriseEd;
        private bool blStopProcess;
        public bool blNsfURL;
        private Domino.NotesSession notesSession;
        private Domino.NotesDatabase ndbSource;
        private Domino.NotesDatabase ndbTarget;
        private Domino.NotesDatabase ndbTemp;
        string strMboxFilesToBeDeleted;
        string strMboxFileCollection;
        string strMimeFileName;
        ExchangeMailboxInfo info;
        ExchangeFolderInfo eFldInfo;
        MboxrdStorageWriter writer;
        private SautinSoft.UseOffice useOffice1;
        public List<string> ListSelectedPath;
        string strFilePath;
        private bool blProcessRunning;
        Thread myThread;
        string strUnwantedFolders;
		public string strInstallationPath = string.Empty;
		public string strSourceDirectory;
		private List<string> strDirectoryList = new List<string>();
        private List<DateTime> strDirectoryCreationDateList = new List<DateTime>();
        string strTextChecker = string.Empty;
		string strSourceFileName = string.Empty;
		string strFileNameChecker = string.Empty;
        string strMBoxFilesExtracted = string.Empty;
        string strEMlFilesExtracted = string.Empty;
        string strParticularFileConvertedOutlook = string.Empty;
        string strContactFilesPath = string.Empty;
		string strDestinationPath = string.Empty;
		public System.Collections.ArrayList srcMboxFiles = new System.Collections.ArrayList();
		public string GlobalFolderName = string.Empty;
        ArrayList arlContactList = new ArrayList();
		int intPageNo = 1;
        ArrayList arlExchangeContactList = new ArrayList();
		/// <summary>
		/// Chooses the naming branch in GetOutputFileName, 0 to 10; any other value gives an empty
		/// name. UserDetails resets it to 0.
		/// </summary>
		private int intFileNameFormat;
		/// <summary>
		/// Reset to 0 by UserDetails on every Load.
		/// </summary>
		private int Separated;
        #endregion
		#region Designed Declaration
        private System.Windows.Forms.ProgressBar progressBar2;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.TextBox txtDestination;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.TextBox txtSource;
        private System.Windows.Forms.Label lblSource;
        private System.Windows.Forms.Label lblDestination;
        private System.Windows.Forms.Button btnConvert;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label sourceFolder;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.DataGridView lvStatus;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.ComboBox cmbSaveAs;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Label axWebBrowser1;
        private IContainer components;
        /// <summary>
        /// Read by UserDetails during Load to decide whether the Stop button is shown, so it must
        /// be set before the form loads.
        /// </summary>
        public bool blDemo;
        /// <summary>
        /// Read by UserDetails during Load: when false, twelve save-as entries are removed whatever
        /// blEnterpriseEd holds.
        /// </summary>
        public bool blProfessionalEd;
        private System.Diagnostics.EventLog eventLog1;
        public string strApplicationTitle;
        public string strMessageBoxCaption;
        private Panel pnl365Option;
        private Label label5;
        private ImagedComboBox cmbFileNameFormat;
        private BackgroundWorker backgroundWorker1;
        private Label label2;
        private TextBox txtDomain;
        private Label label8;
        private TextBox txtUserName;
        private Button button2;
		#endregion
        
        public frmMainControl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Eleven entries are appended in order, so their indexes run 0 to 10; UserDetails
            // later selects index 0 and disables the box.
            int intItem1 = cmbFileNameFormat.Items.Add(new ComboBoxItem(StringTable.Get(19048), System.Drawing.SystemIcons.Information.ToBitmap()));
            cmbFileNameFormat.Items.Add(new ComboBoxItem(StringTable.Get(19085), System.Drawing.SystemIcons.Information.ToBitmap()));
            int intItem2 = cmbFileNameFormat.Items.Add(new ComboBoxItem(StringTable.Get(19140), System.Drawing.SystemIcons.Information.ToBitmap()));
            int intItem3 = cmbFileNameFormat.Items.Add(new ComboBoxItem(StringTable.Get(19209), System.Drawing.SystemIcons.Information.ToBitmap()));
            int intItem4 = cmbFileNameFormat.Items.Add(new ComboBoxItem(StringTable.Get(19278), System.Drawing.SystemIcons.Information.ToBitmap()));
            int intItem5 = cmbFileNameFormat.Items.Add(new ComboBoxItem(StringTable.Get(19347), System.Drawing.SystemIcons.Information.ToBitmap()));
            int intItem6 = cmbFileNameFormat.Items.Add(new ComboBoxItem(StringTable.Get(19434), System.Drawing.SystemIcons.Information.ToBitmap()));
            int intItem7 = cmbFileNameFormat.Items.Add(new ComboBoxItem(StringTable.Get(19479), System.Drawing.SystemIcons.Information.ToBitmap()));
            int intItem8 = cmbFileNameFormat.Items.Add(new ComboBoxItem(StringTable.Get(19536), System.Drawing.SystemIcons.Information.ToBitmap()));         
            cmbFileNameFormat.Items.Add(new ComboBoxItem(StringTable.Get(19605), System.Drawing.SystemIcons.Information.ToBitmap()));
            cmbFileNameFormat.Items.Add(new ComboBoxItem(StringTable.Get(19674), System.Drawing.SystemIcons.Information.ToBitmap()));
			// Attached after InitializeComponent, so the handler runs on every attempt to close
			// this form.
			this.FormClosing += new FormClosingEventHandler(frm_FormClosing_YesOrNo);
        }

        /// <summary>
        /// Prefixes the title with repeated copies of StringTable entry 5738 until the padding
        /// reaches the gap left of a centred title. Example: Width 400 gives m = 200; a title 100
        /// wide gives x = 150; a padding piece 4 wide runs the loop for t = 0 to 144, 37 times.
        /// Together with the first copy that makes 38 copies, about 152 pixels.
        /// </summary>
        private void CenterFormTitle()
        {
            System.Drawing.Graphics g = this.CreateGraphics();
            // Width / 2 is integer division before it becomes float, so an odd width such as 401
            // also gives 200.
            float m = this.Width / 2;
            SizeF size = g.MeasureString(this.Text.Trim(), this.Font);
            double x = m - (size.Width / 2);

            size = g.MeasureString(StringTable.Get(5738), this.Font);
            double y = size.Width;
            string strChk = StringTable.Get(5738);
            for (double t = 0; t + y < x; t += y)
                strChk += StringTable.Get(5738);
            this.Text = strChk + this.Text.Trim();
            // The Graphics came from CreateGraphics, so this method owns it and disposes it here.
            g.Dispose();
        }
        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base form
        /// release its own handle.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// UserDetails must run first, because it sets the default selections and trims the save-as
        /// list before the later calls.
        /// </summary>
        private void frmMainControl_Load(object sender, System.EventArgs e)
        {
			bool bn = UserDetails();
			SetAsposeEmaiLicence();
			UserStatus();
        }
        
        /// <summary>
        /// The whole body sits in a try with an empty catch, and true is returned after it, so
        /// callers always get true. A failure part way through skips the remaining steps but keeps
        /// those already done.
        /// </summary>
        private bool UserDetails()
        {
            try
            {
                // Demo runs hide the Stop button; other runs show it and disable pictureBox2.
                if (blDemo)
                    btnStop.Visible = false;

                else
                {
					btnStop.Visible = true;
					pictureBox2.Enabled = false;
                }
                intFileNameFormat = 0;

                // Index 0 needs at least one item in each box; the constructor adds eleven to
                // cmbFileNameFormat.
                cmbFileNameFormat.SelectedIndex = 0;
                cmbSaveAs.SelectedIndex = 0;
                Separated = 0;

                cmbFileNameFormat.Enabled = false;

                // The default output lives on the desktop under a name built from StringTable
                // entry 11242 plus the current time. The time is formatted with the pattern in
                // entry 11209.
                txtDestination.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                saveFileDialog1.InitialDirectory = txtDestination.Text;
                strDestinationPath = StringTable.Get(11196);
                
                string strdt = System.DateTime.Now.ToString(StringTable.Get(11209));

                string str = StringTable.Get(11242) + strdt;
                saveFileDialog1.FileName = str;

                // Joins the desktop path, the timestamped name and the other StringTable pieces
                // into the default destination text.
                txtDestination.Text = txtDestination.Text + StringTable.Get(16) + str + StringTable.Get(11263);

                if (blProfessionalEd)
                {
                    

                    // Each RemoveAt(12) shifts later items down, so four calls remove the entries
                    // that started at indexes 12 to 15. Professional editions without enterprise
                    // lose these four; enterprise keeps the full list.
                    if (!blEnterpriseEd)
                    {
                        cmbSaveAs.Items.RemoveAt(12);
                        cmbSaveAs.Items.RemoveAt(12);
                        cmbSaveAs.Items.RemoveAt(12);
                        cmbSaveAs.Items.RemoveAt(12);
                    }
                }
                else
                {
                    // Twelve calls at index 4 remove the entries that started at 4 to 15. This
                    // needs at least 16 items; otherwise the exception lands in the empty catch,
                    // and the remaining removals are skipped.
                    cmbSaveAs.Items.RemoveAt(4);
                    cmbSaveAs.Items.RemoveAt(4);
                    cmbSaveAs.Items.RemoveAt(4);
                    cmbSaveAs.Items.RemoveAt(4);
                    cmbSaveAs.Items.RemoveAt(4);
                    cmbSaveAs.Items.RemoveAt(4);
                    cmbSaveAs.Items.RemoveAt(4);
                    cmbSaveAs.Items.RemoveAt(4);
                    cmbSaveAs.Items.RemoveAt(4);
                    cmbSaveAs.Items.RemoveAt(4);
                    cmbSaveAs.Items.RemoveAt(4);
                    cmbSaveAs.Items.RemoveAt(4);
                }
            }
            catch
            {

            }
            return true;
        }

        /// <summary>
        /// Subject, sender and date are each read in a separate try, so a failure leaves only that
        /// piece empty while the others are still used. strFileName matters only for format 0 and
        /// intItemSaveAs only for format 10.
        /// </summary>
        private string GetOutputFileName(Aspose.Email.MailMessage mailMsg, int intItemSaveAs, string strFileName)
        {
            string strSaveOptionPath = string.Empty;
            string strSubject = string.Empty;
            string strSender = string.Empty;
            string strDay = string.Empty;
            string strMonth = string.Empty;
            string strYear = string.Empty;
            string strHour = string.Empty;
            string strMin = string.Empty;
            string strSec = string.Empty;
            try
            {
                
                if (mailMsg.Subject.ToString().Length > 0)
                {
                    strSubject = mailMsg.Subject.ToString();
                    // Characters Windows rejects in file names, plus tab and newline, become
                    // underscores so the subject can be part of a path.
                    strSubject = strSubject.Replace(':', '_');
                    strSubject = strSubject.Replace('*', '_');
                    strSubject = strSubject.Replace('?', '_');
                    strSubject = strSubject.Replace('>', '_');
                    strSubject = strSubject.Replace('<', '_');
                    strSubject = strSubject.Replace('|', '_');
                    strSubject = strSubject.Replace('"', '_');
                    strSubject = strSubject.Replace('\\', '_');
                    strSubject = strSubject.Replace('/', '_');
                    strSubject = strSubject.Replace('\t', '_');
                    strSubject = strSubject.Replace('\n', '_');
                }

            }
            catch
            { }

            try
            {
                // From is cast to object so that its ToString text, not any member of its own,
                // becomes the sender piece.
                if (((object)mailMsg.From).ToString().Length > 0)
                {
                    strSender = ((object)mailMsg.From).ToString();
                    strSender = strSender.Replace(':', '_');
                    strSender = strSender.Replace('*', '_');
                    strSender = strSender.Replace('?', '_');
                    strSender = strSender.Replace('>', '_');
                    strSender = strSender.Replace('<', '_');
                    strSender = strSender.Replace('|', '_');
                    strSender = strSender.Replace('"', '_');
                    strSender = strSender.Replace('\\', '_');
                    strSender = strSender.Replace('/', '_');
                    strSender = strSender.Replace('\t', '_');
                    strSender = strSender.Replace('\n', '_');
                }
            }
            catch
            { }

            try
            {
                // Date parts are not zero-padded. A message from 5 March 2021 09:07:03 gives "5",
                // "3", "2021", "9", "7" and "3".
                strDay = mailMsg.Date.Day.ToString();
                strMonth = mailMsg.Date.Month.ToString();
                strYear = mailMsg.Date.Year.ToString();
                strHour = mailMsg.Date.Hour.ToString();
                strMin = mailMsg.Date.Minute.ToString();
                strSec = mailMsg.Date.Second.ToString();
            }
            catch
            { }
            // Keeps the text after the last backslash and cuts it at the last dot.
            // "C:\mail\inbox.mbox" gives "inbox", while a name with no backslash leaves the result
            // empty.
            if (intFileNameFormat == 0)
            {
                string str = string.Empty;
                int intPos = strFileName.LastIndexOf('\\');
                if (intPos != -1)
                {
                    str = strFileName.Substring(intPos + 1);
                    intPos = str.ToString().LastIndexOf('.');
                    if (intPos != -1)
                        str = str.ToString().Substring(0, intPos);
                }
                strSaveOptionPath = str;
            }
            else if (intFileNameFormat == 1)
            {
                // Pieces are joined with StringTable entries 7711 and 7714 as separators; the same
                // two entries are used by every later format.
                strSaveOptionPath = strSubject + StringTable.Get(7711) + strDay + StringTable.Get(7714) + strMonth + StringTable.Get(7714) + strYear;
            }
            else if (intFileNameFormat == 2)
            {
                strSaveOptionPath = strSender + StringTable.Get(7711) + strSubject + StringTable.Get(7711) + strYear + StringTable.Get(7714) + strMonth + StringTable.Get(7714) + strDay;
            }
            else if (intFileNameFormat == 3)
            {
                strSaveOptionPath = strSender + StringTable.Get(7711) + strSubject + StringTable.Get(7711) + strDay + StringTable.Get(7714) + strMonth + StringTable.Get(7714) + strYear;
            }
            else if (intFileNameFormat == 4)
            {
                strSaveOptionPath = strDay + StringTable.Get(7714) + strMonth + StringTable.Get(7714) + strYear + StringTable.Get(7711) + strSender + StringTable.Get(7711) + strSubject;
            }
            else if (intFileNameFormat == 5)
            {
                // Only this format places StringTable entry 5738 between the date and the time
                // parts.
                strSaveOptionPath = strYear + StringTable.Get(7714) + strMonth + StringTable.Get(7714) + strDay + StringTable.Get(5738) + strHour + StringTable.Get(7711) + strMin + StringTable.Get(7711) + strSec + StringTable.Get(7711) + strSender + StringTable.Get(7711) + strSubject;
            }
            else if (intFileNameFormat == 6)
            {
                // Hour and minute are joined with no separator and no padding, so 9:07 gives "97"
                // and 19:07 gives "197".
                strSaveOptionPath = strYear + StringTable.Get(7714) + strMonth + StringTable.Get(7714) + strDay + StringTable.Get(7714) + strHour + strMin;
            }
            else if (intFileNameFormat == 7)
            {
                strSaveOptionPath = strSender + StringTable.Get(7711) + strYear + StringTable.Get(7714) + strMonth + StringTable.Get(7714) + strDay + StringTable.Get(7714) + strHour + strMin;
            }
            else if (intFileNameFormat == 8)
            {
                strSaveOptionPath = strMonth + StringTable.Get(7714) + strDay + StringTable.Get(7714) + strYear + StringTable.Get(7711) + strSubject + StringTable.Get(7711) + strSender;
            }
            else if (intFileNameFormat == 9)
            {
                strSaveOptionPath = strYear + StringTable.Get(7714) + strMonth + StringTable.Get(7714) + strDay + StringTable.Get(7711) + strSender + StringTable.Get(7711) + strSubject;
            }
            else if (intFileNameFormat == 10)
                strSaveOptionPath = intItemSaveAs.ToString();

            // Empty when the format is outside 0 to 10, or when format 0 finds no backslash in the
            // file name.
            return strSaveOptionPath;
        }

		
    }
}
