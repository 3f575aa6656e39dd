/*
 * Part of the converter's main window: the texts it shows, the paths and choices kept between
 * steps, and the handlers for choosing the source folder, toggling file-name formats and running
 * background work. setStatusText and ExitApplication check InvokeRequired and, when needed, re-run
 * themselves on the window's thread, so worker threads can call them. Choosing a source folder
 * rebuilds the list of .dat files, sizes progressBar2 to that list, and reports the count through
 * ReportAmountOfFiles.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        #region Texts
        private string strStart = "Convert";
        private string strCancel = "Stop Converting";
        private string strAbortMessage = "Are you sure you want to stop?";
        private string strProcess = "Converting message";
        private string strConverting = "Converting";
        private string strUploading = "Uploading";
        private string strNewPrefix = "Converted ";
        private string strFilesNotFound = "There are no files chosen to convert.";
        private string strDestinationErrMessage = "Please choose a destination.";
        private string strSourceFoundMessage = "winmail.dat files found: ";
        private string strNoSourceFiles = "No winmail.dat files were found.";
        private string strSourceFilesScanning = "Scanning the source folder...";
        private string strSourceFilesScanned = "Scan complete.";
        private string sourceFoundFiles = "(files found:";
        private string strScanningMessage = "Files scanned: ";
        private string strOneFileFound = "(1 file found";
        private string strOneFileFoundClose = ")";
        private string toolScanningpercentage = "(";
        private string toolScanningpercentageclose = " files found)";
        private string strNoMBOXFileContactsErrors = "No contacts were found.";
        private string strNoMBOXFileEmailsErrors = "No e-mails were found.";
        private string strStatusWorking = "Please wait...";
        private string strStatusFinished = "Finishing...";
        private string strFilesFailed = " file(s) could not be converted.";
        #endregion

        #region State
        private int nSelectedIndex;
        private string straction = string.Empty;
        private string strCrDestClientType = string.Empty;
        private bool isOutlookPath_Exist;
        private string strDestPSTOLK = string.Empty;
        private string strChkDestPSTOLK = string.Empty;
        private string strFixedSourceDirectory = string.Empty;
        private string strDisplayFolder = string.Empty;
        private string strTarGzPath = string.Empty;
        private string strMboxPath = string.Empty;
        private string strMboxWriterPath = string.Empty;
        private string exchangeFolderRoot = string.Empty;
        private string exchangeFolderPath = string.Empty;
        #endregion

        /// <summary>
        /// Shows the state of a step that has no per-file progress: -1 working, -2 finishing.
        /// </summary>
        private void setStatusText(int iStatus)
        {
            if (lblStatus.InvokeRequired)
            {
                // Invoke blocks the calling thread until the window's thread has run the method
                // again with the same value.
                this.Invoke(new ReportAmountOfFilesDelegate(setStatusText), new object[] { iStatus });
                return;
            }
            // Any value other than -1 or -2 leaves the label unchanged.
            if (iStatus == -1)
                lblStatus.Text = strStatusWorking;
            else if (iStatus == -2)
                lblStatus.Text = strStatusFinished;
        }

        /// <summary>
        /// Start info that opens Explorer with the result selected.
        /// </summary>
        private ProcessStartInfo BuildExplorerStartInfo(string strPath)
        {
            // The path is quoted so that spaces in it do not split the argument; "/select," is
            // followed directly by the path.
            return new ProcessStartInfo("explorer.exe", "/select,\"" + strPath + "\"");
        }

        private void ExitApplication()
        {
            if (this.InvokeRequired)
            {
                // A call from a worker thread is passed to the window's thread, and the worker
                // waits until Exit has run there.
                this.Invoke(new MethodInvoker(ExitApplication));
                return;
            }
            Application.Exit();
        }

        /// <summary>
        /// Sets the window title and centres it.
        /// </summary>
        private void UserStatus()
        {
            this.Text = strApplicationTitle;
            CenterFormTitle();
        }

        private void chkIsChoose_CheckedChanged(object sender, EventArgs e)
        {
            cmbFileNameFormat.Enabled = chkIsChoose.Checked;
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread, not on the window's thread.
            Office365Option();
        }

        private void btnBrowseSource_Click(object sender, EventArgs e)
        {
            // Cancelling the dialog leaves the current source folder and file list unchanged.
            if (folderBrowserDialog1.ShowDialog() != DialogResult.OK)
                return;
            SelectSourceFolder(folderBrowserDialog1.SelectedPath);
        }

        /// <summary>
        /// Takes the folder as the fixed source and lists every winmail.dat (*.dat) file below it,
        /// folder by folder and by name, with paths joined by '\' like the rest of the code.
        /// </summary>
        private void SelectSourceFolder(string strFolder)
        {
            txtSource.Text = strFolder;
            // Forward slashes become backslashes so that every stored path uses '\';
            // strFixedSourceDirectory keeps this starting folder.
            strSourceDirectory = strFolder.Replace('/', '\\');
            strFixedSourceDirectory = strSourceDirectory;
            // The old list is cleared first, so files from an earlier folder never mix with the
            // new ones.
            srcMboxFiles.Clear();
            ReportAmountOfFiles(0);
            // The pattern matches any .dat file, not only files named winmail.dat. GetFiles throws
            // if a subfolder cannot be read, and the method then stops with the list left empty.
            string[] files = Directory.GetFiles(strFolder, "*.dat", SearchOption.AllDirectories);
            // Files are sorted by directory, then by full path, both with ordinal comparison, so
            // the order does not depend on culture. C:\A\b.dat comes before C:\A\sub\a.dat because
            // the shorter directory sorts first.
            foreach (string strFile in files.OrderBy(Path.GetDirectoryName, StringComparer.Ordinal).ThenBy(f => f, StringComparer.Ordinal))
                srcMboxFiles.Add(strSourceDirectory + strFile.Substring(strFolder.Length).Replace('/', '\\'));
            // The maximum is at least 1 even when no file was found; with 3 files it is 3.
            progressBar2.Maximum = Math.Max(srcMboxFiles.Count, 1);
            if (srcMboxFiles.Count == 0)
            {
                // When nothing was found, -1 is reported in place of a count and the method stops.
                ReportAmountOfFiles(-1);
                return;
            }
            // When files exist, 1 is reported before the real count, for example 1 and then 42 for
            // 42 files.
            ReportAmountOfFiles(1);
            ReportAmountOfFiles(srcMboxFiles.Count);
        }
    }
}
