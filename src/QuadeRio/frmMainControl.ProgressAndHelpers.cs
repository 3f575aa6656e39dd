/*
 * Drives the form's progress display, the start and cancel of a run, and small string and byte
 * helpers. Worker threads report through UpdateProgressBar, ReportAmountOfFiles and
 * PrepareProgressBarForPSTs. Each of these re-invokes itself on the UI thread when called from
 * another thread, and treats some small and negative values as status codes rather than counts.
 * btnBrowseDestination_Click sets straction, and btnStart_Click reads it to choose between the
 * conversion workers (picked by nSelectedIndex) and the upload worker startPST. Start and cancel
 * share myThread and blStopProcess, and controlEnabledConvertUpload restores the controls, clears
 * blStopProcess and empties the source list when a run ends.
 */
using Aspose.Email.Clients.Exchange.WebService;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Mapi;


namespace QuadeRio
{
    public partial class frmMainControl : System.Windows.Forms.Form
    {
        /// <summary>
        /// Reports UpdateProgressBar Position
        /// </summary>
        /// <param name="iPos"></param>
        private void UpdateProgressBar(int iPos)
        {
            // Update the progress bar's value by calculating the percentage of files done
            if (!this.lblProcess.InvokeRequired)
            {

                // progressBar2 is shown on every call that reaches the UI thread, including iPos
                // 0, which only resets the label.
                progressBar2.Visible = true;
                // A zero position shows strProcess alone; for 7 the label reads strProcess
                // followed by " 7".
                if (iPos != 0)
                    this.lblProcess.Text = strProcess + " " + iPos.ToString();
                else
                    this.lblProcess.Text = strProcess;
                // Only positive values move the bar, so 0 leaves its current value; a value above
                // progressBar2.Maximum makes the Value setter throw ArgumentOutOfRangeException,
                // with no catch in this method.
                if (iPos > 0)
                {
                    this.progressBar2.Value = iPos;
                }
            }
            else
            {
                // It's on a different thread, so use Invoke.
                UpdateProgressDelegate update = new UpdateProgressDelegate(UpdateProgressBar);
                // Control.Invoke is synchronous, so the calling thread waits until the UI thread
                // has run this method with the same iPos.
                object[] args = { iPos };
                this.Invoke(update, args);
            }
        }

