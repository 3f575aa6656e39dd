/*
 * Handles the main form's events for choosing an output format, picking a destination, starting or
 * stopping a conversion, and signing in to Microsoft 365. The format handler copies
 * cmbSaveAs.SelectedIndex into nSelectedIndex. It also fills txtDestination with a default and
 * sets strCrDestClientType to "Document" for single-file output or "Email" for folder output.
 * btnConvert_Click later reads these fields to pick a worker method and start it on myThread, or
 * on backgroundWorker1 for index 12. The same button becomes a stop request once a thread has
 * started. Office365Option connects through Aspose.Email's EWSClient and hands over to
 * startExchange.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using Aspose.Email.Clients.Exchange;
using Aspose.Email.Mapi;
using Aspose.Email.Clients.Exchange.WebService;


using System.Net;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        #region Control Events
        /// <summary>
        /// Indexes 0, 12 and 13 each return early after setting their own controls. Every other
        /// index falls through to the shared checks and the default output folder at the end.
        /// </summary>
        void cmbConv_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared first so that if index 15 finds no Outlook data folder, the box ends up
            // empty instead of keeping the previous format's path.
            txtDestination.Text = "";
            nSelectedIndex = cmbSaveAs.SelectedIndex;
            // Index 0 writes a single .msg file, for example Desktop\Converted to
            // MSG<timestamp>.msg. The timestamp has the form yyyy-MM-dd HH-mm-ss and uses hyphens,
            // since Windows does not allow colons in file names.
            if (nSelectedIndex == 0)
            {
                lblOffice365Email.Visible = false;
                user365EmailTb.Visible = false;
                label8.Visible = false;
                user365PassTb.Visible = false;
                lblDestination.Visible = true;
                txtDestination.Visible = true;
                btnBrowseDest.Visible = true;
                chkIsChoose.Enabled = false;
                // InitialDirectory takes the bare Desktop path here, before the file name is
                // appended to txtDestination below.
                txtDestination.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop); saveFileDialog1.InitialDirectory = txtDestination.Text;
                strCrDestClientType = "Document";
                DateTime dt = DateTime.Now;
                String mDatestr = dt.ToString("yyyy-MM-dd HH-mm-ss");
                String filename = "Converted to MSG" + mDatestr;
                saveFileDialog1.FileName = filename;
                saveFileDialog1.Filter = "MSG Files (*.MSG)|*.msg";
                txtDestination.Text = txtDestination.Text + @"\" + filename + ".msg";
                return;
            }
            else if (nSelectedIndex == 12)
            {
                lblOffice365Email.Visible = true;
                user365EmailTb.Visible = true;
                label8.Visible = true;
                user365PassTb.Visible = true;
                strCrDestClientType = "Email";
                lblDestination.Visible = false;
                txtDestination.Visible = false;
                btnBrowseDest.Visible = false;
                chkIsChoose.Enabled = false;
                DateTime dt = DateTime.Now;
                String mDatestr = dt.ToString("yyyy-MM-dd HH-mm-ss");
                txtDestination.Text = mDatestr;
                return;
            }
            else if(nSelectedIndex == 13)
            {
                lblOffice365Email.Visible = false;
                user365EmailTb.Visible = false;
                label8.Visible = false;
                user365PassTb.Visible = false;
                lblDestination.Visible = true;
                txtDestination.Visible = true;
                btnBrowseDest.Visible = true;
                chkIsChoose.Enabled = false;
                txtDestination.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop); saveFileDialog1.InitialDirectory = txtDestination.Text;
                strCrDestClientType = "Document";
                DateTime dt = DateTime.Now;
                String mDatestr = dt.ToString("yyyy-MM-dd HH-mm-ss");
                String filename = "Converted to MSG" + mDatestr;
                saveFileDialog1.FileName = filename;
                saveFileDialog1.Filter = "PDF Files (*.pdf)|*.pdf";
                txtDestination.Text = txtDestination.Text + @"\" + filename + ".pdf";
                return;
            }
            else
            {
                chkIsChoose.Enabled = true;
                lblDestination.Visible = true;
                txtDestination.Visible = true;
                btnBrowseDest.Visible = true;
                lblOffice365Email.Visible = false;
                user365EmailTb.Visible = false;
                label8.Visible = false;
                user365PassTb.Visible = false;
            }

            // Index 15 writes into the Outlook data folder under roaming AppData. btnBrowseDest
            // stays hidden, so this location cannot be changed. strDestPSTOLK and
            // isOutlookPath_Exist are set here and checked again by btnConvert_Click before any
            // thread starts.
            if (nSelectedIndex == 15)
            {
                isOutlookPath_Exist = false;
                btnBrowseDest.Visible = false;
                chkIsChoose.Enabled = false;
                string strOutlookDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                strOutlookDir = strOutlookDir + @"\Microsoft\Outlook";
                if (!Directory.Exists(strOutlookDir))
                {
                    string strOutlookPath = "Sorry, PST File is not found.";
                    MessageBoxButtons btnPst14 = MessageBoxButtons.OK;
                    DialogResult rslt14 = MessageBox.Show(strOutlookPath, strMessageBoxCaption, btnPst14, MessageBoxIcon.Warning);
                    return;
                }
                else
                {
                    strCrDestClientType = "Email";
                    DirectoryInfo di = new DirectoryInfo(strOutlookDir);
                    String filename = string.Empty;
                    // The first subfolder returned by the enumeration whose name ends in "Files"
                    // is used, and any later matches are ignored.
                    foreach (DirectoryInfo folder in di.EnumerateDirectories())
                    {
                        if (folder.Name.EndsWith("Files"))
                        {
                            filename = folder.FullName;
                            break;
                        }

                    }
                    // filename stays empty when no subfolder matched, which leads to the warning
                    // branch.
                    if (filename.Length > 0)
                    {
                        isOutlookPath_Exist = true;
                        filename = filename + @"\Outlook.pst";
                        strDestPSTOLK = filename;

                        txtDestination.Text = strDestPSTOLK;
                        return;
                    }
                    else
                    {
                        string strOutlookPath = "Sorry, PST File is not found in the Outlook data folder.";
                        MessageBoxButtons btnPst14 = MessageBoxButtons.OK;
                        DialogResult rslt14 = MessageBox.Show(strOutlookPath, strMessageBoxCaption, btnPst14, MessageBoxIcon.Warning);
                        return;
                    }
                }
            }
            else if (nSelectedIndex == 5 || nSelectedIndex == 11 || nSelectedIndex == 14)
                chkIsChoose.Enabled = false;
            else
                chkIsChoose.Enabled = true;


            // Sets the default output for folder-based formats to Desktop\Converted <timestamp>.
            // The folder is not created here; btnConvert_Click creates it when it is missing.
            DateTime dt1 = DateTime.Now;
            String mDatestr1 = dt1.ToString("yyyy-MM-dd HH-mm-ss");
            string strDestinationDefaultDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            strDestinationDefaultDir = strDestinationDefaultDir + @"\Converted " + mDatestr1;
            txtDestination.Text = strDestinationDefaultDir;
            strCrDestClientType = "Email";
        }

        /// <summary>
        /// Empty handler, so clicking a cell in dgvFiles has no effect.
        /// </summary>
        void dgvFiles_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// The same button starts or stops a conversion, and its caption decides which. Starting
        /// requires a non-empty srcMboxFiles list. Index 12 is handed to backgroundWorker1; other
        /// indexes prepare the destination and run the matching worker method on myThread. Any
        /// exception is shown in full in a message box.
        /// </summary>
        void btnConvert_Click(object sender, EventArgs e)
        {
            try
            {

                // The caption becomes "Stop Converting" once a conversion thread has been created
                // further down.
                if (btnConvert.Text == "Stop Converting")
                {
                    // The worker is paused while the confirmation dialog is open and resumed
                    // afterwards, whatever the answer. The answer is kept in blStopProcess.
                    if (myThread != null)
                        myThread.Suspend();
                    String strMsgberror = "Are you sure you want to Stop Converting?";
                    MessageBoxButtons Err_btnrs;
                    DialogResult confim_rslt;
                    Err_btnrs = MessageBoxButtons.YesNo;
                    confim_rslt = MessageBox.Show(strMsgberror, strMessageBoxCaption, Err_btnrs, MessageBoxIcon.Question);
                    if (confim_rslt == DialogResult.Yes)
                        blStopProcess = true;
                    else
                        blStopProcess = false;

                    if (myThread != null)
                        myThread.Resume();
                }
                else
                {
                    // Strings are immutable, so later assignments to strSourceDirectory leave the
                    // value copied into strFixedSourceDirectory for this run unchanged.
                    strFixedSourceDirectory = strSourceDirectory;
                    // Maximum is set before the empty check, so with zero files it becomes 0 and
                    // the method then returns with a warning.
                    this.progressBar1.Maximum = srcMboxFiles.Count;
                    if (srcMboxFiles.Count == 0)
                    {

                        string strMsgberror = "There are no files or directory chosen to Convert.\nPlease check your Source or Destination Directory location,then click convert again.";
                        MessageBoxButtons Err_btnrs;
                        Err_btnrs = MessageBoxButtons.OK;
                        DialogResult rslt_ = MessageBox.Show(strMsgberror, strMessageBoxCaption, Err_btnrs, MessageBoxIcon.Warning);
                        return;
                    }

                    // Microsoft 365 uploads run on backgroundWorker1 rather than myThread and need no
                    // destination path. The timestamp refreshes the hidden destination box.
                    if (nSelectedIndex == 12)
                    {
                        DateTime dt = DateTime.Now;
                        string mDatestr = dt.ToString("yyyy-MM-dd HH-mm-ss");
                        txtDestination.Text = mDatestr;
                        btnConvert.Enabled = false;
                        user365EmailTb.Enabled = false;
                        user365PassTb.Enabled = false;

                        backgroundWorker1.RunWorkerAsync();
                        return;
                    }
                    else if (txtDestination.Text.Trim() != string.Empty)
                    {
                        // For folder output the destination directory is created if missing. Index
                        // 15 is skipped because its destination is the Outlook.pst path and is
                        // prepared further down.
                        if (strCrDestClientType == "Email")
                        {
                            if (!Directory.Exists(txtDestination.Text) && nSelectedIndex != 15)
                            {
                                Directory.CreateDirectory(txtDestination.Text);
                            }
                            // nSelectedIndex picks the worker method. Indexes 2 and 3 share the
                            // EML method and 6 and 7 share ConvertMailboxFiles. Indexes 14 and 15
                            // build extra paths before creating their thread.
                            if (nSelectedIndex == 2 || nSelectedIndex == 3)
                                myThread = new Thread(new ThreadStart(this.BrowseFilesReadFolderStructureEml));
                            else if (nSelectedIndex == 1)
                                myThread = new Thread(new ThreadStart(this.BrowseFilesReadFolderStructureWord));
                            else if (nSelectedIndex == 4)
                                myThread = new Thread(new ThreadStart(this.BrowseFilesReadFolderStructurePdf));
                            else if (nSelectedIndex == 5)
                                myThread = new Thread(new ThreadStart(this.BrowseFilesReadFolderStructureMbox));
                            else if (nSelectedIndex == 6 || nSelectedIndex == 7)
                                myThread = new Thread(new ThreadStart(this.ConvertMailboxFiles));
                            else if (nSelectedIndex == 8)
                                myThread = new Thread(new ThreadStart(this.BrowseFilesReadFolderStructureRtf));
                            else if (nSelectedIndex == 9)
                                myThread = new Thread(new ThreadStart(this.BrowseFilesReadFolderStructureLotus));
                            else if (nSelectedIndex == 10)
                                myThread = new Thread(new ThreadStart(this.startNSF));
                            else if (nSelectedIndex == 11)
                                myThread = new Thread(new ThreadStart(this.BrowseFilesReadFolderStructureMboxPerFolder));
                            else if (nSelectedIndex == 14)
                            {
                                DateTime dt = DateTime.Now;
                                string mDatestr = dt.ToString("yyyy-MM-dd HH-mm-ss");
                                // strTarGzPath becomes <destination>\<timestamp>_output, while
                                // the conversion itself writes into <destination>\output.
                                strTarGzPath = txtDestination.Text;
                                strTarGzPath = strTarGzPath + @"\" + mDatestr + "_output";
                                txtDestination.Text = txtDestination.Text + @"\output";
                                // Example: a destination of Desktop\Converted <t1> gives
                                // strTarGzPath = Desktop\Converted <t1>\<t2>_output and
                                // txtDestination = Desktop\Converted <t1>\output. Only the output
                                // folder is created here.
                                Directory.CreateDirectory(txtDestination.Text);
                                myThread = new Thread(new ThreadStart(this.startTarGz));
                            }
                            else if (nSelectedIndex == 15)
                            {
                                chkIsChoose.Enabled = false;
                                // Selecting index 15 set isOutlookPath_Exist, and the flag is
                                // checked again here because the earlier search may have found
                                // nothing.
                                if (!isOutlookPath_Exist)
                                {
                                    string strOutlookPath = "Sorry, PST File is not found.";
                                    MessageBoxButtons btnPst14 = MessageBoxButtons.OK;
                                    DialogResult rslt14 = MessageBox.Show(strOutlookPath, strMessageBoxCaption, btnPst14, MessageBoxIcon.Warning);
                                    return;
                                }
                                // Example: with strDestPSTOLK = ...\Outlook\<name>
                                // Files\Outlook.pst, cutting at the last backslash leaves
                                // ...\Outlook\<name> Files. The new destination is then
                                // ...\Outlook\<name> Files\New-PST-File-<timestamp>\Outlook.pst.
                                DateTime start = DateTime.Now;
                                String date_ = start.ToString("yyyy-MM-dd HH-mm-ss");
                                strChkDestPSTOLK = strDestPSTOLK + @"\" + "New-PST-File-" + date_;
                               
                                // The new folder goes beside Outlook's own Outlook.pst, not below it.
                                strChkDestPSTOLK = strDestPSTOLK.Substring(0, strDestPSTOLK.LastIndexOf('\\')) + @"\" + "New-PST-File-" + date_ + @"\Outlook.pst";
                                Directory.CreateDirectory(strChkDestPSTOLK);
                                txtDestination.Text = strChkDestPSTOLK;
                                myThread = new Thread(new ThreadStart(this.BrowseFilesReadFolderStructurePST));
                            }

                            // Locks the format choice and destination while the thread runs.
                            // btnConvert stays enabled because it now acts as the stop button.
                            if (myThread != null)
                            {
                                btnConvert.Text = "Stop Converting";
                                btnBrowseDest.Enabled = false;
                                chkIsChoose.Enabled = false;
                                cmbSaveAs.Enabled = false;
                            }
                            myThread.Start();
                        }
                        else if (strCrDestClientType == "Document")
                        {
                            // Document conversions write one file: index 0 uses startPST and index
                            // 13 uses BrowseFilesReadFolderStructureDoc.
                            if (nSelectedIndex == 0)
                                myThread = new Thread(new ThreadStart(this.startPST));
                            else if (nSelectedIndex == 13)
                                myThread = new Thread(new ThreadStart(this.BrowseFilesReadFolderStructureDoc));
                            if (myThread != null)
                            {
                                btnConvert.Text = "Stop Converting";
                                chkIsChoose.Enabled = false;
                                cmbSaveAs.Enabled = false;
                            }
                            myThread.Start();
                        }
                    }
                    else
                    {
                        // Reached when the destination box is blank or holds only spaces. One such
                        // case is index 15 when no Outlook data folder was found, because the
                        // selection handler cleared the box.
                        string strMsgbEmpty = "Destination File is Empty";
                        MessageBoxButtons btnEmpty = MessageBoxButtons.OK;
                        MessageBox.Show(strMsgbEmpty, strMessageBoxCaption, btnEmpty, MessageBoxIcon.Warning);
                        return;
                    }

                }
            }
            catch (Exception ex)
            {
                // ex.ToString() shows the exception type, message and stack trace in the message
                // box.
                DialogResult dlg = MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Lets the user replace the default destination. Indexes 0 and 13 use saveFileDialog1 with
        /// a new timestamped name; all others use folderBrowserDialog1. Cancelling any dialog
        /// leaves txtDestination and strCrDestClientType as they were.
        /// </summary>
        void btnBrowseDest_Click(object sender, EventArgs e)
        {
            string strOutDir;

            // Index 0 sets no filter here and uses the MSG filter that the selection handler
            // applied when index 0 was chosen.
            if (nSelectedIndex == 0)
            {
                DateTime dt = DateTime.Now;
                String mDatestr = dt.ToString("yyyy-MM-dd HH-mm-ss");
                String filename = "Converted to MSG" + mDatestr;
                saveFileDialog1.FileName = filename;
                if (saveFileDialog1.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                txtDestination.Text = saveFileDialog1.FileName;
                strCrDestClientType = "Document";
                return;
            }
            else if (nSelectedIndex == 13)
            {
                String mDatestr = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
                String filename = "Converted to MSG" + mDatestr;
                saveFileDialog1.FileName = filename;
                saveFileDialog1.Filter = "PDF Files (*.pdf)|*.pdf";
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    txtDestination.Text = saveFileDialog1.FileName;
                    strCrDestClientType = "Document";
                }
            }
            else
            {

                if (folderBrowserDialog1.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                DateTime dt = DateTime.Now;
                String mDatestr = dt.ToString("yyyy-MM-dd HH-mm-ss");
                // Example: choosing a folder <chosen> gives <chosen>\Converted <timestamp>. Unlike
                // the default set by the selection handler, this folder is created immediately.
                strOutDir = folderBrowserDialog1.SelectedPath + @"\Converted " + mDatestr;
                Directory.CreateDirectory(strOutDir);
                txtDestination.Text = strOutDir;
                strCrDestClientType = "Email";
            }
        }

        /// <summary>
        /// Shows or hides pnl365Option on each click.
        /// </summary>
        void lnklbl_365Option_Click(object sender, EventArgs e)
        {
            if (this.pnl365Option.Visible)
            {
                this.pnl365Option.Visible = false;
            }
            else
            {
                this.pnl365Option.Visible = true;
            }
        }

        /// <summary>
        /// Both boxes must hold non-blank text, otherwise a warning is shown and the application
        /// exits. The credential uses the typed email and password with an empty domain. Client and
        /// info are form fields, so the connection made here remains available after this method
        /// returns. On success startExchange runs next, and a sign-in failure ends with the same
        /// warning and ExitApplication.
        /// </summary>
        public void Office365Option()
        {
            try
            {
                if ((user365EmailTb.Text.Trim() == string.Empty) || (user365PassTb.Text.Trim() == string.Empty))
                {
                    string strMsgo365Empty = "Please input your Microsoft 365 login email and password to procceed";

                    MessageBoxButtons btnEmpty = MessageBoxButtons.OK;
                    MessageBox.Show(strMsgo365Empty, strMessageBoxCaption, btnEmpty, MessageBoxIcon.Warning);
                    ExitApplication();
                }
                else
                {
                    try
                    {
                        setStatusText(-1);
                        // Reset before connecting so the catch block can tell whether this attempt
                        // fetched mailbox info, rather than seeing a value left over from an
                        // earlier run.
                        info = null;
                        System.Net.NetworkCredential cred = new System.Net.NetworkCredential(user365EmailTb.Text, user365PassTb.Text, "");
                        Client = EWSClient.GetEWSClient("https://outlook.office365.com/ews/exchange.asmx", cred);
                        // Set before any folder lookups so that folder paths passed to the client
                        // are separated with '/'.
                        Client.UseSlashAsFolderSeparator = true;
                        // Mailbox info is requested for the same address used to sign in.
                        info = Client.GetMailboxInfo(user365EmailTb.Text);
                        if (Client == null)
                        {
                            string strMsgCoonNoSuc = "Connection Not Successful.\nMake sure that your Username and Password is correct!";
                            MessageBoxButtons btnCoonSuccess = MessageBoxButtons.OK;
                            DialogResult rslt_ = MessageBox.Show(strMsgCoonNoSuc, strMessageBoxCaption, btnCoonSuccess, MessageBoxIcon.Warning);
                            ExitApplication();
                            return;
                        }
                    }
                    catch
                    {
                        // The application exits if no client was created or the mailbox info
                        // could not be fetched, as with a wrong password.
                        if (Client == null || info == null)
                        {
                            string strMsgCoonNoSuc = "Connection Not Successful.\nMake sure that your Username and Password is correct!";
                            MessageBoxButtons btnCoonSuccess = MessageBoxButtons.OK;
                            DialogResult rslt_ = MessageBox.Show(strMsgCoonNoSuc, strMessageBoxCaption, btnCoonSuccess, MessageBoxIcon.Warning);
                            ExitApplication();
                            return;
                        }
                    }
                    // Reached only after a successful sign-in.
                    startExchange();
                }

            }
            catch (Exception )
            {
                string strMsgCoonNoSuc = "Connection Not Successful.\nMake sure that your Username and Password is correct!";
                MessageBoxButtons btnCoonSuccess = MessageBoxButtons.OK;
                DialogResult rslt_ = MessageBox.Show(strMsgCoonNoSuc, strMessageBoxCaption, btnCoonSuccess, MessageBoxIcon.Warning);
                ExitApplication();
            }
        }

      
        #endregion
    }
}
