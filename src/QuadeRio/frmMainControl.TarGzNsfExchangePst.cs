/*
 * Converts the mail files listed in srcMboxFiles into one of four targets: a folder tree packed
 * into a .tar.gz, a Notes database built from a mail template, a folder on an Exchange server, or
 * a new PST store. Each method walks the list in order and hands each file to ReadFolderStructure
 * with a target code, the destination it needs and a position count within the current directory.
 * They share form fields such as strSourceDirectory, strDisplayFolder, blStopProcess and
 * strFilesFailed. A file that throws only adds to a failure count. After the loop the controls are
 * re-enabled and a summary message is shown.
 */
namespace QuadeRio

{
	using System;
	using System.Collections.Generic;

	using System.Threading;

	using System.Windows.Forms;

	using Aspose.Email.Storage.Pst;
	using Aspose.Email.Clients.Exchange;
	using Domino;


	using System.Security.Principal;
	using System.IO;


	//Aspose.Email DLL 
	using Aspose.Email.Clients;
	using Aspose.Email.Clients.Exchange.WebService;

	using QuadeRio.Resource;
	using System.Diagnostics;
	public partial class frmMainControl : Form

	{

		/// <summary>
		/// Converts every source file into a folder tree under
		/// txtDestination.Text and restores the file times. It then packs that
		/// tree into a .tar.gz at strTarGzPath and removes the tree.
		/// </summary>
		private void startTarGz()
		{
			// Errors outside the per-file handling end the whole run and show only the exception
			// text.
			try
			{
				// These two lists are read after the loop as index-matched pairs of path and time,
				// so they are emptied first to keep entries from an earlier run from being applied
				// again.
				strDirectoryList.Clear();
				strDirectoryCreationDateList.Clear();
				// i is the length of the source-directory prefix cut from each file path; it is
				// refreshed whenever strSourceDirectory is recomputed below.
				int i = strSourceDirectory.Length;
				string strOldPath = string.Empty;
				int j = 0;
				int intFileCount = 0;
				int intFailed = 0;

				int m = 0;
				// m is advanced after the per-file catch, so a file that throws is counted as
				// failed and the loop still moves on to the next one.
				while (m < srcMboxFiles.Count)
				{
					try
					{
						// The stop flag is checked before each file; breaking leaves later files
						// unconverted, and the final message then reports cancellation.
						if (blStopProcess)
						{
							break;
						}

						#region 
						// A failure here is swallowed, leaving the previous strSourceDirectory and
						// i in place for this file.
						try
						{
							if (strFixedSourceDirectory.Length == 0)
							{
								// Searching from index 3 skips a drive root such as "C:\", so the
								// first backslash found ends the top-level folder. For example,
								// "C:\Mail\Inbox\a.mbx" gives k = 7 and a source directory of
								// "C:\Mail". A file directly under the root leaves "C:\", with
								// length 3. This runs for every file while
								// strFixedSourceDirectory is empty.
								int k = srcMboxFiles[m].ToString().IndexOf(@"\", 3);
								if (k != -1)
								{
									string destPath = srcMboxFiles[m].ToString().Substring(0, k);
									strSourceDirectory = destPath;
									i = strSourceDirectory.Length;
								}
								else
								{
									strSourceDirectory = srcMboxFiles[m].ToString().Substring(0, 3);
									i = strSourceDirectory.Length;
								}
							}
						}
						catch
						{
						}
						#endregion

						#region for displaying mail account filenames(mailfile name)
						string strMailFileName = string.Empty;
						j = srcMboxFiles[m].ToString().LastIndexOf('\\');
						if (j != -1)
						{
							strMailFileName = srcMboxFiles[m].ToString().Substring(j + 1);
							strDisplayFolder = srcMboxFiles[m].ToString().Substring(0, j);
							String strDisplayFilePath = strDisplayFolder;
							// Long folder paths keep only their last 40 characters behind "...".
							// For example, a 55-character folder drops its first 15 characters and
							// shows 43.
							if (strDisplayFilePath.Length > 40)
							{
								strDisplayFilePath = strDisplayFilePath.Remove(0, strDisplayFilePath.Length - 40);
								strDisplayFilePath = "..." + strDisplayFilePath;
							}
							strDisplayFolder = strDisplayFilePath;


							j = strMailFileName.ToString().LastIndexOf('.');
							if (j != -1)
								strMailFileName = strMailFileName.ToString().Substring(0, j);
						}
						#endregion

						#region
						string strParentFoldername = string.Empty;
						string strSrcDestPath = string.Empty;
						// The output folder is named after the last part of the source directory.
						// With "C:\Mail" and a destination of "D:\Out", files go under
						// "D:\Out\Mail". With a drive root such as "C:\" the name is empty, so the
						// destination itself plus a separator is used.
						j = strSourceDirectory.ToString().LastIndexOf('\\');
						if (j != -1)
						{
							strSrcDestPath = strSourceDirectory.ToString().Substring(j + 1);
							strParentFoldername = strSrcDestPath;
							try
							{
								strParentFoldername = txtDestination.Text + '\\' + strParentFoldername;
								if (!Directory.Exists(strParentFoldername))
									Directory.CreateDirectory(strParentFoldername);
							}
							catch
							{
							}
						}
						else
						{
							strParentFoldername = txtDestination.Text;
						}




						// Drops the source directory and its separator, leaving the relative path.
						// With a source of "C:\Mail" (i = 7), "C:\Mail\Inbox\Sub\a.mbx" becomes
						// "Inbox\Sub\a.mbx". A drive root such as "C:\" already ends in the separator.
						if (i == 3)
							i = 2;
						string strImportFilePath = srcMboxFiles[m].ToString().Substring(i + 1);

						j = strSourceDirectory.ToString().LastIndexOf('\\');
						if (j != -1)
						{
							#region for sub directory
							// Creates one disk folder per directory level of the relative path and
							// leaves only the file name. For example, "Inbox\Sub\a.mbx" creates
							// "...\Mail\Inbox" and then "...\Mail\Inbox\Sub", leaving "a.mbx". The
							// loop ends when no separator remains.
							while (j != -1)
							{
								j = strImportFilePath.IndexOf('\\');
								if (j == -1)
								{
									break;
								}
								string strSubDirName = strImportFilePath.Substring(0, j);

								// Both branches step into the sub-folder; the folder is created
								// only when it is missing.
								if (!Directory.Exists(strParentFoldername + '\\' + strSubDirName))
								{
									strParentFoldername = strParentFoldername + '\\' + strSubDirName;
									Directory.CreateDirectory(strParentFoldername);
								}
								else
									strParentFoldername = strParentFoldername + '\\' + strSubDirName;


								strImportFilePath = strImportFilePath.Remove(0, j + 1);
							}
							#endregion
						}

						#endregion


						#region for displaying status bar..
						string strCurPath = string.Empty;
						// The count restarts at 1 whenever a file's directory differs from the
						// previous file's. Only adjacent files are grouped this way: files in X,
						// X, Y, X get 1, 2, 1, 1. A path without a separator uses the list index
						// instead.
						int l = srcMboxFiles[m].ToString().LastIndexOf('\\');
						if (l != -1)
						{
							strCurPath = srcMboxFiles[m].ToString().Substring(0, l);
							if ((strCurPath == strOldPath) || (strOldPath.Length == 0))
								intFileCount++;
							else
								intFileCount = 1;
							strOldPath = strCurPath;
						}
						else
							intFileCount = m;
						#endregion

						// The TAR_GZ target gets no PST folder and the disk folder where this
						// file's output belongs.
						ReadFolderStructure(intFileCount, (int)GlobalConstants.TARGET.TAR_GZ, null, strParentFoldername, srcMboxFiles[m].ToString(), "");

					}
					catch
					{
						intFailed++;
					}
					m = m + 1;
				}


				try
				{
					setStatusText(-1);
					System.Threading.Thread.Sleep(10000);
					// Applies each stored time to the path at the same index. The first failure
					// stops the remaining updates and also skips the clearing below, because the
					// catch swallows it.
					for (int ccounter = 0; ccounter < strDirectoryList.Count; ccounter++)
						System.IO.File.SetLastWriteTime(strDirectoryList[ccounter], strDirectoryCreationDateList[ccounter]);
					strDirectoryList.Clear();
					strDirectoryCreationDateList.Clear();
				}
				catch
				{
				}
				// Stays false unless the unlock, the add and the write all report success; a false
				// value leaves the converted tree on disk and selects the "not written" message.
				bool blTarWritten = false;
				try
				{
					string SourceDirName = txtDestination.Text;
					setStatusText(-1);

					Chilkat.Tar tar = new Chilkat.Tar();

					bool success = tar.UnlockComponent("Anything for 30-day trial");
					if (success == true)
					{
						//  Set the tar format before the archive is written...
						tar.WriteFormat = "ustar";


						// The whole destination folder becomes the content of the archive.
						success = tar.AddDirRoot(SourceDirName);
						if (success == true)
						{
							success = tar.WriteTarGz(strTarGzPath);
							if (success == true)
							{
								blTarWritten = true;
								setStatusText(-2);
								// Deletes the destination folder and everything in it, but only
								// after the archive has been written.
								System.IO.Directory.Delete(SourceDirName,true);
							}
						}
					}
				}
				catch
				{
				}
				#region here we are opening explorer for showing the folder and file
				string strMessage = string.Empty;
				// Message precedence is cancel, then archive not written, then the failure count,
				// then success; the archive path is appended in every case.
				if (blStopProcess)
					strMessage = GlobalVariables._AppMain.OUTLOOK_PROFLIE_CANCELED;
				else if (!blTarWritten)
					strMessage = GlobalVariables._AppMain.TAR_NOT_WRITTEN;
				else if (intFailed > 0)
					strMessage = intFailed + strFilesFailed;
				else
					strMessage = GlobalVariables._AppMain.OUTLOOK_PROFLIE_CONVERTED;
				strMessage += GlobalVariables._AppMain.EXCHANGE_EMAIL_ID + strTarGzPath;
				string strParentFolder = string.Empty;
				// Keeps the archive path up to and including its last separator, so
				// "D:\Out\mail.tar.gz" gives "D:\Out\". With no separator the folder stays empty,
				// Directory.Exists fails and Explorer is not opened.
				j = strTarGzPath.LastIndexOf('\\');
				if (j != -1)
				{
					strParentFolder = strTarGzPath.Substring(0);
					strParentFolder = strParentFolder.Remove(j + 1);
				}

				// Controls are re-enabled before the modal message box, so the form is usable once
				// the summary is shown.
				controlEnabledConvertUpload();
				DialogResult result = TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
				if (blDemo)
				{
					strMessage = GlobalVariables._AppMain.DEMO_MESSAGE;
					DialogResult res = TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
				}

				if (System.IO.Directory.Exists(strParentFolder))
				{
					Process explorerSub1 = Process.Start("Explorer", strParentFolder);
				}
				#endregion

				#region here we are opening the file because of any localizer we are not shown messages
				try
				{
					// A failure to open the archive itself is ignored.
					Process.Start(BuildExplorerStartInfo(strTarGzPath));
				}
				catch
				{
				}
				#endregion
			}
			catch (System.Exception e)
			{
				DialogResult result = MessageBox.Show(e.Message);
			}
		}
		/// <summary>
		/// Builds a new Notes database at the destination path from a mail template matched to the
		/// installed Notes version. Each file is then passed with the NSF target and its folder
		/// path relative to the source directory's parent.
		/// </summary>
		private void startNSF()
		{
			try
			{
				string strTargetNSF = string.Empty;
				#region Find Lotus Domino Version
				string strLDominoVersion = string.Empty;
				// Any failure to start the session or read the version shows the version message,
				// re-enables the controls and ends the method before a database is created.
				try
				{
					setStatusText(-1);
					notesSession = new NotesSessionClass();
					notesSession.Initialize("");
					strLDominoVersion = notesSession.NotesVersion;
					strLDominoVersion = strLDominoVersion.Replace("Release ", "");
					// Keeps the first three characters after "Release " is removed, so "Release
					// 8.5.3" gives "8.5". A version text shorter than three characters throws,
					// which leads to the version message.
					strLDominoVersion = strLDominoVersion.Substring(0, 3);
					if (strLDominoVersion.Length > 0)
					{
						strLDominoVersion = strLDominoVersion.Replace(GlobalVariables._AppMain.NOTES_VERSION_REMOVE1, "");
						strLDominoVersion = strLDominoVersion.Replace(GlobalVariables._AppMain.NOTES_VERSION_REMOVE2, "");
					}

				}
				catch
				{
					string strVersionMessage = GlobalVariables._AppMain.DOMINO_VERSION_MSG1 + Environment.NewLine + Environment.NewLine + GlobalVariables._AppMain.AT_LEAST_REQUIRED_DOMINO_VERSION;
					DialogResult resultVersion = TopMostMessageBox.Show(strVersionMessage, strMessageBoxCaption, MessageBoxButtons.OK);
					controlEnabledConvertUpload();
					return;
				}
				#endregion

				NotesDatabase pubImportNsfDatabase = null;


				try
				{
					ndbTemp = null;
					ndbTarget = null;
					strTargetNSF = txtDestination.Text;
					// The template is looked up in a sub-folder named after the trimmed version,
					// for example TEMPLATE_DIRECTORY\8.5/ followed by MAIL_TEMPLATE_NAME and
					// ".NTF".
					pubImportNsfDatabase = notesSession.GetDatabase("", GlobalVariables._AppMain.TEMPLATE_DIRECTORY + "\\" + strLDominoVersion + @"/" + GlobalVariables._AppMain.MAIL_TEMPLATE_NAME + ".NTF", true);
					// The new database is created at the destination path and kept in the form
					// field ndbTarget; ReadFolderStructure gets no database argument.
					ndbTarget = pubImportNsfDatabase.CreateFromTemplate("", strTargetNSF, true, 0);
					// Grants the named ACL entry reader access; a failure here also reports an
					// unsuitable template and returns.
					ndbTarget.GrantAccess("LocalDomainAdmin", ACLLEVEL.ACLLEVEL_READER);
				}
				catch
				{
					string strTemplateMessage = GlobalVariables._AppMain.DOMINO_TEMPLATE_NOTCORRECT_MSG1 + Environment.NewLine + Environment.NewLine + GlobalVariables._AppMain.DOMINO_TEMPLATE_NOTCORRECT_MSG2;
					DialogResult resultTemplate = TopMostMessageBox.Show(strTemplateMessage, strMessageBoxCaption, MessageBoxButtons.OK);
					controlEnabledConvertUpload();
					return;
				}
				blNsfURL = true;
				int i = strSourceDirectory.Length;
				string strOldPath = string.Empty;
				int j = 0;
				int intFileCount = 0;
				int intFailed = 0;
				for (int m = 0; m < srcMboxFiles.Count; m++)
				{
					try
					{
						if (blStopProcess)
						{
							break;
						}


						#region for displaying mail account filenames(mailfile name)
						string strMailFileName = string.Empty;
						j = srcMboxFiles[m].ToString().LastIndexOf('\\');
						if (j != -1)
						{
							strMailFileName = srcMboxFiles[m].ToString().Substring(j + 1);
							strDisplayFolder = srcMboxFiles[m].ToString().Substring(0, j);
							String strDisplayFilePath = strDisplayFolder;
							if (strDisplayFilePath.Length > 40)
							{
								strDisplayFilePath = strDisplayFilePath.Remove(0, strDisplayFilePath.Length - 40);
								strDisplayFilePath = "..." + strDisplayFilePath;
							}
							strDisplayFolder = strDisplayFilePath;


							j = strMailFileName.ToString().LastIndexOf('.');
							if (j != -1)
								strMailFileName = strMailFileName.ToString().Substring(0, j);
						}
						#endregion

						try
						{
							#region for displaying status bar..
							// Builds the file's folder path with the source directory's own name
							// kept. With source "C:\Mail", "C:\Mail\Inbox\Sub\a.mbx" gives
							// "Mail\Inbox\Sub", and "C:\Mail\a.mbx" gives "Mail". Without a
							// separator the result is empty.
							j = strSourceDirectory.LastIndexOf('\\');
							string strMailFileName1 = srcMboxFiles[m].ToString().Substring(j + 1);
							int p = strMailFileName1.LastIndexOf('\\');
							if (p != -1)
								strMailFileName1 = strMailFileName1.Substring(0, p);
							else
								strMailFileName1 = "";
							string strCurPath = string.Empty;
							int l = srcMboxFiles[m].ToString().LastIndexOf('\\');
							if (l != -1)
							{
								strCurPath = srcMboxFiles[m].ToString().Substring(0, l);
								if ((strCurPath == strOldPath) || (strOldPath.Length == 0))
									intFileCount++;
								else
									intFileCount = 1;
								strOldPath = strCurPath;
							}
							else
								intFileCount = m;
							#endregion


							ReadFolderStructure(intFileCount, (int)GlobalConstants.TARGET.NSF, null, "", srcMboxFiles[m].ToString(), strMailFileName1);
						}
						catch
						{
							// Errors from the path work or ReadFolderStructure are counted here;
							// the outer catch counts errors from the display step, so each failed
							// file is counted once.
							intFailed++;
						}
					}
					catch
					{
						intFailed++;
					}
				}
				#region dispose the any sessions and database
				try
				{
					// The references are only set to null; nothing here closes the session or the
					// database.
					pubImportNsfDatabase = null;
					ndbTarget = null;
					ndbTemp = null;
					notesSession = null;
				}
				catch
				{

				}
				#endregion dispose the any sessions and database

				string strMessage = string.Empty;
				if (blStopProcess)
					strMessage = GlobalVariables._AppMain.OUTLOOK_PROFLIE_CANCELED;
				else if (intFailed > 0)
					strMessage = intFailed + strFilesFailed;
				else
					strMessage = GlobalVariables._AppMain.OUTLOOK_PROFLIE_CONVERTED;
				string strNSFFileName = txtDestination.Text.Trim();
				strMessage += GlobalVariables._AppMain.EXCHANGE_EMAIL_ID + strNSFFileName;

				#region here we are opening explorer for showing the folder and file
				string strParentFolder = string.Empty;
				// The folder opened in Explorer comes from the untrimmed destination text, while
				// the message and the file to open use the trimmed text.
				j = txtDestination.Text.LastIndexOf('\\');
				if (j != -1)
				{
					strParentFolder = txtDestination.Text.Substring(0);
					strParentFolder = strParentFolder.Remove(j + 1);
				}

				controlEnabledConvertUpload();
				DialogResult result = TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
				if (blDemo)
				{
					strMessage = GlobalVariables._AppMain.DEMO_MESSAGE;
					DialogResult res = TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
				}

				if (System.IO.Directory.Exists(strParentFolder))
					Process.Start("Explorer", strParentFolder);
				#endregion
				#region here we are opening the file because of any localizer we are not shown messages
				try
				{
					Process.Start(BuildExplorerStartInfo(strNSFFileName));
				}
				catch
				{
				}
				#endregion
			}
			catch (System.Exception e)
			{
				// Unlike the tar routine, this catch also re-enables the controls.
				MessageBox.Show(e.Message);
				controlEnabledConvertUpload();
			}
		}
		/// <summary>
		/// Creates one folder on the Exchange server under the mailbox root URI, then sends each
		/// file with the EXCHANGE target. The relative sub-path is passed through the form field
		/// exchangeFolderPath, and no local output is opened at the end.
		/// </summary>
		private void startExchange()
		{
			try
			{

				string strTempMessageCollectionFolderName = txtDestination.Text.ToString();

				string strFolerName = string.Empty;
				int j = strSourceDirectory.ToString().LastIndexOf('\\');
				if (j != -1)
				{
					strFolerName = strSourceDirectory.ToString().Substring(j + 1);
				}
				// The server folder name joins the destination text and the source folder name
				// with "/", so "Imported" and "C:\Mail" give "Imported/Mail". It is computed once,
				// before the loop may recompute strSourceDirectory.
				strFolerName = strTempMessageCollectionFolderName + @"/" + strFolerName;


				exchangeFolderRoot = strFolerName;

				// If folder creation throws, the outer catch shows the error and no file is
				// processed.
				eFldInfo = Client.CreateFolder(info.RootUri, strFolerName);



				int i = strSourceDirectory.Length;
				string strOldPath = string.Empty;
				int j1 = 0;
				int intFailed = 0;
				for (int m = 0; m < srcMboxFiles.Count; m++)
				{
					try
					{
						if (blStopProcess)
						{
							break;
						}

						#region 
						try
						{
							if (strFixedSourceDirectory.Length == 0)
							{
								int k = srcMboxFiles[m].ToString().IndexOf(@"\", 3);
								if (k != -1)
								{
									string destPath = srcMboxFiles[m].ToString().Substring(0, k);
									strSourceDirectory = destPath;
									i = strSourceDirectory.Length;
								}
								else
								{
									strSourceDirectory = srcMboxFiles[m].ToString().Substring(0, 3);
									i = strSourceDirectory.Length;
								}
							}
						}
						catch
						{
						}
						#endregion

						#region for display src path
						j = strSourceDirectory.ToString().LastIndexOf('\\');
						string strParentFoldername = string.Empty;
						if (j != -1)
							strParentFoldername = strSourceDirectory.ToString().Substring(j + 1);

						#endregion

						#region for displaying mail account filenames(mailfile name)
						// Reset for every file so a previous file's sub-path is not reused. With
						// source "C:\Mail" (i = 7), "C:\Mail\Inbox\Sub\a.mbx" gives "Inbox\Sub"; a
						// file directly in the source directory leaves it empty and also leaves
						// strDisplayFolder unchanged.
						exchangeFolderPath = string.Empty;
						if (i == 3)
							i = 2;
						string strImportFilePath = srcMboxFiles[m].ToString().Substring(i + 1);
						j = strImportFilePath.LastIndexOf(@"\");
						if (j != -1)
						{
							strImportFilePath = strImportFilePath.Substring(0, j);
							exchangeFolderPath = strImportFilePath;

							j = srcMboxFiles[m].ToString().LastIndexOf('\\');
							strDisplayFolder = srcMboxFiles[m].ToString().Substring(0, j);
							String strDisplayFilePath = strDisplayFolder;
							if (strDisplayFilePath.Length > 40)
							{
								strDisplayFilePath = strDisplayFilePath.Remove(0, strDisplayFilePath.Length - 40);
								strDisplayFilePath = "..." + strDisplayFilePath;
							}
							strDisplayFolder = strDisplayFilePath;
						}
						#endregion

						#region for displaying status bar..
						string strCurPath = string.Empty;
						int l = srcMboxFiles[m].ToString().LastIndexOf('\\');
						if (l != -1)
						{
							strCurPath = srcMboxFiles[m].ToString().Substring(0, l);
							if ((strCurPath == strOldPath) || (strOldPath.Length == 0))
								j1++;
							else
								j1 = 1;
							strOldPath = strCurPath;
						}
						else
							j1 = m;
						#endregion

						// This target gets neither a folder object nor a local path; the server
						// location is carried in exchangeFolderRoot and exchangeFolderPath.
						ReadFolderStructure(j1, (int)GlobalConstants.TARGET.EXCHANGE, null, "", srcMboxFiles[m].ToString(), "");

					}
					catch
					{
						intFailed++;
					}
				}
				string strMessage = string.Empty;
				if (blStopProcess)
					strMessage = GlobalVariables._AppMain.OUTLOOK_PROFLIE_CANCELED;
				else if (intFailed > 0)
					strMessage = intFailed + strFilesFailed;
				else
					strMessage = GlobalVariables._AppMain.OUTLOOK_PROFLIE_CONVERTED;
				// A different resource string comes before the destination here than in the other
				// three routines.
				strMessage += GlobalVariables._AppMain.OUTLOOK_EXCHANGE_PROFLIE_CONVERTED + txtDestination.Text.Trim();
				controlEnabledConvertUpload();

				DialogResult result = TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
				if (blDemo)
				{
					strMessage = GlobalVariables._AppMain.DEMO_MESSAGE;
					DialogResult res = TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
				}
			}
			catch (System.Exception e)
			{
				DialogResult result = MessageBox.Show(e.Message);
				controlEnabledConvertUpload();
			}
		}
		/// <summary>
		/// Creates a Unicode PST and, for each file, finds or creates a folder chain that mirrors
		/// the file's relative directory, then hands that innermost folder to ReadFolderStructure.
		/// </summary>
		private void startPST()
		{
			try
			{
				PersonalStorage newPST = PersonalStorage.Create(txtDestination.Text.Trim(), FileFormatVersion.Unicode);
				// The store's display name is the file name chosen in the save dialog.
				newPST.Store.ChangeDisplayName(saveFileDialog1.FileName);

				int i = strSourceDirectory.Length;
				string strOldPath = string.Empty;
				int j = 0;
				int intFileCount = 0;
				int intFailed = 0;

				int m = 0;
				while (m < srcMboxFiles.Count)
				{
					try
					{
						if (blStopProcess)
						{
							break;
						}

						#region
						try
						{
							if (strFixedSourceDirectory.Length == 0)
							{
								int k = srcMboxFiles[m].ToString().IndexOf(@"\", 3);
								if (k != -1)
								{
									string destPath = srcMboxFiles[m].ToString().Substring(0, k);
									strSourceDirectory = destPath;
									i = strSourceDirectory.Length;
								}
								else
								{
									strSourceDirectory = srcMboxFiles[m].ToString().Substring(0, 3);
									i = strSourceDirectory.Length;
								}
							}
						}
						catch
						{
						}
						#endregion






						// The folder is resolved again for each file, starting from the top
						// folder.
						FolderInfo folder = null;


						string strFolerName = string.Empty;
						j = strSourceDirectory.ToString().LastIndexOf('\\');
						if (j != -1)
						{
							strFolerName = strSourceDirectory.ToString().Substring(j + 1);
							try
							{
								// The top folder is made once and reused for every later file. If
								// creation throws, the store's existing predefined Inbox folder is
								// used instead.
								folder = newPST.RootFolder.GetSubFolder(strFolerName);
								if (folder == null)
									folder = newPST.CreatePredefinedFolder(strFolerName, StandardIpmFolder.Inbox);
							}
							catch
							{
								folder = newPST.GetPredefinedFolder(StandardIpmFolder.Inbox);
							}
						}
						else
						{
							// When the source directory has no separator, a folder with a fixed
							// name is used as the top folder.
							folder = newPST.RootFolder.GetSubFolder("WinMailConverter");
							if (folder == null)
								folder = newPST.CreatePredefinedFolder("WinMailConverter", StandardIpmFolder.Inbox);
						}



						#region for subfolders other than the first folder E.g. folder1\\folder2\\user.sbd\fildername
						if (i == 3)
							i = 2;
						string strImportFilePath = srcMboxFiles[m].ToString().Substring(i + 1);

						j = strSourceDirectory.ToString().LastIndexOf('\\');
						if (j != -1)
						{
							#region EXplanation
							//eg folder1\\folder2\\user.sbd\fildername
							//or
							//eg folder1\folder2\fildername
							#endregion

							int o = srcMboxFiles[m].ToString().LastIndexOf('\\');
							if (o != -1)
							{
								string strMailFileName1 = srcMboxFiles[m].ToString().Substring(o + 1);

								strDisplayFolder = srcMboxFiles[m].ToString().Substring(0, o);
								String strDisplayFilePath = strDisplayFolder;
								if (strDisplayFilePath.Length > 40)
								{
									strDisplayFilePath = strDisplayFilePath.Remove(0, strDisplayFilePath.Length - 40);
									strDisplayFilePath = "..." + strDisplayFilePath;
								}
								strDisplayFolder = strDisplayFilePath;
							}
							// Descends one folder level per separator, reusing an existing
							// sub-folder or adding a new one. With top folder "Mail",
							// "Inbox\Sub\a.mbx" ends at Mail/Inbox/Sub and the file goes there.
							while (j != -1)
							{
								j = strImportFilePath.IndexOf('\\');
								if (j == -1)
								{
									break;
								}
								string strSubFolName = strImportFilePath.Substring(0, j);

								FolderInfo newFolder1 = folder.GetSubFolder(strSubFolName);
								if (newFolder1 == null)
									folder = folder.AddSubFolder(strSubFolName);
								else
									folder = newFolder1;


								strImportFilePath = strImportFilePath.Remove(0, j + 1);
							}
						}
						#endregion

						#region for displaying status bar..
						string strCurPath = string.Empty;
						int l = srcMboxFiles[m].ToString().LastIndexOf('\\');
						if (l != -1)
						{
							strCurPath = srcMboxFiles[m].ToString().Substring(0, l);
							if ((strCurPath == strOldPath) || (strOldPath.Length == 0))
								intFileCount++;
							else
								intFileCount = 1;
							strOldPath = strCurPath;
						}
						else
							intFileCount = m;
						#endregion

						// The innermost folder found above receives this file's messages.
						ReadFolderStructure(intFileCount, (int)GlobalConstants.TARGET.PST, folder, "", srcMboxFiles[m].ToString(), "");
					}
					catch
					{
						intFailed++;
					}
					m = m + 1;
				}
				// The store is disposed after the loop and before the message box, and before
				// Explorer is asked to open the file.
				newPST.Dispose();

				string strMessage = string.Empty;
				if (blStopProcess)
					strMessage = GlobalVariables._AppMain.OUTLOOK_PROFLIE_CANCELED;
				else if (intFailed > 0)
					strMessage = intFailed + strFilesFailed;
				else
					strMessage = GlobalVariables._AppMain.OUTLOOK_PROFLIE_CONVERTED;
				strMessage += GlobalVariables._AppMain.EXCHANGE_EMAIL_ID + txtDestination.Text.Trim();

				string strParentFolder = string.Empty;
				// Holds the destination up to and including its last separator; it stays empty
				// when there is no separator, so Explorer is not opened.
				int n = txtDestination.Text.LastIndexOf('\\');
				if (n != -1)
				{
					strParentFolder = txtDestination.Text.Substring(0);
					strParentFolder = strParentFolder.Remove(n + 1);
				}
				string strSaved = txtDestination.Text.Trim();
				controlEnabledConvertUpload();

				DialogResult result = TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
				if (blDemo)
				{
					strMessage = GlobalVariables._AppMain.DEMO_MESSAGE;
					DialogResult res = TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
				}

				#region here we are opening explorer for showing the folder
				if (System.IO.Directory.Exists(strParentFolder))
				{
					Process explorer = Process.Start("Explorer", strParentFolder);
				}
				#endregion

				#region here we are opening the file because of any localizer we are not shown messages
				try
				{
					Process.Start(BuildExplorerStartInfo(strSaved));
				}
				catch
				{
				}
				#endregion
			}
			catch (System.Exception e)
			{
				DialogResult result = MessageBox.Show(e.Message);
				controlEnabledConvertUpload();
			}
		}

	}
}