        /// <summary>
        /// Shows the found-file count on lblFilesFound and progressBar1 and a status line on
        /// lblPercent; -1, 0 and 1 select fixed messages, and -2 leaves lblPercent unchanged.
        /// </summary>
        private void ReportAmountOfFiles(int iPos)
        {
            try
            {
                if (!lblFilesFound.InvokeRequired)
                {
                    // The raw value is appended even for the status codes, so -1 shows
                    // strSourceFoundMessage followed by "-1".
                    lblFilesFound.Text = strSourceFoundMessage + iPos.ToString();
                    progressBar1.Visible = true;
                    lblPercent.Visible = true;
                    // This inner catch keeps an out-of-range bar value from ending the method; the
                    // visibility changes above have already run by then.
                    try
                    {
                        if (iPos > 0)
                            progressBar1.Value = iPos;
                    }
                    catch { }

                }
                else
                {
                    // It's on a different thread, 
                    ReportAmountOfFilesDelegate update = new ReportAmountOfFilesDelegate(ReportAmountOfFiles);
                    object[] args = { iPos };
                    this.Invoke(update, args);
                }
            }
            catch { }

            try
            {
                // Called from another thread, the first block has already marshalled the whole
                // method and this check marshals it again, so the UI-thread body runs twice with
                // the same iPos and sets the same values.
                if (lblPercent.InvokeRequired)
                {
                    ReportAmountOfFilesDelegate update = new ReportAmountOfFilesDelegate(ReportAmountOfFiles);
                    object[] args = { iPos };
                    Object outval = this.Invoke(update, args);
                }
                else
                {
                    // -1, 0 and 1 select strNoSourceFiles, strSourceFilesScanning and
                    // strSourceFilesScanned, so a real count of 1 is never shown as a number in
                    // lblPercent.
                    if (iPos == -1)
                    {
                        lblPercent.Visible = true;
                        lblPercent.Text = strNoSourceFiles;
                    }
                    else if (iPos == 0)
                    {
                        lblPercent.Visible = true;
                        lblPercent.Text = strSourceFilesScanning;
                    }
                    else if (iPos == 1)
                    {
                        lblPercent.Visible = true;
                        lblPercent.Text = strSourceFilesScanned;
                    }
                    else if (iPos != -2)
                    {
                        lblPercent.Visible = true;
                        string strtemp = string.Empty;
                        // strtemp starts empty, so for 25 the text is sourceFoundFiles, a space,
                        // "25" and ")". Values below -2 also land in this branch.
                        strtemp += strtemp + sourceFoundFiles + " " + iPos.ToString() + ")";
                        lblPercent.Text = strtemp;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Helps to Prepare Progress for PST scan
        /// </summary>
        /// <param name="iPos"></param>

        private void PrepareProgressBarForPSTs(int iPos)
        {
            // Uses the same two-block layout as ReportAmountOfFiles, but -1 and -2 also hide
            // progressBar1, and counts above 1 use the scanning-percentage strings.
            try
            {
                if (!lblFilesFound.InvokeRequired)
                {
                    // -1 and -2 hide progressBar1. -2 picks the contacts message for nSelectedIndex 11 and
                    // the e-mails message for every other index.
                    if (iPos == -1)
                    {
                        lblPercent.Visible = true;
                        lblPercent.Text = strNoSourceFiles;
                        progressBar1.Visible = false;
                    }
                    else if (iPos == -2)
                    {
                        lblPercent.Visible = true;
                        if (nSelectedIndex == 11)
                            lblPercent.Text = strNoMBOXFileContactsErrors;
                        else
                            lblPercent.Text = strNoMBOXFileEmailsErrors;
                        progressBar1.Visible = false;
                    }
                    else
                    {
                        // Reached for 0, positive values and values below -2; the number is
                        // appended to strScanningMessage.
                        lblFilesFound.Text = strScanningMessage + iPos.ToString();
                        progressBar1.Visible = true;
                        lblPercent.Visible = true;
                        if (iPos > 0)
                            progressBar1.Value = iPos;
                    }
                }
                else
                {
                    ReportAmountOfFilesDelegate update = new ReportAmountOfFilesDelegate(PrepareProgressBarForPSTs);
                    object[] args = { iPos };
                    Object outval = this.Invoke(update, args);
                }
            }
            catch { }

            try
            {
                if (lblPercent.InvokeRequired)
                {
                    ReportAmountOfFilesDelegate update = new ReportAmountOfFilesDelegate(PrepareProgressBarForPSTs);
                    object[] args = { iPos };
                    Object outval = this.Invoke(update, args);
                }
                else
                {
                    // Both blocks set -1 and -2 the same way, so the outcome does not depend on
                    // which block ran last.
                    if (iPos == -1)
                    {
                        lblPercent.Visible = true;
                        lblPercent.Text = strNoSourceFiles;
                        progressBar1.Visible = false;
                    }
                    else if (iPos == -2)
                    {
                        lblPercent.Visible = true;
                        if (nSelectedIndex == 11)
                            lblPercent.Text = strNoMBOXFileContactsErrors;
                        else
                            lblPercent.Text = strNoMBOXFileEmailsErrors;
                        progressBar1.Visible = false;
                    }
                    else if (iPos == 0)
                    {
                        lblPercent.Visible = true;
                        lblPercent.Text = strSourceFilesScanning;
                    }
                    else if (iPos == 1)
                    {
                        // One found item gets its own fixed pair of strings with no number in it.
                        lblPercent.Visible = true;
                        string strtemp = string.Empty;
                        strtemp = strtemp + strOneFileFound + strOneFileFoundClose;
                        lblPercent.Text = strtemp;
                    }
                    else if (iPos > 1)
                    {
                        // For 40 the text is toolScanningpercentage, "40" and
                        // toolScanningpercentageclose. Values below -2 match no branch and leave
                        // lblPercent as it was.
                        lblPercent.Visible = true;
                        string strtemp = string.Empty;
                        strtemp = strtemp + toolScanningpercentage + iPos.ToString() + toolScanningpercentageclose;
                        lblPercent.Text = strtemp;
                    }

                }
            }
            catch { }

        }

        /// <summary>
        /// Sets the Aspose.Email licence from the embedded licence text
        /// </summary>
        private void SetAsposeEmaiLicence()
        {
            // Any failure while decoding or applying the licence is swallowed, so the method
            // returns normally and nothing is reported.
            try
            {
                string strLicense = "<ASPOSE_EMAIL_LICENSE_BASE64>";
                // The base64 text is turned into bytes, read as UTF-8 text and encoded back to
                // UTF-8 bytes, then wrapped in a stream for License.SetLicense.
                byte[] licenseBytes = Convert.FromBase64String(strLicense);
                string strLicenseText = Encoding.UTF8.GetString(licenseBytes);
                byte[] data = Encoding.UTF8.GetBytes(strLicenseText);
                MemoryStream stream = new MemoryStream(data);
                new Aspose.Email.License().SetLicense(stream);
            }
            catch { }
        }

        /// <summary>
        /// Returns a new array the same length as szData with each byte XORed with iValue, leaving
        /// szData unchanged; for 0x41 and 0x20 the byte becomes 0x61, and applying the method twice
        /// with the same value gives back the input. An iValue above 255 or below 0 makes every
        /// result fall outside 0 to 255, so Convert.ToByte throws OverflowException on the first
        /// byte; an empty array returns empty.
        /// </summary>
        public byte[] GetBytes(byte[] szData, int iValue)
        {
            // Set the temp value Holder to the size of Input
            byte[] data = new byte[szData.Length];
            for (int i = 0; i < szData.Length; i++)
                data[i] = Convert.ToByte(szData[i] ^ iValue); // XOR each byte with the given value

            return data;
        }

        /// <summary>
        /// Resets the controls once a conversion has ended
        /// </summary>
        private void controlEnabledConvertUpload()
        {
            // Clearing srcMboxFiles and txtSource means a new source must be chosen, otherwise the
            // next Start reports strFilesNotFound.
            try
            {
                if (!txtSource.InvokeRequired)
                {
                    btnConvert.Enabled = true;
                    srcMboxFiles.Clear();
                    lblStatus.Focus();
                    txtSource.Text = string.Empty;
                    txtDestination.Text = string.Empty;
                    progressBar2.Value = 0;
                    progressBar2.Visible = false;
                    lblFolderInfo.Visible = false;
                    progressBar1.Visible = false;
                    lblPercent.Visible = false;
                    lblProcess.Text = string.Empty;
                    lblStatus.Text = string.Empty;
                    lblFilesFound.Text = string.Empty;
                    btnConvert.Text = strStart;
                    // blStopProcess is reset so the next run does not start out aborted.
                    blStopProcess = false;
                    cmbSaveAs.Enabled = true;
                    // The file-name format choice is disabled for source indices 0, 5, 11 and 14
                    // and enabled for the others; index 12 disables it again below.
                    if (nSelectedIndex == 0 || nSelectedIndex == 5 || nSelectedIndex == 11 || nSelectedIndex == 14)
                        cmbFileNameFormat.Enabled = false;
                    else
                        cmbFileNameFormat.Enabled = true;

                    // btnBrowseDestination_Click does nothing for index 12, so straction is set
                    // here instead, Client is dropped, and the destination controls are swapped
                    // for the Office 365 e-mail and password fields.
                    if (nSelectedIndex == 12)
                    {
                        Client = null;
                        straction = strConverting;
                        cmbFileNameFormat.Enabled = false;
                        lblDestination.Visible = false;
                        txtDestination.Visible = false;
                        btnBrowseDest.Visible = false;
                        lblOffice365Email.Visible = true;
                        user365PassTb.Visible = true;
                        label8.Visible = true;
                        user365EmailTb.Visible = true;
                        user365PassTb.Enabled = true;
                        user365EmailTb.Enabled = true;
                    }
                    txtDestination.Enabled = true;
                    btnBrowseDest.Enabled = true;
                }
                else
                {
                    // When called from another thread, the reset is marshalled onto the UI thread
                    // and the caller waits for it.
                    ControlEnabledConvertUploadDelegate update = new ControlEnabledConvertUploadDelegate(controlEnabledConvertUpload);
                    this.Invoke(update, new object[0]);
                }
            }
            catch { }
        }

        /// <summary>
        /// getExtension
        /// </summary>
        /// <param name="strfilename"></param>
        /// <returns>sfilename</returns>
        private string getExtension(string strfilename)
        {
            // The last dot is used, so "report.final.pdf" gives "pdf"; a name ending in a dot
            // gives an empty string, and a name with no dot comes back whole.
            int index = strfilename.LastIndexOf(".");
            if (index != -1)
            {
                string sfilename = strfilename.Substring(index + 1, strfilename.Length - index - 1);
                return sfilename;
            }
            else
                return strfilename;
        }

        /// <summary>
        /// Returns the file name without its extension
        /// </summary>
        /// <returns></returns>
        private string setupBrowseSourceOutlook(string strfilename)
        {

            // Cuts at the last dot, so "mail.pst" gives "mail"; without a dot the name is returned
            // unchanged.
            int index = strfilename.LastIndexOf(".");
            return index != -1 ? strfilename.Substring(0, index) : strfilename;
        }

        /// <summary>
        /// ConvertToTitleCase converts a string to title case
        /// </summary>
        /// <returns></returns>
        private string ConvertToTitleCase(string sMyString)
        {
            // Lower-casing first matters because ToTitleCase leaves all-capital words as they are;
            // "HELLO WORLD" becomes "Hello World". A null input throws NullReferenceException.
            return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(sMyString.ToLower());
        }


        /// <summary>
        /// frm_FormClosing Which is invoked when the form is closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frm_FormClosing_YesOrNo(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Yes lets the form close; any other answer sets e.Cancel and keeps it open.
            DialogResult result;
            result = MessageBox.Show(strAbortMessage, strMessageBoxCaption,
         MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void frm_FormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void btnBrowseDestination_Click(System.Object sender, System.EventArgs e)
        {

            string sdate, umngdir;
            // Folder-based targets get a new timestamped subfolder, index 0 gets a save-file name,
            // and index 12 is left unchanged here.
            if (nSelectedIndex != 0 && nSelectedIndex != 12)
            {
                txtDestination.Text = string.Empty;
                folderBrowserDialog1.SelectedPath = string.Empty;
                if (folderBrowserDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                // HH is the 24-hour clock, so the morning and evening of one day differ.
                sdate = DateTime.Now.ToString("MMM-dd-yyyy-HH-mm-ss");
                umngdir = folderBrowserDialog1.SelectedPath;
                // The timestamp is the month abbreviation, day, year, hour, minute and second,
                // joined by hyphens.
                umngdir = umngdir + @"\Emilnvt_Conversion_" + sdate;
                // The subfolder is created as soon as the folder is picked, before any conversion
                // starts, and its path becomes the destination.
                System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(umngdir);
                txtDestination.Text = umngdir;
                // btnStart_Click reads straction to decide which worker runs; this value sends it
                // to the conversion workers.
                straction = strConverting;
            }
            else if (nSelectedIndex == 0)
            {
                // The file name is prefilled with strNewPrefix and the same timestamp; cancelling
                // the dialog leaves the destination empty and straction unchanged.
                txtDestination.Text = string.Empty;
                DateTime dt = DateTime.Now;
                String sDate = dt.ToString("MMM-dd-yyyy-HH-mm-ss");
                string strfilename = strNewPrefix + sDate;
                saveFileDialog1.FileName = strfilename;
                if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    txtDestination.Text = saveFileDialog1.FileName;
                    straction = strUploading;
                }
            }
        }

        private void btnStart_Click(System.Object sender, System.EventArgs e)
        {
            try
            {

                // While a run is active the button shows strCancel, so a click asks whether to
                // abort instead of starting.
                if (btnConvert.Text == strCancel)
                {
                    // The worker is held while the question is open and resumed whatever the
                    // answer; choosing No clears blStopProcess again.
                    if (myThread != null)
                        myThread.Suspend();
                    DialogResult result = MessageBox.Show(strAbortMessage, strMessageBoxCaption,
             MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    // Yes sets blStopProcess; the worker is resumed either way, and the button
                    // text stays strCancel here.
                    if (result == DialogResult.Yes)
                        blStopProcess = true;
                    else
                        blStopProcess = false;
                    if (myThread != null)
                        myThread.Resume();
                }
                else
                {
                    // Maximum is set from the source count before the empty check, and the
                    // progress methods later write their values against this limit.
                    progressBar1.Maximum = srcMboxFiles.Count;
                    if (srcMboxFiles.Count == 0)
                    {

                        string strError1 = strFilesNotFound;
                        MessageBoxButtons button1 = MessageBoxButtons.OK;
                        System.Windows.Forms.DialogResult result = MessageBox.Show(strError1, strMessageBoxCaption, button1, MessageBoxIcon.Exclamation);
                        return;
                    }
                    // A blank or whitespace-only destination stops here with
                    // strDestinationErrMessage.
                    if (txtDestination.Text.Trim() != string.Empty)
                    {
                        // If straction matches neither strConverting nor strUploading, no thread
                        // starts and the controls stay as they are.
                        if (straction == strConverting)
                        {

                            // Each source type index maps to its own worker method; an index
                            // without one starts nothing.
                            myThread = null;
                            if (nSelectedIndex == 2 || nSelectedIndex == 3)
                                myThread = new System.Threading.Thread(new ThreadStart(BrowseFilesReadFolderStructureEml));
                            else if (nSelectedIndex == 1)
                                myThread = new System.Threading.Thread(new ThreadStart(BrowseFilesReadFolderStructureWord));
                            else if (nSelectedIndex == 4)
                                myThread = new System.Threading.Thread(new ThreadStart(BrowseFilesReadFolderStructurePdf));
                            else if (nSelectedIndex == 5)
                                myThread = new System.Threading.Thread(new ThreadStart(BrowseFilesReadFolderStructureMbox));
                            else if (nSelectedIndex == 6 || nSelectedIndex == 7)
                                myThread = new System.Threading.Thread(new ThreadStart(ConvertMailboxFiles));
                            else if (nSelectedIndex == 8)
                                myThread = new System.Threading.Thread(new ThreadStart(BrowseFilesReadFolderStructureRtf));
                            else if (nSelectedIndex == 9)
                                myThread = new System.Threading.Thread(new ThreadStart(BrowseFilesReadFolderStructureLotus));
                            else if (nSelectedIndex == 10)
                                myThread = new System.Threading.Thread(new ThreadStart(startNSF));

                            // Controls are locked and the button becomes the cancel button only
                            // when a worker exists; any index not listed above, such as 0 or 11
                            // and higher, leaves the form idle.
                            if (myThread != null)
                            {
                                btnConvert.Text = strCancel;
                                txtDestination.Enabled = false;
                                btnBrowseDest.Enabled = false;
                                cmbFileNameFormat.Enabled = false;
                                cmbSaveAs.Enabled = false;
                                myThread.Start();
                            }
                        }
                        else if (straction == strUploading)
                        {
                            // Every upload runs startPST whatever nSelectedIndex is; a newly
                            // constructed Thread is never null, so the check always passes.
                            myThread = new System.Threading.Thread(new ThreadStart(startPST));
                            if (myThread != null)
                            {
                                btnConvert.Text = strCancel;
                                txtDestination.Enabled = false;
                                btnBrowseDest.Enabled = false;
                                cmbFileNameFormat.Enabled = false;
                                cmbSaveAs.Enabled = false;
                            }

                            myThread.Start();
                        }
                    }
                    else
                    {
                        string strError = strDestinationErrMessage;
                        MessageBoxButtons button = MessageBoxButtons.OK;
                        System.Windows.Forms.DialogResult result = MessageBox.Show(strError, strMessageBoxCaption, button, MessageBoxIcon.Exclamation);
                        return;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception from setting up or starting the run is shown in full, including
                // its stack trace.
                System.Windows.Forms.DialogResult result = MessageBox.Show(ex.ToString());
            }

        }

        /// <summary>
        /// Repeats the abort question of btnStart_Click for a separate cancel button; when no run
        /// is active it does nothing.
        /// </summary>
        private void btnCancel_Click(System.Object sender, System.EventArgs e)
        {
            if (btnConvert.Text == strCancel)
            {
                if (myThread != null)
                    myThread.Suspend();
                DialogResult result = MessageBox.Show(strAbortMessage, strMessageBoxCaption,
         MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                    blStopProcess = true;
                else
                    blStopProcess = false;
                if (myThread != null)
                    myThread.Resume();
            }
        }

        /// <summary>
        /// Stores the index of the selected target option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbFileNameFormat_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            // The index is stored as it is, which is -1 when nothing is selected.
            intFileNameFormat = cmbFileNameFormat.SelectedIndex;
        }
    }
}
