/*
 * Five batch routines convert each path in srcMboxFiles into one output format (PDF, DOC, EML, PST
 * or Lotus) by passing it to ReadFolderStructure together with a destination folder that mirrors
 * the file's place under its source root. For each file they find that root (per file unless
 * strFixedSourceDirectory is set), create the matching folder chain under txtDestination.Text, set
 * the form field strDisplayFolder and work out a running index within the file's parent folder.
 * They share form state: blStopProcess is polled before every file, and strSourceDirectory is
 * overwritten while deriving roots. A file that throws is counted rather than ending the loop;
 * afterward each routine calls controlEnabledConvertUpload, shows a result box and opens the
 * destination in Explorer. The Word routine also puts a fixed prefix on its base folder, writes a
 * timestamped ZIP file and deletes a work folder before reporting.
 */
using System;
using System.IO;

using System.Diagnostics;
using System.Windows.Forms;

using iTextSharp.text.pdf;
using iTextSharp.text;

namespace QuadeRio
{
	/// <summary>
	/// Summary description for frmMainControl.
	/// </summary>
	public partial class frmMainControl : System.Windows.Forms.Form
	{
		/// <summary>
		/// Converts every queued file to PDF: each pass reads srcMboxFiles[n], works out its root
		/// and mirrored output folder, and hands both to ReadFolderStructure with cstOutputPDF.
		/// </summary>
		private void BrowseFilesReadFolderStructurePdf()
		{
			try
			{
				// Offset where the relative part of a file path starts. It applies as is when
				// strFixedSourceDirectory is set; otherwise it is recomputed for each file below.
				int szSubString = strSourceDirectory.Length;
				// szPreviousSubfolderName and szFolderNameIndex number files within one parent
				// folder: for A\x, A\y, B\z the indexes passed on are 1, 2, 1. The count only
				// carries on while files of one folder are adjacent in the list, so the order A,
				// B, A starts the second A at 1 again.
				string szPreviousSubfolderName = string.Empty;
				int szFolderNameIndex = 0;
				// Counts files whose processing threw; a nonzero count changes the final message
				// but never stops the loop.
				int nFailed = 0;

				for (Int32 n = 0; n < srcMboxFiles.Count; n++)
				{
					try
					{
						// Checked before each file, so a stop request takes effect between files,
						// not during a ReadFolderStructure call.
						if (blStopProcess == true)
						{
							break;
						}
						// A throw in this block is swallowed and the file goes on with the
						// previous root; IndexOf with start index 3 throws for a path shorter than
						// three characters.
						try
						{
							if (strFixedSourceDirectory.Length == 0)
							{
								Int32 bslash;
								// The search starts at index 3 to step over a drive prefix. For
								// C:\Mail\A\b.mbox the next backslash is at 7, so the root becomes
								// C:\Mail and szSubString 7; C:\b.mbox has none, so the root
								// becomes the three characters C:\.
								bslash = srcMboxFiles[n].ToString().IndexOf("\\", 3);
								if (bslash != -1)
								{
									string strtemp = srcMboxFiles[n].ToString().Substring(0, bslash);
									strSourceDirectory = strtemp;
									szSubString = strSourceDirectory.Length;
								}
								else
								{
									strSourceDirectory = srcMboxFiles[n].ToString().Substring(0, 3);
									szSubString = strSourceDirectory.Length;
								}
							}
						}
						catch
						{

						}
						// Get the message file name (strip off trailing .extension)
						string strFileName = string.Empty;
						int nSubString = 0;
						nSubString = srcMboxFiles[n].ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							strFileName = srcMboxFiles[n].ToString().Substring(nSubString + 1);
							strDisplayFolder = srcMboxFiles[n].ToString().Substring(0, nSubString);
							string tmpSrc = strDisplayFolder;
							// The parent folder is shortened for display: a 50-character folder
							// loses its first 10 characters and gains a leading ...\, giving 44
							// characters.
							if (tmpSrc.Length > 40)
							{
								tmpSrc = tmpSrc.Remove(0, tmpSrc.Length - 40);
								tmpSrc = "...\\" + tmpSrc;
							}
							strDisplayFolder = tmpSrc;
							nSubString = strFileName.ToString().LastIndexOf('.');
							if (nSubString != -1)
								strFileName = strFileName.ToString().Substring(0, nSubString);
						}
						// Get the subdirectory file name (if any)
						string strSubDirectory = string.Empty;
						string strSubDirectory2 = string.Empty;
						// The root's last segment names a base folder under the destination, so
						// root C:\Mail gives txtDestination\Mail; a failure to create it is
						// ignored and the path is used anyway. For root C:\ the segment is empty
						// and the base is the destination plus a trailing backslash.
						nSubString = strSourceDirectory.ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							strSubDirectory2 = strSourceDirectory.ToString().Substring(nSubString + 1);
							strSubDirectory = strSubDirectory2;
							try
							{
								strSubDirectory = txtDestination.Text + "\\" + strSubDirectory;
								if (!Directory.Exists(strSubDirectory))
								{
									DirectoryInfo di = Directory.CreateDirectory(strSubDirectory);
								}
							}
							catch
							{
							}

						}
						else
						{
							// Reached when the root has no backslash at all; output then goes
							// straight into the destination folder.
							strSubDirectory = txtDestination.Text;
						}

						// Extract the folder structure from the original message path
						// strip the UNC path and filename
						if (szSubString == 3)
							szSubString = 2;
						// Adding 1 skips the root and the backslash after it: Substring(8) turns
						// C:\Mail\A\b.mbox into A\b.mbox. A drive root such as C:\ already ends in
						// its backslash, so the lowering to 2 above makes Substring(3) start at
						// the file name instead of cutting off its first letter.
						string strOrigPath = srcMboxFiles[n].ToString().Substring(szSubString + 1);
						nSubString = strSourceDirectory.ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							// Each pass takes the leading segment off strOrigPath, appends it to
							// strSubDirectory and creates it if absent; the last segment, the file
							// name, has no backslash after it and ends the loop. A\b.mbox thus
							// yields txtDestination\Mail\A.
							while (nSubString != -1)
							{
								nSubString = strOrigPath.IndexOf('\\');
								if (nSubString == -1)
								{
									break;
								}
								string strDir = strOrigPath.Substring(0, nSubString);
								if (!Directory.Exists(strSubDirectory + "\\" + strDir))
								{
									strSubDirectory = strSubDirectory + "\\" + strDir;
									// No local catch here: a failed CreateDirectory makes the
									// whole file count as failed.
									DirectoryInfo di = Directory.CreateDirectory(strSubDirectory);
								}
								else
									strSubDirectory = strSubDirectory + "\\" + strDir;
								strOrigPath = strOrigPath.Remove(0, nSubString + 1);
							}
						}
						string oldFolderName = string.Empty;
						int nIndex = srcMboxFiles[n].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							oldFolderName = srcMboxFiles[n].ToString().Substring(0, nIndex);
							if ((oldFolderName == szPreviousSubfolderName) || (szPreviousSubfolderName.Length == 0))
							{
								szFolderNameIndex++;
							}
							else
							{
								szFolderNameIndex = 1;
							}
							szPreviousSubfolderName = oldFolderName;
						}
						else
						{
							// A path with no backslash gets its zero-based list position n instead
							// of a per-folder count.
							szFolderNameIndex = n;
						}
						// Any exception from ReadFolderStructure falls to the catch below and is
						// only counted; the loop moves on to the next file.
						ReadFolderStructure(szFolderNameIndex, ScriptComponent.OutputFormats.cstOutputPDF, null, strSubDirectory, srcMboxFiles[n].ToString(), "");

					}

