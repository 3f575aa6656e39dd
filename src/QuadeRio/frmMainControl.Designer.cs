namespace QuadeRio
{
    partial class frmMainControl
    {
        private System.Windows.Forms.Button btnBrowseSource;
        private System.Windows.Forms.Button btnBrowseDest;
        private System.Windows.Forms.CheckBox chkIsChoose;
        private System.Windows.Forms.Label lblFilesFound;
        private System.Windows.Forms.Label lblPercent;
        private System.Windows.Forms.Label lblProcess;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblFolderInfo;
        private System.Windows.Forms.Label lblOffice365Email;
        private System.Windows.Forms.TextBox user365EmailTb;
        private System.Windows.Forms.TextBox user365PassTb;
        private System.Windows.Forms.LinkLabel lnklbl_365Option;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblSource = new System.Windows.Forms.Label();
            this.txtSource = new System.Windows.Forms.TextBox();
            this.btnBrowseSource = new System.Windows.Forms.Button();
            this.lblFilesFound = new System.Windows.Forms.Label();
            this.lblPercent = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbSaveAs = new System.Windows.Forms.ComboBox();
            this.chkIsChoose = new System.Windows.Forms.CheckBox();
            this.cmbFileNameFormat = new ComboxExtended.ImagedComboBox();
            this.lblDestination = new System.Windows.Forms.Label();
            this.txtDestination = new System.Windows.Forms.TextBox();
            this.btnBrowseDest = new System.Windows.Forms.Button();
            this.lblOffice365Email = new System.Windows.Forms.Label();
            this.user365EmailTb = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.user365PassTb = new System.Windows.Forms.TextBox();
            this.lnklbl_365Option = new System.Windows.Forms.LinkLabel();
            this.pnl365Option = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.lblProcess = new System.Windows.Forms.Label();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lblFolderInfo = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.btnConvert = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.pnl365Option.SuspendLayout();
            this.SuspendLayout();
            //
            // lblSource
            //
            this.lblSource.Location = new System.Drawing.Point(12, 12);
            this.lblSource.Size = new System.Drawing.Size(440, 20);
            this.lblSource.Text = "Source folder (winmail.dat files):";
            //
            // txtSource
            //
            this.txtSource.Location = new System.Drawing.Point(12, 34);
            this.txtSource.ReadOnly = true;
            this.txtSource.Size = new System.Drawing.Size(440, 20);
            //
            // btnBrowseSource
            //
            this.btnBrowseSource.Location = new System.Drawing.Point(460, 32);
            this.btnBrowseSource.Size = new System.Drawing.Size(88, 24);
            this.btnBrowseSource.Text = "Browse...";
            this.btnBrowseSource.Click += new System.EventHandler(this.btnBrowseSource_Click);
            //
            // lblFilesFound
            //
            this.lblFilesFound.Location = new System.Drawing.Point(12, 60);
            this.lblFilesFound.Size = new System.Drawing.Size(270, 20);
            //
            // lblPercent
            //
            this.lblPercent.Location = new System.Drawing.Point(290, 60);
            this.lblPercent.Size = new System.Drawing.Size(258, 20);
            this.lblPercent.Visible = false;
            //
            // label1
            //
            this.label1.Location = new System.Drawing.Point(12, 92);
            this.label1.Size = new System.Drawing.Size(100, 20);
            this.label1.Text = "Convert to:";
            //
            // cmbSaveAs
            //
            this.cmbSaveAs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSaveAs.Items.AddRange(new object[] {
            "PST file",
            "Printed documents in a ZIP file",
            "EML files",
            "EML files with an extra suffix",
            "PDF files",
            "MBOX file",
            "HTML files",
            "MHT files",
            "Word documents (RTF)",
            "Template export with attachments",
            "Lotus Notes database (NSF)",
            "MBOX file per folder",
            "Office 365 mailbox",
            "Word documents (DOC)",
            "EML files in a tar.gz archive",
            "MSG files in the Outlook data folder"});
            this.cmbSaveAs.Location = new System.Drawing.Point(160, 89);
            this.cmbSaveAs.Size = new System.Drawing.Size(388, 21);
            this.cmbSaveAs.SelectedIndexChanged += new System.EventHandler(this.cmbConv_SelectedIndexChanged);
            //
            // chkIsChoose
            //
            this.chkIsChoose.Location = new System.Drawing.Point(12, 122);
            this.chkIsChoose.Size = new System.Drawing.Size(145, 20);
            this.chkIsChoose.Text = "Choose file names:";
            this.chkIsChoose.CheckedChanged += new System.EventHandler(this.chkIsChoose_CheckedChanged);
            //
            // cmbFileNameFormat
            //
            this.cmbFileNameFormat.Location = new System.Drawing.Point(160, 120);
            this.cmbFileNameFormat.Size = new System.Drawing.Size(388, 21);
            this.cmbFileNameFormat.SelectedIndexChanged += new System.EventHandler(this.cmbFileNameFormat_SelectedIndexChanged);
            //
            // lblDestination
            //
            this.lblDestination.Location = new System.Drawing.Point(12, 156);
            this.lblDestination.Size = new System.Drawing.Size(440, 20);
            this.lblDestination.Text = "Destination:";
            //
            // txtDestination
            //
            this.txtDestination.Location = new System.Drawing.Point(12, 178);
            this.txtDestination.Size = new System.Drawing.Size(440, 20);
            //
            // btnBrowseDest
            //
            this.btnBrowseDest.Location = new System.Drawing.Point(460, 176);
            this.btnBrowseDest.Size = new System.Drawing.Size(88, 24);
            this.btnBrowseDest.Text = "Browse...";
            this.btnBrowseDest.Click += new System.EventHandler(this.btnBrowseDest_Click);
            //
            // lblOffice365Email
            //
            this.lblOffice365Email.Location = new System.Drawing.Point(12, 158);
            this.lblOffice365Email.Size = new System.Drawing.Size(140, 20);
            this.lblOffice365Email.Text = "Office 365 e-mail:";
            this.lblOffice365Email.Visible = false;
            //
            // user365EmailTb
            //
            this.user365EmailTb.Location = new System.Drawing.Point(160, 156);
            this.user365EmailTb.Size = new System.Drawing.Size(292, 20);
            this.user365EmailTb.Visible = false;
            //
            // label8
            //
            this.label8.Location = new System.Drawing.Point(12, 186);
            this.label8.Size = new System.Drawing.Size(140, 20);
            this.label8.Text = "Password:";
            this.label8.Visible = false;
            //
            // user365PassTb
            //
            this.user365PassTb.Location = new System.Drawing.Point(160, 184);
            this.user365PassTb.PasswordChar = '*';
            this.user365PassTb.Size = new System.Drawing.Size(292, 20);
            this.user365PassTb.Visible = false;
            //
            // lnklbl_365Option
            //
            this.lnklbl_365Option.Location = new System.Drawing.Point(12, 212);
            this.lnklbl_365Option.Size = new System.Drawing.Size(200, 20);
            this.lnklbl_365Option.TabStop = true;
            this.lnklbl_365Option.Text = "About the Office 365 option";
            this.lnklbl_365Option.Click += new System.EventHandler(this.lnklbl_365Option_Click);
            //
            // pnl365Option
            //
            this.pnl365Option.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnl365Option.Controls.Add(this.label5);
            this.pnl365Option.Location = new System.Drawing.Point(12, 234);
            this.pnl365Option.Size = new System.Drawing.Size(536, 50);
            this.pnl365Option.Visible = false;
            //
            // label5
            //
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Text = "Choose \"Office 365 mailbox\", type the mailbox's e-mail address and password and press Convert: the messages are uploaded to a new folder named after the time of the run.";
            //
            // lblProcess
            //
            this.lblProcess.Location = new System.Drawing.Point(12, 292);
            this.lblProcess.Size = new System.Drawing.Size(536, 20);
            //
            // progressBar2
            //
            this.progressBar2.Location = new System.Drawing.Point(12, 314);
            this.progressBar2.Size = new System.Drawing.Size(536, 18);
            this.progressBar2.Visible = false;
            //
            // lblStatus
            //
            this.lblStatus.Location = new System.Drawing.Point(12, 338);
            this.lblStatus.Size = new System.Drawing.Size(536, 20);
            //
            // progressBar1
            //
            this.progressBar1.Location = new System.Drawing.Point(12, 360);
            this.progressBar1.Size = new System.Drawing.Size(536, 18);
            this.progressBar1.Visible = false;
            //
            // lblFolderInfo
            //
            this.lblFolderInfo.Location = new System.Drawing.Point(50, 392);
            this.lblFolderInfo.Size = new System.Drawing.Size(290, 20);
            this.lblFolderInfo.Visible = false;
            //
            // pictureBox2
            //
            this.pictureBox2.Image = System.Drawing.SystemIcons.Application.ToBitmap();
            this.pictureBox2.Location = new System.Drawing.Point(12, 388);
            this.pictureBox2.Size = new System.Drawing.Size(32, 32);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            //
            // btnConvert
            //
            this.btnConvert.Location = new System.Drawing.Point(360, 390);
            this.btnConvert.Size = new System.Drawing.Size(90, 28);
            this.btnConvert.Text = "Convert";
            this.btnConvert.Click += new System.EventHandler(this.btnConvert_Click);
            //
            // btnStop
            //
            this.btnStop.Location = new System.Drawing.Point(458, 390);
            this.btnStop.Size = new System.Drawing.Size(90, 28);
            this.btnStop.Text = "Stop";
            this.btnStop.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // backgroundWorker1
            //
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            //
            // frmMainControl
            //
            this.ClientSize = new System.Drawing.Size(560, 430);
            this.Controls.Add(this.lblSource);
            this.Controls.Add(this.txtSource);
            this.Controls.Add(this.btnBrowseSource);
            this.Controls.Add(this.lblFilesFound);
            this.Controls.Add(this.lblPercent);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbSaveAs);
            this.Controls.Add(this.chkIsChoose);
            this.Controls.Add(this.cmbFileNameFormat);
            this.Controls.Add(this.lblDestination);
            this.Controls.Add(this.txtDestination);
            this.Controls.Add(this.btnBrowseDest);
            this.Controls.Add(this.lblOffice365Email);
            this.Controls.Add(this.user365EmailTb);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.user365PassTb);
            this.Controls.Add(this.lnklbl_365Option);
            this.Controls.Add(this.pnl365Option);
            this.Controls.Add(this.lblProcess);
            this.Controls.Add(this.progressBar2);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lblFolderInfo);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.btnConvert);
            this.Controls.Add(this.btnStop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmMainControl";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.frmMainControl_Load);
            this.pnl365Option.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
