/*
 * Converts each mailbox file listed in srcMboxFiles to output under the folder in txtDestination.
 * For each file it works out a source root, rebuilds the file's folder path under the destination,
 * and passes the file to ReadFolderStructure with a per-folder counter. The loop reads and updates
 * form fields it shares with other code: strSourceDirectory, strFixedSourceDirectory,
 * strDisplayFolder and blStopProcess. After the loop it shows a summary, re-enables the controls
 * and opens the destination in Explorer.
 */
#pragma warning disable 108
#pragma warning disable 114
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QuadeRio
{
    public partial class frmMainControl : System.Windows.Forms.Form
    {
        /// <summary>
        /// An exception thrown for one file only increases the failure count. An exception outside
        /// the per-file loop is shown in a plain message box.
        /// </summary>
        private void ConvertMailboxFiles()
        {
            try
            {
                // This starts from the current strSourceDirectory but is replaced for each file
                // whenever strFixedSourceDirectory is empty.
                int lenOfSourceFolderFullPath = strSourceDirectory.Length;
                String strLastFolderName = String.Empty;
                int iMailBoxCounter = 0;
                int iFailedCounter = 0;

                int iCurIndex;
                int iRootEnd;
                String strRoot;

                for (iCurIndex = 0; iCurIndex < srcMboxFiles.Count; iCurIndex++)
                {
                    // Any exception for one file is counted, so that file is skipped and the
                    // loop moves on to the next one.
                    try
                    {
                        // The stop flag is checked before each file. Breaking out skips the
                        // remaining files and leads to the stop message in the summary.
                        if (blStopProcess)
                        {
                            break;
                        }

                        try
                        {
                            // With no fixed source directory, the root is taken from each file's
                            // path up to the first backslash at index 3 or later. For example,
                            // "C:\Mail\Sub\a.mbox" finds index 7 and gives "C:\Mail", while
                            // "C:\a.mbox" has no later backslash and gives "C:\". Errors here are
                            // swallowed, so the previous root stays in use.
                            if (strFixedSourceDirectory.Length == 0)
                            {
                                iRootEnd = srcMboxFiles[iCurIndex].ToString().IndexOf(@"\", 3);
                                if (iRootEnd != -1)
                                {
                                    strRoot = srcMboxFiles[iCurIndex].ToString().Substring(0, iRootEnd);
                                    strSourceDirectory = strRoot;
                                    lenOfSourceFolderFullPath = strSourceDirectory.Length;
                                    
                                }
                                else
                                {
                                    strSourceDirectory = srcMboxFiles[iCurIndex].ToString().Substring(0, 3);
                                    lenOfSourceFolderFullPath = strSourceDirectory.Length;
                                }

                            }

                        }
                        catch
                        {
                        }

                        // Get the mbox file part
                        String strMboxFileOnly = String.Empty;
                        // Splits off the file name with its extension removed, so "a.mbox" becomes
                        // "a". The containing folder goes to strDisplayFolder. A folder path
                        // longer than 40 characters keeps only its last 40, prefixed with "...".
                        int iPosition = srcMboxFiles[iCurIndex].ToString().LastIndexOf('\\');
                        if (iPosition != -1)
                        {
                            strMboxFileOnly = srcMboxFiles[iCurIndex].ToString().Substring(iPosition + 1);
                            strDisplayFolder = srcMboxFiles[iCurIndex].ToString().Substring(0, iPosition);

                            String strShortPath = strDisplayFolder;
                            if (strShortPath.Length > 40)
                            {
                                strShortPath = strShortPath.Remove(0, strShortPath.Length - 40);
                                strShortPath = @"..." + strShortPath;
                            }

                            strDisplayFolder = strShortPath;
                            
                            iPosition = strMboxFileOnly.ToString().LastIndexOf('.');
                            if (iPosition != -1)
                                strMboxFileOnly = strMboxFileOnly.ToString().Substring(0, iPosition);
                        }

                        String strTargetPath = String.Empty;
                        String strDirName = String.Empty;
                        // The output base is the destination plus the root's last segment, so root
                        // "C:\Mail" gives destination\Mail, which is created if it is missing. A
                        // root with no backslash uses the destination itself.
                        iPosition = strSourceDirectory.ToString().LastIndexOf('\\');
                        if (iPosition != -1)
                        {
                            strDirName = strSourceDirectory.ToString().Substring(iPosition + 1);
                            strTargetPath = strDirName;
                            try
                            {
                                strTargetPath = txtDestination.Text + '\\' + strTargetPath;
                                if (!System.IO.Directory.Exists(strTargetPath))
                                {
                                    System.IO.DirectoryInfo di1 = System.IO.Directory.CreateDirectory(strTargetPath);
                                }
                            }
                            catch
                            {
                                throw;
                            }
                        }
                        else
                            strTargetPath = txtDestination.Text;

                        // Part of the path below the source root. With root "C:\Mail" (length 7),
                        // "C:\Mail\Sub\a.mbox" gives "Sub\a.mbox". If the path is shorter than the
                        // root, Substring throws and the file is skipped. A drive root such as "C:\"
                        // already ends in the separator, so the cut starts right after it.
                        if (lenOfSourceFolderFullPath == 3)
                            lenOfSourceFolderFullPath = 2;
                        String strRelativePath = srcMboxFiles[iCurIndex].ToString().Substring(lenOfSourceFolderFullPath + 1);
                        // Walks the relative path one folder segment at a time, appending each
                        // segment to strTargetPath and creating it if absent. It stops once only
                        // the file name is left. For example, "Sub\Inner\a.mbox" ends at
                        // destination\Mail\Sub\Inner.
                        iPosition = strSourceDirectory.ToString().LastIndexOf('\\');
                        if (iPosition != -1) 
                        {
                            while (iPosition != -1)
                            {
                                iPosition = strRelativePath.IndexOf('\\');
                                if (iPosition == -1)
                                {
                                    break;
                                }
                                String strSubFolder = strRelativePath.Substring(0, iPosition);
                                if (!System.IO.Directory.Exists(strTargetPath + '\\' + strSubFolder))
                                {
                                    strTargetPath = strTargetPath + '\\' + strSubFolder;

                                    System.IO.DirectoryInfo di1 = System.IO.Directory.CreateDirectory(strTargetPath);
                                }
                                else
                                    strTargetPath = strTargetPath + '\\' + strSubFolder;

                                strRelativePath = strRelativePath.Remove(0, iPosition + 1);
                            }

                        }


                        String strQueryFolderName = String.Empty;
                        // The counter grows while consecutive files share the same parent folder
                        // and resets to 1 when the folder changes. For example, three files in A
                        // then one in B give 1, 2, 3, then 1. The first file starts at 1 because
                        // strLastFolderName is still empty.
                        int iSlashIndex = srcMboxFiles[iCurIndex].ToString().LastIndexOf('\\');
                        if (iSlashIndex != -1)
                        {
                            strQueryFolderName = srcMboxFiles[iCurIndex].ToString().Substring(0, iSlashIndex);
                            if (strQueryFolderName == strLastFolderName || strLastFolderName.Length == 0)
                            {
                                iMailBoxCounter++;
                            }
                            else
                            {
                                iMailBoxCounter = 1;
                            }

                            strLastFolderName = strQueryFolderName;
                        }
                        else
                        {
                            // A path with no backslash uses the loop index as its counter instead.
                            iMailBoxCounter = iCurIndex;
                        }

                        // Output for this file goes under the strTargetPath built above.
                        ReadFolderStructure(iMailBoxCounter, 3, null, strTargetPath, srcMboxFiles[iCurIndex].ToString(), "");
                    }
                    catch
                    {
                        iFailedCounter++;
                    }
                }

                string strDisplayTextHead;

                // The summary follows a fixed priority: a user stop first, then the failure count
                // with strFilesFailed, otherwise success.
                if (blStopProcess)
                    strDisplayTextHead = "提示：用户停止转换操作。";
                else if (iFailedCounter > 0)
                    strDisplayTextHead = iFailedCounter + strFilesFailed;
                else
                    strDisplayTextHead = "Information：Mailbox has been successfully converted to Outlook format files!";

                string strDisplayText = strDisplayTextHead + "\r\n" +
                    "Random-unique folder name begins with [" +
                    txtDestination.Text.Trim();
                // The destination text is captured here so the same value is used to open the
                // folder after the message boxes.
                string strSaved = txtDestination.Text;


                // Controls are re-enabled before the message box, which blocks until it is
                // dismissed.
                this.controlEnabledConvertUpload();
                TopMostMessageBox.Show(strDisplayText, strMessageBoxCaption);

                if (blDemo)
                {
                    strDisplayText = "Demo只能转换指定邮箱中的最多10封邮件, 如果需要转换全部邮件, 请购买正式版. 请联系客服人员. 蛤蛤蛤...";
                    DialogResult ret = TopMostMessageBox.Show(strDisplayText, strMessageBoxCaption);

                }

                // Explorer opens only when the destination exists. Any failure from the second
                // start, built by BuildExplorerStartInfo, is ignored.
                if (System.IO.Directory.Exists(strSaved))
                {
                    System.Diagnostics.Process prc1 = System.Diagnostics.Process.Start("explorer.exe", strSaved);
                }

                try
                {
                    System.Diagnostics.Process.Start(BuildExplorerStartInfo(strSaved.Trim()));
                }
                catch
                {

                }
            }
            catch (Exception ex)
            {
                // This reports errors from the setup and summary code, since per-file errors never
                // reach this handler.
                DialogResult ret = MessageBox.Show(ex.Message);
            }
        }
    }
}