					catch
					{
						nFailed++;
					}
				}
				// The message and the destination path are both taken before controlEnabledConvertUpload runs. Keep
				// that order.
				string strMessageBox;
				// Abandonment outranks failures, so a stopped batch reports abandoned even if
				// files failed. With 3 failures the text is 3 followed directly by strFilesFailed.
				if (blStopProcess == true)
					strMessageBox = "The file conversion process has been abandoned.";
				else if (nFailed > 0)
					strMessageBox = nFailed + strFilesFailed;
				else
					strMessageBox = "File conversion process is complete. " + "Converted PDF files are successfully saved in the following folder:";
				strMessageBox = strMessageBox + "\n"  + txtDestination.Text.Trim();
				string Patha = txtDestination.Text;
				controlEnabledConvertUpload();
				
				// The result box comes first; the demo notice, when blDemo is set, follows as a
				// second box with the same caption.
				DialogResult result = TopMostMessageBox.Show(strMessageBox, strMessageBoxCaption);
				
				if (blDemo)
				{
					strMessageBox = "This is a demo version, it converts only first 5 emails in each mail file";
					DialogResult result1 = TopMostMessageBox.Show(strMessageBox, strMessageBoxCaption);
				}
				// The first Explorer start runs only if the folder exists; the second, built by
				// BuildExplorerStartInfo from the trimmed path, runs either way and any error it
				// raises is ignored.
				if (Directory.Exists(Patha))
					Process.Start("EXPLORER.EXE", Patha);
				try
				{
					Process.Start(BuildExplorerStartInfo(Patha.Trim()));
				}
				catch
				{
				}

			}
			catch (Exception ex)
			{
				// Anything thrown outside the per-file handler ends the whole batch here, and
				// controlEnabledConvertUpload is not reached.
				DialogResult result = MessageBox.Show(ex.Message);
			}
		}


		/// <summary>
		/// Word variant of the PDF routine. It adds a fixed prefix to the base folder, adjusts the
		/// offset for a drive-root source, writes a timestamped ZIP file, and removes a work
		/// folder before reporting.
		/// </summary>
		private void BrowseFilesReadFolderStructureWord()
		{
			// Same per-file flow as the PDF routine except for the base folder name and the output
			// format.
			try
			{
				int szSubString = strSourceDirectory.Length;
				string szPreviousSubfolderName = string.Empty;
				int szFolderNameIndex = 0;
				int nFailed = 0;

				for (Int32 n = 0; n < srcMboxFiles.Count; n++)
				{
					try
					{
						// A stop request breaks out before the ZIP and cleanup steps below, which
						// still run on whatever was written so far.
						if (blStopProcess == true)
						{
							break;
						}
						try
						{
							if (strFixedSourceDirectory.Length == 0)
							{
								Int32 bslash;
								// Root derivation matches the PDF routine: C:\Mail\A\b.mbox gives
								// root C:\Mail, and a file straight under a drive gives C:\.
								bslash = srcMboxFiles[n].ToString().IndexOf("\\", 3);
								if (bslash != -1)
								{
									string strtemp = srcMboxFiles[n].ToString().Substring(0, bslash);
									strSourceDirectory = strtemp;
									szSubString = strSourceDirectory.Length;
								}
								else
								{
									strSourceDirectory = srcMboxFiles[n].ToString().Substring(0, 3);
									szSubString = strSourceDirectory.Length;
								}
							}
						}
						catch
						{

						}
						// Get the message file name (strip off trailing .extension)
						string strFileName = string.Empty;
						int nSubString = 0;
						nSubString = srcMboxFiles[n].ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							strFileName = srcMboxFiles[n].ToString().Substring(nSubString + 1);
							strDisplayFolder = srcMboxFiles[n].ToString().Substring(0, nSubString);
							string tmpSrc = strDisplayFolder;
							// Same display shortening as the PDF routine: more than 40 characters
							// keeps the last 40 behind a ...\ marker.
							if (tmpSrc.Length > 40)
							{
								tmpSrc = tmpSrc.Remove(0, tmpSrc.Length - 40);
								tmpSrc = "...\\" + tmpSrc;
							}
							strDisplayFolder = tmpSrc;
							nSubString = strFileName.ToString().LastIndexOf('.');
							if (nSubString != -1)
								strFileName = strFileName.ToString().Substring(0, nSubString);
						}
						// Get the subdirectory file name (if any)
						string strSubDirectory = string.Empty;
						string strSubDirectory2 = string.Empty;
						nSubString = strSourceDirectory.ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							strSubDirectory2 = strSourceDirectory.ToString().Substring(nSubString + 1);
							strSubDirectory = strSubDirectory2;
							try
							{
								// The fixed prefix string goes in front of the root's last
								// segment, so root C:\Mail with a prefix P gives
								// txtDestination\PMail; for a drive root the segment is empty and
								// the folder is named by the prefix alone.
								strSubDirectory = txtDestination.Text + "\\" + "PREFIX_PLACEHOLDER" + strSubDirectory;
								if (!Directory.Exists(strSubDirectory))
								{
									Directory.CreateDirectory(strSubDirectory);
								}
							}
							catch
							{
							}
						}
						else
						{
							strSubDirectory = txtDestination.Text;
						}

						if (szSubString == 3)
							szSubString = 2;
						// Same offset rule as the PDF routine: the relative part starts one
						// character after the root, with a drive root of length 3 treated as 2.
						string strOrigPath = srcMboxFiles[n].ToString().Substring(szSubString + 1);
						nSubString = strSourceDirectory.ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							// Mirrors each folder of the relative path under the prefixed base; a
							// CreateDirectory failure here is counted as a failed file.
							while (nSubString != -1)
							{
								nSubString = strOrigPath.IndexOf('\\');
								if (nSubString == -1)
								{
									break;
								}
								string strDir = strOrigPath.Substring(0, nSubString);
								if (!Directory.Exists(strSubDirectory + "\\" + strDir))
								{
									strSubDirectory = strSubDirectory + "\\" + strDir;
									Directory.CreateDirectory(strSubDirectory);
								}
								else strSubDirectory = strSubDirectory + "\\" + strDir;

								strOrigPath = strOrigPath.Remove(0, nSubString + 1);
							}
						}

						string oldFolderName = string.Empty;
						int nIndex = srcMboxFiles[n].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							oldFolderName = srcMboxFiles[n].ToString().Substring(0, nIndex);
							if ((oldFolderName == szPreviousSubfolderName) || (szPreviousSubfolderName.Length == 0))
							{
								// Per-folder numbering as in the PDF routine: 1, 2, 3 for adjacent
								// files of one folder, restarting at 1 when the parent changes.
								szFolderNameIndex++;
							}
							else
							{
								szFolderNameIndex = 1;
							}
							szPreviousSubfolderName = oldFolderName;
						}
						else
						{
							szFolderNameIndex = n;
						}
						// The DOC format constant is the only difference from the other routines'
						// ReadFolderStructure call.
						ReadFolderStructure(szFolderNameIndex, ScriptComponent.OutputFormats.cstOutputDOC, null, strSubDirectory, srcMboxFiles[n].ToString(), "");

					}

					catch
					{
						nFailed++;
					}
				}
				// The ZIP file is named from the current time and written into the
				// destination. CreateZipFile shows its own failure, and the completion
				// report still appears.
				try
				{
					// The ZIP name is the fixed prefix, then DateTime.Now formatted with the fixed
					// format string, then the fixed suffix; the file lands in the destination
					// folder that CreateZipFile is also given as its source.
					DateTime dtNow = DateTime.Now;
					string strTimeStamp = dtNow.ToString("DATE_FORMAT_PLACEHOLDER");
					string strZipName = "NAME_PREFIX_PLACEHOLDER" + strTimeStamp + "NAME_SUFFIX_PLACEHOLDER";
					string strZipPath = txtDestination.Text.ToString() + "\\" + strZipName;
					CreateZipFile(txtDestination.Text.ToString(), strZipPath);
				}
				catch
				{
				}
				try
				{
					// setStatusText(-2) runs before the delete, so the status changes even when
					// the folder is absent and Delete throws. The recursive delete follows
					// CreateZipFile, so the folder still exists while that call reads the
					// destination.
					string strWorkFolder = txtDestination.Text.ToString() + "\\" + "FOLDER_PLACEHOLDER";
					setStatusText(-2);
					Directory.Delete(strWorkFolder, true);
				}
				catch
				{
				}
				string strMessageBox;
				// The outcome order is the same as in the PDF routine: stopped, then failed count,
				// then complete.
				if (blStopProcess == true)
					strMessageBox = "The file conversion process has been abandoned.";
				else if (nFailed > 0)
					strMessageBox = nFailed + strFilesFailed;
				else
					strMessageBox = "File conversion process is complete. " + "Converted PDF files are successfully saved in the following folder:";
				strMessageBox = strMessageBox + "\n"  + txtDestination.Text.Trim();
				// Captured before controlEnabledConvertUpload, like the message text, so later steps see the
				// destination as it was at the end of the loop.
				string DestPath = txtDestination.Text;
				controlEnabledConvertUpload();
				DialogResult result = TopMostMessageBox.Show(strMessageBox, strMessageBoxCaption);
				
				if (blDemo)
				{
					strMessageBox = "This is a demo version, it converts only first 5 emails in each mail file";
					DialogResult result1 = TopMostMessageBox.Show(strMessageBox, strMessageBoxCaption);
				}

				// Explorer is launched only on an existing folder; the BuildExplorerStartInfo
				// launch below runs regardless and its errors are ignored.
				if (Directory.Exists(DestPath))
				{
					Process.Start("EXPLORER.EXE", DestPath);
				}
				
				try
				{
					Process.Start(BuildExplorerStartInfo(DestPath.Trim()));
				}
				catch
				{
				}


			}
			catch (Exception ex)
			{
				// Reached only by errors outside the per-file handler. The batch stops and
				// controlEnabledConvertUpload is skipped.
				DialogResult result = System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Converts every queued file to EML through ReadFolderStructure, with the same root,
		/// folder mirroring, numbering and reporting steps as the PDF routine.
		/// </summary>
		private void BrowseFilesReadFolderStructureEml()
		{
			try
			{
				int szSubString = strSourceDirectory.Length;
				string szPreviousSubfolderName = string.Empty;
				int szFolderNameIndex = 0;
				int nFailed = 0;
				
				// Each iteration has its own try, so one bad path only adds to nFailed.
				for (Int32 n = 0; n < srcMboxFiles.Count; n++)
				{
					try
					{
						if (blStopProcess == true)
						{
							break;
						}
						try
						{
							if (strFixedSourceDirectory.Length == 0)
							{
								Int32 bslash;
								// A file straight under a drive root gives the three-character
								// root, which the offset adjustment further down depends on.
								bslash = srcMboxFiles[n].ToString().IndexOf("\\", 3);
								if (bslash != -1)
								{
									string strtemp = srcMboxFiles[n].ToString().Substring(0, bslash);
									strSourceDirectory = strtemp;
									szSubString = strSourceDirectory.Length;
								}
								else
								{
									strSourceDirectory = srcMboxFiles[n].ToString().Substring(0, 3);
									szSubString = strSourceDirectory.Length;
								}
							}
						}
						catch
						{

						}
						// Get the message file name (strip off trailing .extension)
						string strFileName = string.Empty;
						int nSubString = 0;
						nSubString = srcMboxFiles[n].ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							strFileName = srcMboxFiles[n].ToString().Substring(nSubString + 1);
							strDisplayFolder = srcMboxFiles[n].ToString().Substring(0, nSubString );
							string tmpSrc = strDisplayFolder ;
							// Only the last 40 characters of a long folder are kept, behind a ...\
							// marker.
							if (tmpSrc.Length > 40)
							{
								tmpSrc = tmpSrc.Remove(0, tmpSrc.Length - 40);
								tmpSrc = "...\\" + tmpSrc ;
							}
							strDisplayFolder = tmpSrc;
							nSubString = strFileName.ToString().LastIndexOf('.');
							if (nSubString != -1)
								strFileName = strFileName.ToString().Substring(0, nSubString);
						}
						// Get the subdirectory file name (if any)
						string strSubDirectory = string.Empty;
						string strSubDirectory2 = string.Empty;
						nSubString = strSourceDirectory.ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							strSubDirectory2 = strSourceDirectory.ToString().Substring(nSubString + 1);
							strSubDirectory = strSubDirectory2;
							try
							{
								// The base folder is named by the root's last segment with no
								// prefix, as in the PDF routine.
								strSubDirectory = txtDestination.Text + "\\" + strSubDirectory;
								if (!Directory.Exists(strSubDirectory))
								{
									DirectoryInfo di = Directory.CreateDirectory(strSubDirectory);
								}
							}
							catch
							{
							}

						}
						else
						{
							strSubDirectory = txtDestination.Text;
						}

						// Extract the folder structure from the original message path
						// strip the UNC path and filename
						if (szSubString == 3)
							szSubString = 2;
						// For C:\Mail\A\b.mbox this leaves A\b.mbox; for C:\b.mbox the lowered
						// offset leaves b.mbox.
						string strOrigPath = srcMboxFiles[n].ToString().Substring(szSubString + 1);
						nSubString = strSourceDirectory.ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							// Only the folder segments are created; the loop stops at the file
							// name, which has no trailing backslash.
							while (nSubString != -1)
							{
								nSubString = strOrigPath.IndexOf('\\');
								if (nSubString == -1)
								{
									break;
								}
								string strDir = strOrigPath.Substring(0, nSubString);
								if (!Directory.Exists(strSubDirectory + "\\" + strDir))
								{
									strSubDirectory = strSubDirectory + "\\" + strDir;
									DirectoryInfo di = Directory.CreateDirectory(strSubDirectory);
								}
								else
									strSubDirectory = strSubDirectory + "\\" + strDir;
								strOrigPath = strOrigPath.Remove(0, nSubString + 1);
							}
						}
						string oldFolderName = string.Empty;
						int nIndex = srcMboxFiles[n].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							oldFolderName = srcMboxFiles[n].ToString().Substring(0, nIndex);
							// The first file of the batch also increments, because
							// szPreviousSubfolderName starts empty, so numbering begins at 1.
							if ((oldFolderName == szPreviousSubfolderName) || (szPreviousSubfolderName.Length == 0))
							{
								szFolderNameIndex++;
							}
							else
							{
								szFolderNameIndex = 1;
							}
							szPreviousSubfolderName = oldFolderName;
						}
						else
						{
							szFolderNameIndex = n;
						}
						// Passes cstOutputEML; other arguments are built the same way as in the
						// PDF routine.
						ReadFolderStructure(szFolderNameIndex, ScriptComponent.OutputFormats.cstOutputEML, null, strSubDirectory, srcMboxFiles[n].ToString(), "");

					}

					catch
					{
						nFailed++;
					}

				}
				string strMessageBox;
				// A stopped batch reports abandoned even when files also failed.
				if (blStopProcess == true)
					strMessageBox = "The file conversion process has been abandoned.";
				else if (nFailed > 0)
					strMessageBox = nFailed + strFilesFailed;
				else
					strMessageBox = "File conversion process is complete. " + "Converted PDF files are successfully saved in the following folder:";
				strMessageBox = strMessageBox + "\n"  + txtDestination.Text.Trim();
				string Path = txtDestination.Text;
				// The message text and Path are read before this call, so they hold the
				// destination as it was when the loop ended.
				controlEnabledConvertUpload();
				DialogResult result = TopMostMessageBox.Show(strMessageBox, strMessageBoxCaption);
				if (blDemo)
				{
					strMessageBox = "This is a demo version, it converts only first 5 emails in each mail file";
					DialogResult result1 = TopMostMessageBox.Show(strMessageBox, strMessageBoxCaption);
				}

				// Two Explorer launches follow: one guarded by the existence check, one through
				// BuildExplorerStartInfo whose errors are ignored.
				if (Directory.Exists(Path))
				{
					Process.Start("EXPLORER.EXE", Path);
				}
				try
				{
					Process.Start(BuildExplorerStartInfo(Path.Trim()));
				}
				catch
				{
				}

			}
			catch (Exception ex)
			{
				DialogResult result = System.Windows.Forms.MessageBox.Show(ex.Message);


			}
		}

		/// <summary>
		/// Converts every queued file to PST through ReadFolderStructure, with the same per-file
		/// steps and final report as the PDF routine.
		/// </summary>
		private void BrowseFilesReadFolderStructurePST()
		{
			try
			{
				int szSubString = strSourceDirectory.Length;
				string szPreviousSubfolderName = string.Empty;
				int szFolderNameIndex = 0;
				int nFailed = 0;
				
				for (Int32 n = 0; n < srcMboxFiles.Count; n++)
				{
					try
					{
						// The stop flag is read only between files.
						if (blStopProcess == true)
						{
							break;
						}
						try
						{
							// The root is derived per file only when strFixedSourceDirectory is empty.
							if (strFixedSourceDirectory.Length == 0)
							{
								Int32 bslash;
								bslash = srcMboxFiles[n].ToString().IndexOf("\\", 3);
								if (bslash != -1)
								{
									string strtemp = srcMboxFiles[n].ToString().Substring(0, bslash);
									strSourceDirectory = strtemp;
									szSubString = strSourceDirectory.Length;
								}
								else
								{
									strSourceDirectory = srcMboxFiles[n].ToString().Substring(0, 3);
									szSubString = strSourceDirectory.Length;
								}
							}
						}
						catch
						{

						}
						// Get the message file name (strip off trailing .extension)
						string strFileName = string.Empty;
						int nSubString = 0;
						// The parent folder of the file feeds strDisplayFolder, shortened to its
						// last 40 characters behind ...\ when longer.
						nSubString = srcMboxFiles[n].ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							strFileName = srcMboxFiles[n].ToString().Substring(nSubString + 1);
							strDisplayFolder = srcMboxFiles[n].ToString().Substring(0, nSubString);
							string tmpSrc = strDisplayFolder;
							if (tmpSrc.Length > 40)
							{
								tmpSrc = tmpSrc.Remove(0, tmpSrc.Length - 40);
								tmpSrc = "...\\" + tmpSrc;
							}
							strDisplayFolder = tmpSrc;
							nSubString = strFileName.ToString().LastIndexOf('.');
							if (nSubString != -1)
								strFileName = strFileName.ToString().Substring(0, nSubString);
						}
						// Get the subdirectory file name (if any)
						string strSubDirectory = string.Empty;
						string strSubDirectory2 = string.Empty;
						nSubString = strSourceDirectory.ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							strSubDirectory2 = strSourceDirectory.ToString().Substring(nSubString + 1);
							strSubDirectory = strSubDirectory2;
							try
							{
								// The base output folder is the destination plus the root's last
								// segment; a failure to create it is ignored.
								strSubDirectory = txtDestination.Text + "\\" + strSubDirectory;
								if (!Directory.Exists(strSubDirectory))
								{
									Directory.CreateDirectory(strSubDirectory);
								}
							}
							catch
							{

							}

						}
						else
						{
							strSubDirectory = txtDestination.Text;
						}

						// Extract the folder structure from the original message path
						// strip the UNC path and filename
						if (szSubString == 3)
							szSubString = 2;
						// The root and its separator are cut off, with a drive root's length
						// lowered from 3 to 2 so no character of the relative path is lost.
						string strOrigPath = srcMboxFiles[n].ToString().Substring(szSubString + 1);
						nSubString = strSourceDirectory.ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							while (nSubString != -1)
							{
								nSubString = strOrigPath.IndexOf('\\');
								if (nSubString == -1)
								{
									break;
								}
								string strDir = strOrigPath.Substring(0, nSubString);
								if (!Directory.Exists(strSubDirectory + "\\" + strDir))
								{
									strSubDirectory = strSubDirectory + "\\" + strDir;
									Directory.CreateDirectory(strSubDirectory);
								}
								else strSubDirectory = strSubDirectory + "\\" + strDir;

								strOrigPath = strOrigPath.Remove(0, nSubString + 1);
							}
						}
						string oldFolderName = string.Empty;
						int nIndex = srcMboxFiles[n].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							oldFolderName = srcMboxFiles[n].ToString().Substring(0, nIndex);
							// Adjacent files of one folder count up from 1; a change of parent
							// folder restarts the count at 1.
							if ((oldFolderName == szPreviousSubfolderName) || (szPreviousSubfolderName.Length == 0))
							{
								szFolderNameIndex++;
							}
							else
							{
								szFolderNameIndex = 1;
							}
							szPreviousSubfolderName = oldFolderName;
						}
						else
						{
							szFolderNameIndex = n;
						}
						// Passes cstOutputPST with the mirrored folder and the full source path.
						ReadFolderStructure(szFolderNameIndex, ScriptComponent.OutputFormats.cstOutputPST, null, strSubDirectory, srcMboxFiles[n].ToString(), "");


					}

					catch
					{
						nFailed++;
					}
				}
				string strMessageBox;
				// Abandonment takes priority over the failure count.
				if (blStopProcess == true)
					strMessageBox = "The file conversion process has been abandoned.";
				else if (nFailed > 0)
					strMessageBox = nFailed + strFilesFailed;
				else
					strMessageBox = "File conversion process is complete. " + "Converted PDF files are successfully saved in the following folder:";
				strMessageBox = strMessageBox + "\n"  + txtDestination.Text.Trim();
				string Path = txtDestination.Text;
				controlEnabledConvertUpload();
				// The result box is shown after controlEnabledConvertUpload, and the demo notice
				// follows it when blDemo is set.
				TopMostMessageBox.Show(strMessageBox, strMessageBoxCaption);
				if (blDemo)
				{
					strMessageBox = "This is a demo version, it converts only first 5 emails in each mail file";
					DialogResult result1 = TopMostMessageBox.Show(strMessageBox, strMessageBoxCaption);
				}

				if (Directory.Exists(Path))
				{
					Process.Start("EXPLORER.EXE", Path);
				}
				try
				{
					Process.Start(BuildExplorerStartInfo(Path.Trim()));
				}
				catch
				{
				}


			}
			catch (Exception ex)
			{
				// Reached only by errors outside the per-file catch; the batch ends without
				// calling controlEnabledConvertUpload.
				MessageBox.Show(ex.Message);
			}
		}


		/// <summary>
		/// Converts every queued file to the Lotus format through ReadFolderStructure, following
		/// the same per-file and reporting steps as the PDF routine.
		/// </summary>
		private void BrowseFilesReadFolderStructureLotus()
		{
			try
			{
				int szSubString = strSourceDirectory.Length;
				string szPreviousSubfolderName = string.Empty;
				int szFolderNameIndex = 0;
				int nFailed = 0;

				for (Int32 n = 0; n < srcMboxFiles.Count; n++)
				{
					try
					{
						// Breaking here skips the rest of the list; files already handled stay in
						// place.
						if (blStopProcess == true)
						{
							break;
						}
						try
						{
							// The root is derived per file only when strFixedSourceDirectory is empty.
							if (strFixedSourceDirectory.Length == 0)
							{
								Int32 bslash;
								// For C:\Mail\A\b.mbox the root becomes C:\Mail; a path with no
								// backslash after index 3 gets its first three characters as the
								// root.
								bslash = srcMboxFiles[n].ToString().IndexOf("\\", 3);
								if (bslash != -1)
								{
									string strtemp = srcMboxFiles[n].ToString().Substring(0, bslash);
									strSourceDirectory = strtemp;
									szSubString = strSourceDirectory.Length;
								}
								else
								{
									strSourceDirectory = srcMboxFiles[n].ToString().Substring(0, 3);
									szSubString = strSourceDirectory.Length;
								}
							}
						}
						catch
						{

						}
						// Get the message file name (strip off trailing .extension)
						string strFileName = string.Empty;
						int nSubString = 0;
						nSubString = srcMboxFiles[n].ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							strFileName = srcMboxFiles[n].ToString().Substring(nSubString + 1);
							strDisplayFolder = srcMboxFiles[n].ToString().Substring(0, nSubString);
							string tmpSrc = strDisplayFolder;
							if (tmpSrc.Length > 40)
							{
								// A folder longer than 40 characters keeps its last 40 behind a
								// ...\ marker, e.g. 50 characters give 44.
								tmpSrc = tmpSrc.Remove(0, tmpSrc.Length - 40);
								tmpSrc = "...\\" + tmpSrc;
							}
							strDisplayFolder = tmpSrc;
							nSubString = strFileName.ToString().LastIndexOf('.');
							if (nSubString != -1)
								strFileName = strFileName.ToString().Substring(0, nSubString);
						}
						// Get the subdirectory file name (if any)
						string strSubDirectory = string.Empty;
						string strSubDirectory2 = string.Empty;
						nSubString = strSourceDirectory.ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							strSubDirectory2 = strSourceDirectory.ToString().Substring(nSubString + 1);
							strSubDirectory = strSubDirectory2;
							try
							{
								// The root's last segment names the base output folder; C:\Mail
								// gives txtDestination\Mail.
								strSubDirectory = txtDestination.Text + "\\" + strSubDirectory;
								if (!Directory.Exists(strSubDirectory))
								{
									DirectoryInfo di = Directory.CreateDirectory(strSubDirectory);
								}
							}
							catch
							{
							}

						}
						else
						{
							strSubDirectory = txtDestination.Text;
						}
						// Extract the folder structure from the original message path
						// strip the UNC path and filename
						if (szSubString == 3)
							szSubString = 2;
						// The relative path after the root; szSubString was lowered from 3 to 2
						// for a drive root so the first character is not lost.
						string strOrigPath = srcMboxFiles[n].ToString().Substring(szSubString + 1);
						nSubString = strSourceDirectory.ToString().LastIndexOf('\\');
						if (nSubString != -1)
						{
							// Each segment before the file name is appended and created in turn,
							// so A\B\c.nsf yields the base folder plus \A\B.
							while (nSubString != -1)
							{
								nSubString = strOrigPath.IndexOf('\\');
								if (nSubString == -1)
								{
									break;
								}
								string strDir = strOrigPath.Substring(0, nSubString);
								if (!Directory.Exists(strSubDirectory + "\\" + strDir))
								{
									strSubDirectory = strSubDirectory + "\\" + strDir;
									DirectoryInfo di = Directory.CreateDirectory(strSubDirectory);
								}
								else
									strSubDirectory = strSubDirectory + "\\" + strDir;
								strOrigPath = strOrigPath.Remove(0, nSubString + 1);
							}
						}
						string oldFolderName = string.Empty;
						int nIndex = srcMboxFiles[n].ToString().LastIndexOf('\\');
						if (nIndex != -1)
						{
							oldFolderName = srcMboxFiles[n].ToString().Substring(0, nIndex);
							// An empty previous name only occurs before the first file, which
							// therefore gets index 1.
							if ((oldFolderName == szPreviousSubfolderName) || (szPreviousSubfolderName.Length == 0))
							{
								szFolderNameIndex++;
							}
							else
							{
								szFolderNameIndex = 1;
							}
							szPreviousSubfolderName = oldFolderName;
						}
						else
						{
							szFolderNameIndex = n;
						}
						// Passes cstOutputLotus; an exception here is counted in nFailed.
						ReadFolderStructure(szFolderNameIndex, ScriptComponent.OutputFormats.cstOutputLotus, null, strSubDirectory, srcMboxFiles[n].ToString(), "");


					}

					catch
					{
						nFailed++;
					}
				}
				string strMessageBox;
				// The same outcome order as the other routines: stopped, then failed count, then
				// complete.
				if (blStopProcess == true)
					strMessageBox = "The file conversion process has been abandoned.";
				else if (nFailed > 0)
					strMessageBox = nFailed + strFilesFailed;
				else
					strMessageBox = "File conversion process is complete. " + "Converted PDF files are successfully saved in the following folder:";
				strMessageBox = strMessageBox + "\n"  + txtDestination.Text.Trim();
				string Path = txtDestination.Text;
				// Path and the message are read before this call, keeping the same order as the
				// other routines.
				controlEnabledConvertUpload();
				DialogResult result = TopMostMessageBox.Show(strMessageBox, strMessageBoxCaption);
				if (blDemo)
				{
					strMessageBox = "This is a demo version, it converts only first 5 emails in each mail file";
					DialogResult result1 = TopMostMessageBox.Show(strMessageBox, strMessageBoxCaption);
				}

				// Explorer opens on the destination only when it exists; the
				// BuildExplorerStartInfo launch after it runs either way and its errors are
				// ignored.
				if (Directory.Exists(Path))
				{
					Process.Start("EXPLORER.EXE", Path);
				}
				try
				{
					Process.Start(BuildExplorerStartInfo(Path.Trim()));
				}
				catch
				{
				}


			}
			catch (Exception ex)
			{
				// Errors outside the per-file catch end here, after which no result box or
				// Explorer window appears.
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}
	}
}
