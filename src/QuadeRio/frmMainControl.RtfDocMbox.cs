/*
 * Four batch drivers walk the mailbox file paths in srcMboxFiles, rebuild each file's folder path
 * under the destination typed in txtDestination, and pass every file to ReadFolderStructure with a
 * mode number (7, 8, 12 or 4) and a running count of files from the same source folder. The first
 * two wrap the loop in a UseOffice Word session opened by InitWord and closed by CloseWord. The
 * per-folder variant instead keeps an MboxrdStorageWriter in the shared writer field and replaces
 * it as new output folders appear. They share form fields: blStopProcess ends the loop early,
 * strFixedSourceDirectory and strSourceDirectory decide the root cut from each path, and
 * strDisplayFolder holds a shortened folder name. After the loop each method reports a stop, a
 * failure count or success, calls controlEnabledConvertUpload, adds a demo notice when blDemo is
 * set, and opens the destination in Explorer.
 */
#define BASEVERSION
#define DEMOVERSION
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

using Aspose.Email;
using QuadeRio;
using SautinSoft;
using Aspose.Email.Storage.Mbox;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        /// <summary>
        /// Runs the batch with mode 7 inside a Word session. A failure in one file is counted
        /// rather than ending the batch. Only exceptions outside the per-file blocks reach the
        /// final catch, which shows their message.
        /// </summary>
        private void BrowseFilesReadFolderStructureRtf()
        {
            try
            {
                try
                {
                    // Failures in creating the session object or setting its serial are swallowed.
                    // If the constructor throws, the field is not reassigned. Every later call on
                    // useOffice1 sits in its own try block, so the loop still runs.
                    this.useOffice1 = new UseOffice();
                    this.useOffice1.Serial = ("YOUR-USEOFFICE-SERIAL");
                }
                catch
                {
                }

                try
                {
                    // Only a result of 4 is acted on: it shows the license error and returns
                    // before any file is touched, and CloseWord is not reached. Any other result
                    // lets the batch go on.
                    int initResult = this.useOffice1.InitWord();
                    if (4 == initResult)
                    {
                        string errorMessage = "ERROR(Invalid License)";
                        DialogResult dialogResult = TopMostMessageBox.Show(errorMessage, this.strMessageBoxCaption);
                        return;
                    }
                }
                catch
                {
                }

                // length must always match strSourceDirectory, because the relative part of each
                // path is cut at length + 1 (at 3 for a drive root such as "C:\", which already
                // ends in the separator). Both are reset together below whenever the root is
                // recomputed.
                int length = this.strSourceDirectory.Length;
                // previousFolder and fileNumber together give each file its position within a run
                // of consecutive files from one source folder. nFailed counts the files whose
                // per-file block threw.
                string previousFolder = string.Empty;
                int fileNumber = 0;
                int nFailed = 0;
                for (int i = 0; i < this.srcMboxFiles.Count; i++)
                {
                    try
                    {
                        // The stop flag is read once per file before any work. A file already
                        // handed to ReadFolderStructure finishes, and every file after it is
                        // skipped.
                        if (this.blStopProcess)
                        {
                            break;
                        }
                        try
                        {
                            // With strFixedSourceDirectory empty, the root is taken from
                            // each file's own path, so files on different drives or top folders
                            // each get their own root. The search starts at index 3 to step over a
                            // drive prefix: "C:\Mail\Inbox\a.mbox" gives root "C:\Mail" (length
                            // 7). "C:\a.mbox" has no later separator, so the root is its first
                            // three characters, "C:\".
                            if (this.strFixedSourceDirectory.Length == 0)
                            {
                                // IndexOf with start index 3 throws on a path shorter than three
                                // characters. The empty catch then keeps the root and length left
                                // by the previous file, or the values the method started with.
                                int rootEnd = this.srcMboxFiles[i].ToString().IndexOf("\\", 3);
                                if (rootEnd != -1)
                                {
                                    string left = this.srcMboxFiles[i].ToString().Substring(0, rootEnd);
                                    this.strSourceDirectory = left;
                                    length = this.strSourceDirectory.Length;
                                }
                                else
                                {
                                    this.strSourceDirectory = this.srcMboxFiles[i].ToString().Substring(0, 3);
                                    length = this.strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        {
                        }
                       
                        // strDisplayFolder gets the file's folder, cut to its last 40 characters
                        // with a "\..." prefix when it is longer. For example, a 55-character
                        // folder loses its first 15 characters and becomes 44 characters long. A
                        // path with no separator leaves the field as the previous file set it.
                        int position = this.srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (position != -1)
                        {
                            this.strDisplayFolder = this.srcMboxFiles[i].ToString().Substring(0, position);
                            string displayFolder = this.strDisplayFolder;
                            if (displayFolder.Length > 40)
                            {
                                displayFolder = displayFolder.Remove(0, displayFolder.Length - 40);
                                displayFolder = "\\..." + displayFolder;
                            }
                            this.strDisplayFolder = displayFolder;
                        }
                        string outputFolder = string.Empty;
                        string rootName = string.Empty;
                        // The last segment of the root names the top output folder, so root
                        // "C:\Mail" sends output to destination\Mail. For a drive root "C:\", the
                        // name is empty, and the folder becomes the destination followed by a
                        // separator. A failure to create the folder is swallowed here.
                        position = this.strSourceDirectory.ToString().LastIndexOf('\\');
                        if (position != -1)
                        {
                            rootName = this.strSourceDirectory.ToString().Substring(position + 1);
                            outputFolder = rootName;
                            try
                            {
                                outputFolder = this.txtDestination.Text + '\\' + outputFolder;
                                if (!Directory.Exists(outputFolder))
                                {
                                    Directory.CreateDirectory(outputFolder);
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // A root with no separator at all writes straight into the
                            // destination, and the subfolder loop below is skipped.
                            outputFolder = this.txtDestination.Text;
                        }
                        // For example, with root "C:\" the cut starts at index 3, so
                        // "C:\Mail\a.mbox" keeps "Mail\a.mbox".
                        if (length == 3)
                            length = 2;
                        // relativePath is the file path below the root. A path no longer than the
                        // root makes Substring throw, and that file is counted as failed.
                        string relativePath = this.srcMboxFiles[i].ToString().Substring(length + 1);
                        position = this.strSourceDirectory.ToString().LastIndexOf('\\');
                        if (position != -1)
                        {
                            // Each pass peels the first folder name off relativePath and appends
                            // it to outputFolder, creating the folder when it is absent. For
                            // example, "Inbox\Old\a.mbox" builds destination\Mail\Inbox and then
                            // destination\Mail\Inbox\Old, leaving "a.mbox". The next pass finds no
                            // separator and breaks. Only that break ends the loop.
                            while (position != -1)
                            {
                                position = relativePath.IndexOf('\\');
                                if (position == -1)
                                {
                                    break;
                                }
                                string subFolder = relativePath.Substring(0, position);
                                // Both branches extend the path with the same name; only a missing
                                // folder is created.
                                if (!Directory.Exists(outputFolder + '\\' + subFolder))
                                {
                                    outputFolder = outputFolder + '\\' + subFolder;
                                    DirectoryInfo directoryInfo = Directory.CreateDirectory(outputFolder);
                                }
                                else
                                {
                                    outputFolder = outputFolder + '\\' + subFolder;
                                }
                                relativePath = relativePath.Remove(0, position + 1);
                            }
                        }

                        string sourceFolder = string.Empty;
                        int lastSeparator = this.srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (lastSeparator != -1)
                        {
                            sourceFolder = this.srcMboxFiles[i].ToString().Substring(0, lastSeparator);
                            // The count resets on any change of folder, not only on a first visit.
                            // Files in folders A, A, B, A get 1, 2, 1, 1. The first file gets 1
                            // because previousFolder starts empty.
                            if (sourceFolder == previousFolder || previousFolder.Length == 0)
                            {
                                fileNumber++;
                            }
                            else
                            {
                                fileNumber = 1;
                            }
                            previousFolder = sourceFolder;
                        }
                        else
                        {
                            // With no separator in the path, the zero-based loop index is used
                            // instead, so the count can start at 0 here.
                            fileNumber = i;
                        }
                        // The mode 7 is the only argument that differs from the other three
                        // methods' calls. outputFolder is the mirrored folder built above, and the
                        // file path is passed unchanged.
                        this.ReadFolderStructure(fileNumber, 7, null, outputFolder, this.srcMboxFiles[i].ToString(), "");
                        
                    }
                    catch
                    {
                        // Any exception for this file is counted, whether from path handling,
                        // folder creation or ReadFolderStructure, and the loop moves on to the
                        // next file.
                        nFailed++;
                    }
                }
                
                try
                {
                    // The Word session is closed whether the loop ran to its end or stopped on the
                    // flag. Errors are swallowed so that the report still appears.
                    this.useOffice1.CloseWord();
                }
                catch
                {
                }
                // The message depends on the flag checked in the loop, then on the count of files
                // that failed.
                string message;
                if (this.blStopProcess)
                {
                    message = "指定フォルダに保存されませんでした";
                }
                else if (nFailed > 0)
                {
                    // The count is put in front of the strFilesFailed text, so two failures give
                    // "2" followed by that text.
                    message = nFailed + this.strFilesFailed;
                }
                else
                {
                    message = "MBOXファイルの変換作業が完了しました";
                }
                // Every outcome ends with the trimmed destination on a new line.
                message += "\r\n保存先ディレクトリ：" + this.txtDestination.Text.Trim();
                // outputDirectory keeps the untrimmed text. The Exists check and the first
                // Explorer launch use it as it is; the second launch uses its trimmed form.
                string outputDirectory = this.txtDestination.Text;
                this.controlEnabledConvertUpload();
                TopMostMessageBox.Show(message, this.strMessageBoxCaption);
                
                // The demo notice follows the result report whenever blDemo is set, whatever the
                // outcome of the batch.
                if (this.blDemo)
                {
                    message = "Demo Versionでは、添付ファイルの保存ができません";
                    DialogResult dialogResult = TopMostMessageBox.Show(message, this.strMessageBoxCaption);
                }
                // Explorer is started on the destination only when that folder exists. The quotes
                // keep a path containing spaces together as one argument.
                if (Directory.Exists(outputDirectory))
                {
                    Process process = System.Diagnostics.Process.Start("explorer", "\"" + outputDirectory + "\"");
                }
                try
                {
                    // A second launch uses the start info built by BuildExplorerStartInfo from the
                    // trimmed path. It runs without the Exists check, and any exception from it is
                    // swallowed.
                    System.Diagnostics.Process.Start(this.BuildExplorerStartInfo(outputDirectory.Trim()));
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Exceptions that escape the per-file handling end up here, for example from the
                // report steps or the first Explorer launch. Only their message is shown, and the
                // remaining steps are skipped.
                DialogResult dialogResult2 = MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Same flow as the RTF batch above, but driven by a while loop and passing mode 8 to
        /// ReadFolderStructure.
        /// </summary>
        private void BrowseFilesReadFolderStructureDoc()
        {
            try
            {
                try
                {
                    this.useOffice1 = new UseOffice();
                    this.useOffice1.Serial = ("YOUR-USEOFFICE-SERIAL");
                }
                catch
                {
                }

                try
                {
                    // As before, a result of 4 stops the batch before the loop, and other results
                    // are ignored.
                    int initResult = this.useOffice1.InitWord();
                    if (4 == initResult)
                    {
                        string errorMessage = "ERROR(Invalid License)";
                        DialogResult dialogResult = TopMostMessageBox.Show(errorMessage, this.strMessageBoxCaption);
                        return;
                    }
                }
                catch
                {
                }
                // length is taken from the root set before the call. It stays in force when
                // strFixedSourceDirectory is non-empty, because then the root is never recomputed
                // per file.
                int length = this.strSourceDirectory.Length;
                string previousFolder = string.Empty;
                int fileNumber = 0;
                int nFailed = 0;
                int fileIndex = 0;
                // fileIndex is advanced after the per-file try/catch, so a failing file cannot
                // stall the loop; only the stop flag ends it early.
                while (fileIndex < this.srcMboxFiles.Count)
                {
                    try
                    {
                        if (this.blStopProcess)
                        {
                            break;
                        }
                        try
                        {
                            // Each file gets its own root from the first separator at or after
                            // index 3. For example, "D:\Box\x.mbox" gives "D:\Box", and a
                            // separator-free tail gives the drive prefix.
                            if (this.strFixedSourceDirectory.Length == 0)
                            {
                                int rootEnd = this.srcMboxFiles[fileIndex].ToString().IndexOf("\\", 3);
                                if (rootEnd != -1)
                                {
                                    string left = this.srcMboxFiles[fileIndex].ToString().Substring(0, rootEnd);
                                    this.strSourceDirectory = left;
                                    length = this.strSourceDirectory.Length;
                                }
                                else
                                {
                                    this.strSourceDirectory = this.srcMboxFiles[fileIndex].ToString().Substring(0, 3);
                                    length = this.strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        {
                        }
                        int position = this.srcMboxFiles[fileIndex].ToString().LastIndexOf('\\');
                        if (position != -1)
                        {
                            this.strDisplayFolder = this.srcMboxFiles[fileIndex].ToString().Substring(0, position);
                            string displayFolder = this.strDisplayFolder;
                            // The display name keeps at most the last 40 characters of the folder,
                            // shown after a "\..." prefix.
                            if (displayFolder.Length > 40)
                            {
                                displayFolder = displayFolder.Remove(0, displayFolder.Length - 40);
                                displayFolder = "\\..." + displayFolder;
                            }
                            this.strDisplayFolder = displayFolder;
                        }
                        string outputFolder = string.Empty;
                        string rootName = string.Empty;
                        // Output goes under destination\rootName, using the last segment of the
                        // root.
                        position = this.strSourceDirectory.ToString().LastIndexOf('\\');
                        if (position != -1)
                        {
                            rootName = this.strSourceDirectory.ToString().Substring(position + 1);
                            outputFolder = rootName;
                            try
                            {
                                outputFolder = this.txtDestination.Text + '\\' + outputFolder;
                                if (!Directory.Exists(outputFolder))
                                {
                                    DirectoryInfo directoryInfo = Directory.CreateDirectory(outputFolder);
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            outputFolder = this.txtDestination.Text;
                        }
                        // The drive-root adjustment keeps length + 1 at index 3, just after "C:\".
                        if (length == 3)
                            length = 2;
                        string relativePath = this.srcMboxFiles[fileIndex].ToString().Substring(length + 1);
                        position = this.strSourceDirectory.ToString().LastIndexOf('\\');
                        if (position != -1)
                        {
                            // Mirrors each folder level of relativePath under outputFolder, one
                            // level per pass, until only the file name is left.
                            while (position != -1)
                            {
                                position = relativePath.IndexOf('\\');
                                if (position == -1)
                                {
                                    break;
                                }
                                string subFolder = relativePath.Substring(0, position);
                                if (!Directory.Exists(outputFolder + '\\' + subFolder))
                                {
                                    outputFolder = outputFolder + '\\' + subFolder;
                                    DirectoryInfo directoryInfo2 = Directory.CreateDirectory(outputFolder);
                                }
                                else
                                {
                                    outputFolder = outputFolder + '\\' + subFolder;
                                }
                                relativePath = relativePath.Remove(0, position + 1);
                            }
                        }

                        string sourceFolder = string.Empty;
                        int lastSeparator = this.srcMboxFiles[fileIndex].ToString().LastIndexOf('\\');
                        if (lastSeparator != -1)
                        {
                            sourceFolder = this.srcMboxFiles[fileIndex].ToString().Substring(0, lastSeparator);
                            // The count restarts at 1 whenever the source folder differs from the
                            // one before.
                            if (sourceFolder == previousFolder || previousFolder.Length == 0)
                            {
                                fileNumber++;
                            }
                            else
                            {
                                fileNumber = 1;
                            }
                            previousFolder = sourceFolder;
                        }
                        else
                        {
                            fileNumber = fileIndex;
                        }
                        // Mode 8 distinguishes this batch from the others; the other arguments are
                        // built as in the RTF method.
                        this.ReadFolderStructure(fileNumber, 8, null, outputFolder, this.srcMboxFiles[fileIndex].ToString(), "");
                    }
                    catch
                    {
                        // A file that throws is counted and skipped, and its folder does not
                        // update previousFolder.
                        nFailed++;
                    }
                    fileIndex++;
                }
                
                try
                {
                    // Closing Word comes before the report, and any error it raises is ignored.
                    this.useOffice1.CloseWord();
                }
                catch
                {
                }

                string message;
                if (this.blStopProcess)
                {
                    message = "指定フォルダに保存されませんでした";
                }
                else if (nFailed > 0)
                {
                    // Failures take priority over success, but a stop takes priority over both.
                    message = nFailed + this.strFilesFailed;
                }
                else
                {
                    message = "MBOXファイルの変換作業が完了しました";
                }
                message += "\r\n保存先ディレクトリ：" + this.txtDestination.Text.Trim();
                string outputDirectory = this.txtDestination.Text;
                this.controlEnabledConvertUpload();
                TopMostMessageBox.Show(message, this.strMessageBoxCaption);
                
                if (this.blDemo)
                {
                    message = "Demo Versionでは、添付ファイルの保存ができません";
                    TopMostMessageBox.Show(message, this.strMessageBoxCaption);
                }
                // Explorer is opened on the untrimmed path when it exists, and again through
                // BuildExplorerStartInfo with the trimmed path.
                if (Directory.Exists(outputDirectory))
                {
                    Process.Start("explorer", "\"" + outputDirectory + "\"");
                }
                try
                {
                    System.Diagnostics.Process.Start(this.BuildExplorerStartInfo(outputDirectory.Trim()));
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Shows only the message of an exception that escaped the per-file handling.
                DialogResult dialogResult = MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same batch flow without UseOffice. Output folders get a ".pst" suffix, an
        /// MboxrdStorageWriter is kept in writer across files, and 12 is
        /// passed to ReadFolderStructure.
        /// </summary>
        private void BrowseFilesReadFolderStructureMboxPerFolder()
        {
            try
            {
                // No Word session is opened here. The writer field carries state from one file to
                // the next until the batch ends.
                int length = this.strSourceDirectory.Length;
                string previousFolder = string.Empty;
                int fileNumber = 0;
                int nFailed = 0;
                int fileIndex = 0;
                while (fileIndex < this.srcMboxFiles.Count)
                {
                    try
                    {
                        if (this.blStopProcess)
                        {
                            break;
                        }
                        try
                        {
                            if (this.strFixedSourceDirectory.Length == 0)
                            {
                                int rootEnd = this.srcMboxFiles[fileIndex].ToString().IndexOf("\\", 3);
                                if (rootEnd != -1)
                                {
                                    string left = this.srcMboxFiles[fileIndex].ToString().Substring(0, rootEnd);
                                    this.strSourceDirectory = left;
                                    length = this.strSourceDirectory.Length;
                                }
                                else
                                {
                                    this.strSourceDirectory = this.srcMboxFiles[fileIndex].ToString().Substring(0, 3);
                                    length = this.strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        {
                        }
                        int position = this.srcMboxFiles[fileIndex].ToString().LastIndexOf('\\');
                        if (position != -1)
                        {
                            this.strDisplayFolder = this.srcMboxFiles[fileIndex].ToString().Substring(0, position);
                            string displayFolder = this.strDisplayFolder;
                            if (displayFolder.Length > 40)
                            {
                                displayFolder = displayFolder.Remove(0, displayFolder.Length - 40);
                                displayFolder = "\\..." + displayFolder;
                            }
                            this.strDisplayFolder = displayFolder;
                        }
                        string outputFolder = string.Empty;
                        string rootName = string.Empty;
                        position = this.strSourceDirectory.ToString().LastIndexOf('\\');
                        if (position != -1)
                        {
                            rootName = this.strSourceDirectory.ToString().Substring(position + 1);
                            outputFolder = rootName;
                            try
                            {
                                // The top output folder gets a ".pst" suffix. The writer is set up
                                // only when that folder is new; an existing folder leaves the
                                // current writer in place.
                                outputFolder = this.txtDestination.Text + '\\' + outputFolder + ".pst";
                                if (!Directory.Exists(outputFolder))
                                {
                                    Directory.CreateDirectory(outputFolder);
                                    // The writer path is the destination plus the root name
                                    // without the suffix, so the folder and the mbox file sit side
                                    // by side. With destination "D:\Out" and root "C:\Mail", these
                                    // are D:\Out\Mail.pst and D:\Out\Mail.
                                    this.strMboxPath = this.txtDestination.Text + '\\' + rootName;
                                    if (!File.Exists(this.strMboxPath))
                                    {
                                        // The current writer is disposed and cleared before a new
                                        // one is opened, so the field holds at most one writer. If
                                        // a file already exists at strMboxPath, no new writer is
                                        // made and the current one stays in use.
                                        if (this.writer != null)
                                        {
                                            this.writer.Dispose();
                                            this.writer = null;
                                        }
                                        this.writer = new MboxrdStorageWriter(this.strMboxPath, false);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            outputFolder = this.txtDestination.Text;
                        }
                        if (length == 3)
                            length = 2;
                        // relativePath is measured from the root as in the other batches. The
                        // ".pst" suffix appears only in outputFolder.
                        string relativePath = this.srcMboxFiles[fileIndex].ToString().Substring(length + 1);
                        position = this.strSourceDirectory.ToString().LastIndexOf('\\');
                        if (position != -1)
                        {
                            while (position != -1)
                            {
                                position = relativePath.IndexOf('\\');
                                if (position == -1)
                                {
                                    break;
                                }
                                string subFolder = relativePath.Substring(0, position);
                                // The existence check tests the name without ".pst". A new level
                                // is created with the suffix, and its writer goes to the
                                // unsuffixed path. For example, "Inbox" under D:\Out\Mail.pst
                                // makes the folder D:\Out\Mail.pst\Inbox.pst and the writer file
                                // D:\Out\Mail.pst\Inbox, and deeper levels build on the suffixed
                                // folder.
                                if (!Directory.Exists(outputFolder + '\\' + subFolder))
                                {
                                    string writerPath = outputFolder + "\\" + subFolder;
                                    outputFolder = outputFolder + '\\' + subFolder + ".pst";
                                    DirectoryInfo directoryInfo = Directory.CreateDirectory(outputFolder);
                                    this.strMboxPath = writerPath;
                                    if (!File.Exists(this.strMboxPath))
                                    {
                                        if (this.writer != null)
                                        {
                                            this.writer.Dispose();
                                            this.writer = null;
                                        }
                                        this.writer = new MboxrdStorageWriter(this.strMboxPath, false);
                                    }
                                }
                                else
                                {
                                    // When the unsuffixed folder already exists, the path grows
                                    // without the suffix and the writer is left unchanged.
                                    outputFolder = outputFolder + '\\' + subFolder;
                                }
                                relativePath = relativePath.Remove(0, position + 1);
                            }
                        }

                        string sourceFolder = string.Empty;
                        int lastSeparator = this.srcMboxFiles[fileIndex].ToString().LastIndexOf('\\');
                        if (lastSeparator != -1)
                        {
                            sourceFolder = this.srcMboxFiles[fileIndex].ToString().Substring(0, lastSeparator);
                            if (sourceFolder == previousFolder || previousFolder.Length == 0)
                            {
                                fileNumber++;
                            }
                            else
                            {
                                fileNumber = 1;
                            }
                            previousFolder = sourceFolder;
                        }
                        else
                        {
                            fileNumber = fileIndex;
                        }
                        // Mode 12 is passed together with the folder built above. The current
                        // writer stays in the field while ReadFolderStructure runs.
                        this.ReadFolderStructure(fileNumber, 12, null, outputFolder, this.srcMboxFiles[fileIndex].ToString(), "");
                    }
                    catch
                    {
                        nFailed++;
                    }
                    fileIndex++;
                }
                // The last writer opened in the batch is disposed only here, after every file, so
                // it stays open across all files that reach it. Clearing the field means a later
                // run starts without a leftover writer.
                if (this.writer != null)
                {
                    this.writer.Dispose();
                    this.writer = null;
                }
                string message;
                if (this.blStopProcess)
                {
                    message = "指定フォルダに保存されませんでした";
                }
                else if (nFailed > 0)
                {
                    message = nFailed + this.strFilesFailed;
                }
                else
                {
                    message = "MBOXファイルの変換作業が完了しました";
                }
                // The report is assembled from the trimmed destination, while outputDirectory
                // below keeps the raw text for the Explorer launches.
                string trimmedOutput = this.txtDestination.Text.Trim();
                message = message + "\r\n保存先ディレクトリ：" + trimmedOutput;
                string outputDirectory = this.txtDestination.Text;
                this.controlEnabledConvertUpload();
                TopMostMessageBox.Show(message, this.strMessageBoxCaption);
                if (this.blDemo)
                {
                    message = "Demo Versionでは、添付ファイルの保存ができません";
                    TopMostMessageBox.Show(message, this.strMessageBoxCaption);
                }
                // The destination is opened in Explorer when it exists, and then again through
                // BuildExplorerStartInfo, whose errors are swallowed.
                if (Directory.Exists(outputDirectory))
                {
                    Process.Start("explorer", "\"" + outputDirectory + "\"");
                }
                try
                {
                    Process.Start(this.BuildExplorerStartInfo(outputDirectory.Trim()));
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                DialogResult dialogResult = MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Plain mailbox batch with mode 4 and no Word session. The folder mirroring matches the
        /// RTF and DOC batches, without any suffix.
        /// </summary>
        private void BrowseFilesReadFolderStructureMbox()
        {
            try
            {
                // Root, display name and numbering work per file exactly as in the other three
                // methods.
                int length = this.strSourceDirectory.Length;
                string previousFolder = string.Empty;
                int fileNumber = 0;
                int nFailed = 0;
                int fileIndex = 0;
                 
                while (fileIndex < this.srcMboxFiles.Count)
                {
                    try
                    {
                        if (this.blStopProcess)
                        {
                            break;
                        }
                        try
                        {
                            if (this.strFixedSourceDirectory.Length == 0)
                            {
                                int rootEnd = this.srcMboxFiles[fileIndex].ToString().IndexOf("\\", 3);
                                if (rootEnd != -1)
                                {
                                    string left = this.srcMboxFiles[fileIndex].ToString().Substring(0, rootEnd);
                                    this.strSourceDirectory = left;
                                    length = this.strSourceDirectory.Length;
                                }
                                else
                                {
                                    this.strSourceDirectory = this.srcMboxFiles[fileIndex].ToString().Substring(0, 3);
                                    length = this.strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        {
                        }
                        int position = this.srcMboxFiles[fileIndex].ToString().LastIndexOf('\\');
                        if (position != -1)
                        {
                            this.strDisplayFolder = this.srcMboxFiles[fileIndex].ToString().Substring(0, position);
                            string displayFolder = this.strDisplayFolder;
                            if (displayFolder.Length > 40)
                            {
                                displayFolder = displayFolder.Remove(0, displayFolder.Length - 40);
                                displayFolder = "\\..." + displayFolder;
                            }
                            this.strDisplayFolder = displayFolder;
                        }
                        string outputFolder = string.Empty;
                        string rootName = string.Empty;
                        position = this.strSourceDirectory.ToString().LastIndexOf('\\');
                        if (position != -1)
                        {
                            rootName = this.strSourceDirectory.ToString().Substring(position + 1);
                            outputFolder = rootName;
                            try
                            {
                                // The top output folder is destination\rootName, created when
                                // absent. A creation failure is swallowed, and the file then fails
                                // later only if something else throws.
                                outputFolder = this.txtDestination.Text + '\\' + outputFolder;
                                if (!Directory.Exists(outputFolder))
                                {
                                    DirectoryInfo directoryInfo = Directory.CreateDirectory(outputFolder);
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            outputFolder = this.txtDestination.Text;
                        }
                        if (length == 3)
                            length = 2;
                        // For example, root "C:\Mail" and file "C:\Mail\Inbox\a.mbox" leave
                        // "Inbox\a.mbox". The loop then creates destination\Mail\Inbox.
                        string relativePath = this.srcMboxFiles[fileIndex].ToString().Substring(length + 1);
                        position = this.strSourceDirectory.ToString().LastIndexOf('\\');
                        if (position != -1)
                        {
                            while (position != -1)
                            {
                                position = relativePath.IndexOf('\\');
                                if (position == -1)
                                {
                                    break;
                                }
                                string subFolder = relativePath.Substring(0, position);
                                if (!Directory.Exists(outputFolder + '\\' + subFolder))
                                {
                                    outputFolder = outputFolder + '\\' + subFolder;
                                    Directory.CreateDirectory(outputFolder);
                                }
                                else
                                {
                                    outputFolder = outputFolder + '\\' + subFolder;
                                }
                                relativePath = relativePath.Remove(0, position + 1);
                            }
                        }
                        string sourceFolder = string.Empty;
                        int lastSeparator = this.srcMboxFiles[fileIndex].ToString().LastIndexOf('\\');
                        if (lastSeparator != -1)
                        {
                            sourceFolder = this.srcMboxFiles[fileIndex].ToString().Substring(0, lastSeparator);
                            if (sourceFolder == previousFolder || previousFolder.Length == 0)
                            {
                                fileNumber++;
                            }
                            else
                            {
                                fileNumber = 1;
                            }
                            previousFolder = sourceFolder;
                        }
                        else
                        {
                            fileNumber = fileIndex;
                        }
                        // Mode 4 is the only argument that sets this call apart from the other
                        // batches.
                        this.ReadFolderStructure(fileNumber, 4, null, outputFolder, this.srcMboxFiles[fileIndex].ToString(), "");
                    }
                    catch
                    {
                        nFailed++;
                    }
                    fileIndex++;
                }
                // This method opens no writer itself, but any writer left in the shared field is
                // disposed and cleared after the loop.
                if (this.writer != null)
                {
                    this.writer.Dispose();
                    this.writer = null;
                }

                string message;
                if (this.blStopProcess)
                {
                    message = "指定フォルダに保存されませんでした";
                }
                else if (nFailed > 0)
                {
                    message = nFailed + this.strFilesFailed;
                }
                else
                {
                    message = "MBOXファイルの変換作業が完了しました";
                }
                message += "\r\n保存先ディレクトリ：" + this.txtDestination.Text.Trim();
                string outputDirectory = this.txtDestination.Text;
                this.controlEnabledConvertUpload();
                // The result dialog comes first, and the demo notice, when blDemo is set, comes
                // after it.
                DialogResult dialogResult = TopMostMessageBox.Show(message, this.strMessageBoxCaption);
                if (this.blDemo)
                {
                    message = "Demo Versionでは、添付ファイルの保存ができません";
                    dialogResult = TopMostMessageBox.Show(message, this.strMessageBoxCaption);
                }
                // Explorer opens the untrimmed destination if it exists; the second launch below
                // uses the trimmed path and ignores failures.
                if (Directory.Exists(outputDirectory))
                {
                    Process process = System.Diagnostics.Process.Start("explorer", "\"" + outputDirectory + "\"");
                }
                try
                {
                    System.Diagnostics.Process.Start(this.BuildExplorerStartInfo(outputDirectory.Trim()));
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Only exceptions raised outside the per-file try blocks reach this handler, which
                // shows their message and nothing else.
                DialogResult dialogResult2 = MessageBox.Show(ex.Message);
            }
        }
    }
}
