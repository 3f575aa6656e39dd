/*
 * Drives the main form the way a user would and checks what each conversion leaves behind. A test
 * builds a FormHarness, usually takes the source tree from MakeSource, picks a cmbSaveAs index and
 * a destination through Choose, and runs Convert. It then reads back the files, zip entries and
 * parsed messages, and the texts collected in Messages. The cmbSaveAs index chooses the kind of
 * output, so each test depends on its entry's position in that list; tests that need an entry past
 * the fourth build the harness with (true, true). The static helpers read archives back and limit
 * an environment variable to one action.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace QuadeRio.Tests
{
    /// <summary>
    /// One test for each job of the program, run through the form as Program builds it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Start of the success message. Tests match it with StartsWith because the full text goes
        /// on past it: RuleTests shows it ending with a newline and the destination path.
        /// </summary>
        static string Complete = "File conversion process is complete";

        /// <summary>
        /// Lists every entry's full name in archive order. ToArray runs before the using block
        /// ends, so the names are gathered while the archive is still open.
        /// </summary>
        static string[] ZipEntries(string path)
        {
            using (ZipArchive zip = ZipFile.OpenRead(path))
                return zip.Entries.Select(e => e.FullName).ToArray();
        }

        /// <summary>
        /// Reads one entry as text and opens the archive again on each call. GetEntry gives null
        /// for a name that is not there, and Open then throws, so callers only pass names taken
        /// from ZipEntries.
        /// </summary>
        static string ZipText(string path, string entry)
        {
            using (ZipArchive zip = ZipFile.OpenRead(path))
            using (StreamReader reader = new StreamReader(zip.GetEntry(entry).Open()))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Runs action with the variable set to value, and restores the old value in finally even
        /// when action throws or an assertion inside it fails. If the variable was unset, old is
        /// null, and setting null removes the variable again.
        /// </summary>
        static string WithEnvironment(string name, string value, Action action)
        {
            string old = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable(name, old);
            }
            // The returned value is just the value passed in; both callers ignore it.
            return value;
        }

        [Fact]
        public void StartShowsDemoEntriesPatternsAndDestination()
        {
            using (FormHarness h = new FormHarness())
            {
                // Four entries is also what EditionFlagsDecideConversionEntries expects when both
                // edition flags are false.
                Assert.Equal(4, h.Get<ComboBox>("cmbSaveAs").Items.Count);
                ComboxExtended.ImagedComboBox patterns = h.Get<ComboxExtended.ImagedComboBox>("cmbFileNameFormat");
                Assert.Equal(11, patterns.Items.Count);
                // Cast throws on any item that is not a ComboBoxItem, so counting through it shows
                // that all 11 items are of that type.
                Assert.Equal(11, patterns.Items.Cast<ComboxExtended.ComboBoxItem>().Count());
                // The patterns stay disabled until chkIsChoose is checked, as
                // FileNamePatternIsChosenWithTheCheckBox shows.
                Assert.False(patterns.Enabled);
                Assert.EndsWith("QuadeRio", h.Form.Text);
                // The default destination lies under the user's Desktop folder.
                Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), h.Get<TextBox>("txtDestination").Text);
                // Items are removed and cleared through the ImagedComboBox and counted through the
                // base ComboBox. This checks that both Items views change together.
                patterns.Items.RemoveAt(10);
                Assert.Equal(10, ((ComboBox)patterns).Items.Count);
                patterns.Items.Clear();
                Assert.Empty(((ComboBox)patterns).Items);
            }
        }

        [Fact]
        public void ChooseSourceCountsWinmailFilesOrReportsNone()
        {
            using (FormHarness h = new FormHarness())
            {
                // MakeSource builds three winmail files: two under Inbox and one under Sent, as
                // the output names in later tests show. SelectSourceFolder scans that tree and
                // reports the count on both labels.
                h.Call("SelectSourceFolder", h.MakeSource());
                Assert.Equal(3, h.Form.srcMboxFiles.Count);
                Assert.EndsWith("3", h.Get<Label>("lblFilesFound").Text);
                Assert.Contains("3)", h.Get<Label>("lblPercent").Text);
                // Choosing a folder with no files empties srcMboxFiles again. It also shows
                // strNoSourceFiles, the same text ReportAmountOfFiles sets for -1.
                string empty = Directory.CreateDirectory(Path.Combine(h.Root, "empty")).FullName;
                h.Call("SelectSourceFolder", empty);
                Assert.Empty(h.Form.srcMboxFiles);
                Assert.Equal(h.Get<string>("strNoSourceFiles"), h.Get<Label>("lblPercent").Text);
            }
        }

        [Fact]
        public void ChooseDestinationMakesDatedFolderOrAsksForAFile()
        {
            // Both flags are set so the list reaches entry 13, which a four-entry list would not
            // have.
            using (FormHarness h = new FormHarness(true, true))
            {
                // Entry 2 takes a folder. Browsing creates a new subfolder named Converted plus a
                // digit timestamp inside the chosen path and puts it in txtDestination.
                h.Get<ComboBox>("cmbSaveAs").SelectedIndex = 2;
                h.Get<FolderBrowserDialog>("folderBrowserDialog1").SelectedPath = h.Root;
                h.Get<Button>("btnBrowseDest").PerformClick();
                string dest = h.Get<TextBox>("txtDestination").Text;
                Assert.Matches(@"\\Converted \d{4}-\d\d-\d\d \d\d-\d\d-\d\d$", dest);
                Assert.StartsWith(h.Root, dest);
                Assert.True(Directory.Exists(dest));
                // Entry 13 takes a single file instead. Browsing therefore uses the save dialog
                // with the PDF filter and copies its FileName into the destination box.
                h.Get<ComboBox>("cmbSaveAs").SelectedIndex = 13;
                h.Get<Button>("btnBrowseDest").PerformClick();
                Assert.Equal("PDF Files (*.pdf)|*.pdf", h.Get<SaveFileDialog>("saveFileDialog1").Filter);
                Assert.Equal(h.Get<SaveFileDialog>("saveFileDialog1").FileName, h.Get<TextBox>("txtDestination").Text);
                // strCrDestClientType is private and is read by name; browsing for entry 13 leaves
                // it at this value.
                Assert.Equal("Document", h.Get<string>("strCrDestClientType"));
            }
        }

        [Fact]
        public void ConvertToPstStoresEveryMessageInItsFolder()
        {
            using (FormHarness h = new FormHarness())
            {
                string pst = Path.Combine(h.Root, "mail.pst");
                // Entry 0 writes one output file, so Choose gets a file path rather than a folder.
                h.Choose(h.MakeSource(), 0, pst);
                h.Convert();
                // The .pst written here opens as a zip archive whose .eml entries mirror the
                // source tree: two under src/Inbox/ and one under src/Sent/.
                string[] entries = ZipEntries(pst);
                Assert.Equal(2, entries.Count(e => e.StartsWith("src/Inbox/") && e.EndsWith(".eml")));
                Assert.Single(entries, e => e.StartsWith("src/Sent/") && e.EndsWith(".eml"));
                // ZipText reopens the archive for each entry until one contains the subject of the
                // first Inbox message.
                Assert.Contains(entries, e => ZipText(pst, e).Contains("Subject: Quarterly report"));
                Assert.Contains(h.Messages, m => m.StartsWith("The conversion is complete."));
            }
        }

        [Fact]
        public void ConvertToDocumentsWritesThemAndTheirZip()
        {
            using (FormHarness h = new FormHarness())
            {
                string dest = Path.Combine(h.Root, "out");
                h.Choose(h.MakeSource(), 1, dest);
                h.Convert();
                // Single throws unless exactly one file in dest matches the prefix, so a missing
                // or second archive fails the test.
                string zip = h.Files(dest, "NAME_PREFIX_PLACEHOLDER*").Single();
                string[] entries = ZipEntries(zip);
                // Entry names keep the bracketed codes exactly as the conversion writes them. Each
                // message gets one entry, and the attachment report.txt gets its own.
                Assert.Contains("PREFIX_PLACEHOLDERsrc/Inbox[16]1[15103]", entries);
                Assert.Contains("PREFIX_PLACEHOLDERsrc/Sent[16]3[15103]", entries);
                Assert.Contains("PREFIX_PLACEHOLDERsrc/Inbox[15080][16]report.txt", entries);
                // The converted documents also stay on disk under dest beside the archive, not
                // only inside it.
                Assert.Contains("Lunch", File.ReadAllText(Path.Combine(dest, "PREFIX_PLACEHOLDERsrc", "Inbox[16]2[15103]")));
                Assert.Contains(h.Messages, m => m.StartsWith(Complete));
            }
        }

        [Theory]
        [InlineData(2, "[14912]")]
        [InlineData(3, "[14912][14921]")]
        public void ConvertToEmlWritesOneMessageFilePerWinmail(int entry, string ending)
        {
            using (FormHarness h = new FormHarness())
            {
                string dest = Path.Combine(h.Root, "out");
                // Entries 2 and 3 differ only in the ending their file names get, which the two
                // data rows supply.
                h.Choose(h.MakeSource(), entry, dest);
                h.Convert();
                // Filtering on the ending counts only message files, so any other file under dest
                // is left out of the three.
                string[] eml = h.Files(dest).Where(f => f.EndsWith(ending)).ToArray();
                Assert.Equal(3, eml.Length);
                // Parsing the first Inbox message back with MimeKit checks that its subject and
                // its one attachment survived. Single throws if the attachment count is not one.
                MimeKit.MimeMessage report = MimeKit.MimeMessage.Load(Path.Combine(dest, "src", "Inbox[16]1" + ending));
                Assert.Equal("Quarterly report", report.Subject);
                Assert.Equal("report.txt", report.Attachments.Single().ContentDisposition.FileName);
                Assert.Contains(h.Messages, m => m.StartsWith(Complete));
            }
        }

        [Fact]
        public void ConvertToPdfRendersEachMessage()
        {
            using (FormHarness h = new FormHarness(true, true))
            {
                string dest = Path.Combine(h.Root, "out");
                h.Choose(h.MakeSource(), 4, dest);
                h.Convert();
                string pdf = Path.Combine(dest, "src", "Inbox[16]2[14924]");
                // The file must begin with the PDF header, and reading it as text is enough to
                // check that prefix.
                Assert.StartsWith("%PDF", File.ReadAllText(pdf));
                Assert.True(File.Exists(Path.Combine(dest, "src", "Sent[16]3[14924]")));
                Assert.Contains(h.Messages, m => m.StartsWith(Complete));
                // A file that is no winmail.dat is reported, not shown as converted.
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(h.Root, "src", "Junk")).FullName, "0.dat"), "not TNEF");
                // The source is the same tree MakeSource built, now with the Junk folder added. A
                // fresh destination keeps this run's output apart from the first run's.
                h.Choose(Path.Combine(h.Root, "src"), 4, Path.Combine(h.Root, "out2"));
                h.Convert();
                Assert.Contains(h.Messages, m => m.StartsWith("1 file(s) could not be converted."));
            }
        }

        [Fact]
        public void ConvertToMboxWritesOneMailboxPerFolder()
        {
            using (FormHarness h = new FormHarness(true, true))
            {
                string dest = Path.Combine(h.Root, "out");
                h.Choose(h.MakeSource(), 5, dest);
                h.Convert();
                // In an mbox file each message starts with a line beginning "From ", so counting
                // those lines counts messages: two for the Inbox mailbox.
                string[] inbox = File.ReadAllLines(Path.Combine(dest, "src", "Inbox[16]Inbox[14455]"));
                Assert.Equal(2, inbox.Count(l => l.StartsWith("From ")));
                Assert.Contains("Subject: Re: Lunch", File.ReadAllText(Path.Combine(dest, "src", "Sent[16]Sent[14455]")));
            }
        }

        [Fact]
        public void ConvertToHtmlAndMht()
        {
            using (FormHarness h = new FormHarness(true, true))
            {
                string dest = Path.Combine(h.Root, "html");
                // Entry 6 writes HTML, and the body text must appear in the first Inbox message's
                // file.
                h.Choose(h.MakeSource(), 6, dest);
                h.Convert();
                Assert.Contains("Report attached.", File.ReadAllText(Path.Combine(dest, "src", "Inbox[16]1[14502]")));
                dest = Path.Combine(h.Root, "mht");
                h.Choose(h.MakeSource(), 7, dest);
                h.Convert();
                // The MHT output parses as a MIME message whose root part is multipart/related and
                // whose HTML body holds the message text.
                MimeKit.MimeMessage mht = MimeKit.MimeMessage.Load(Path.Combine(dest, "src", "Inbox[16]1[14484]"));
                Assert.Equal("multipart/related", mht.Body.ContentType.MimeType);
                Assert.Contains("Report attached.", mht.HtmlBody);
                // A non-TNEF 4.dat placed directly in Sent must show up as one failed file in the
                // next run, which writes to its own folder, mht2.
                File.WriteAllText(Path.Combine(h.Root, "src", "Sent", "4.dat"), "not TNEF");
                h.Choose(Path.Combine(h.Root, "src"), 7, Path.Combine(h.Root, "mht2"));
                h.Convert();
                Assert.Contains(h.Messages, m => m.StartsWith("1 file(s) could not be converted."));
            }
        }

        [Fact]
        public void ConvertToWordStopsAtTheLicenceAndConvertsBehindIt()
        {
            using (FormHarness h = new FormHarness(true, true))
            {
                string dest = Path.Combine(h.Root, "out");
                string src = h.MakeSource();
                h.Choose(src, 8, dest);
                // With the component the form starts with, entry 8 stops at the licence error and
                // nothing is written under dest.
                h.Convert();
                Assert.Contains("ERROR(Invalid License)", h.Messages);
                Assert.Empty(h.Files(dest));
                // Replacing the private useOffice1 field with a new SautinSoft.UseOffice lets the
                // same conversions run.
                h.Set("useOffice1", new SautinSoft.UseOffice());
                // First throws if no source file ends in 1.dat. That file is the first Inbox
                // message, whose body holds the report text.
                string winmail = h.Form.srcMboxFiles.Cast<string>().First(f => f.EndsWith("1.dat"));
                // ReadFolderStructure is called for that single file with types 7 and 8, without
                // the worker. As the paths read below show, the outputs are named by appending to
                // the dest string.
                h.Form.ReadFolderStructure(1, 7, null, dest, winmail, "");
                h.Form.ReadFolderStructure(1, 8, null, dest, winmail, "");
                Assert.Contains("Report attached.", File.ReadAllText(dest + "[16]1[15112]"));
                Assert.Contains("Report attached.", File.ReadAllText(dest + "[16]1[15121]"));
            }
        }

        [Fact]
        public void ConvertToTemplateExportFillsTheTemplate()
        {
            using (FormHarness h = new FormHarness(true, true))
            {
                string dest = Path.Combine(h.Root, "out");
                h.Choose(h.MakeSource(), 9, dest);
                h.Convert();
                // Of the files whose names contain [15318], exactly one must hold the first Inbox
                // message's subject; Single fails on none or several.
                string export = h.Files(dest, "*[15318]*").Select(File.ReadAllText).Single(t => t.Contains("Quarterly report"));
                // The markers and values appear as ExportMessageToFile writes them.
                // TemplateExportFillsEveryMarker checks the full set for one message.
                Assert.Contains("<title>\u29C9Quarterly report</title>", export);
                Assert.Contains("<content-location>>report.txt>", export);
                Assert.Contains("<meeting_location>\u29C92021-3-5 9:7:3</meeting_location>", export);
                // The attachment is saved, with its content unchanged, under a subfolder with that
                // one-character name inside the mirrored Inbox folder.
                Assert.Equal("ABC", File.ReadAllText(Path.Combine(dest, "src", "Inbox", "\u264F", "report.txt")));
                // Without its template no export is written, and the run says so.
                h.Form.strInstallationPath = Directory.CreateDirectory(Path.Combine(h.Root, "empty")).FullName;
                h.Choose(Path.Combine(h.Root, "src"), 9, Path.Combine(h.Root, "out2"));
                h.Convert();
                Assert.Contains(h.Messages, m => m.StartsWith("3 file(s) could not be converted."));
            }
        }

        [Fact]
        public void ConvertToNotesDatabaseSavesEveryDocument()
        {
            using (FormHarness h = new FormHarness(true, true))
            {
                string dest = Path.Combine(h.Root, "out");
                h.Choose(h.MakeSource(), 10, dest);
                h.Convert();
                // Entry 10 writes to dest plus .nsf. The result opens as a zip holding one
                // items.txt per message, the message text and the report.txt attachment.
                string nsf = dest + ".nsf";
                Assert.Equal(3, ZipEntries(nsf).Count(e => e.EndsWith("items.txt")));
                Assert.Contains(ZipEntries(nsf), e => ZipText(nsf, e).Contains("Quarterly report"));
                Assert.Contains(ZipEntries(nsf), e => e.EndsWith("report.txt"));
            }
        }

        [Fact]
        public void ConvertToMboxPerFolderWritesAMailboxForEachFolder()
        {
            using (FormHarness h = new FormHarness(true, true))
            {
                // inbox is the Inbox mailbox path that entry 11 writes for this source.
                string dest = Path.Combine(h.Root, "out"), src = h.MakeSource(), inbox = Path.Combine(dest, "src.pst[16]Inbox.pst");
                // The second run finds the folders of the first and must still open a mailbox.
                for (int run = 0; run < 2; run++)
                {
                    h.Choose(src, 11, dest);
                    h.Convert();
                    // Two "From " lines means both Inbox messages, each written once.
                    Assert.Equal(2, File.ReadAllLines(inbox).Count(l => l.StartsWith("From ")));
                    Assert.Single(File.ReadAllLines(Path.Combine(dest, "src.pst[16]Sent.pst")), l => l.StartsWith("From "));
                    // Deleting only the Inbox mailbox makes the second run create it again. Sent
                    // is kept, yet it must still hold exactly one message after that run, so its
                    // mailbox is rewritten rather than appended to.
                    File.Delete(inbox);
                }
            }
        }

        [Fact]
        public void ConvertToOffice365UploadsIntoANewFolder()
        {
            using (FormHarness h = new FormHarness(true, true))
            {
                string mailbox = Path.Combine(h.Root, "mailbox");
                // QUADERIO_MAILBOX_DIR points under Root during the run. The uploaded messages are
                // found there as .eml files after the variable is restored.
                WithEnvironment("QUADERIO_MAILBOX_DIR", mailbox, () =>
                {
                    // Entry 12 needs no destination path, only the login fields, which are filled
                    // before Convert.
                    h.Choose(h.MakeSource(), 12, null);
                    h.Get<TextBox>("user365EmailTb").Text = "me@example.com";
                    h.Get<TextBox>("user365PassTb").Text = "secret";
                    h.Convert();
                });
                string[] eml = h.Files(mailbox, "*.eml");
                Assert.Equal(3, eml.Length);
                // Files returns paths with forward slashes. The uploads sit in a folder whose name
                // joins the source folder, a bracketed code and Inbox, as given here.
                Assert.Contains(eml, f => f.Contains("/src[12022]Inbox/"));
                Assert.Contains(h.Messages, m => m.Contains("uploaded to the Office 365 folder"));
            }
        }

        [Fact]
        public void ConvertToTarGzStagesTheFilesAndStopsAtTheTrialUnlock()
        {
            using (FormHarness h = new FormHarness(true, true))
            {
                string dest = Path.Combine(h.Root, "out");
                h.Choose(h.MakeSource(), 14, dest);
                h.Convert();
                // Entry 14 first stages all three converted files under an output subfolder of
                // dest.
                Assert.Equal(3, h.Files(Path.Combine(dest, "output")).Length);
                // The staged file carries a fixed last-write date instead of the time of the run.
                Assert.Equal(new DateTime(2021, 3, 6), File.GetLastWriteTime(Path.Combine(dest, "output", "src", "Inbox[16]2[14912]")).Date);
                // No archive appears in dest itself; the run ends with the could-not-be-written
                // message instead.
                Assert.Empty(Directory.GetFiles(dest));
                Assert.Contains(h.Messages, m => m.StartsWith("The tar.gz archive could not be written."));
            }
        }

        [Fact]
        public void ConvertToOutlookFolderWritesMsgFilesOrSaysItIsMissing()
        {
            using (FormHarness h = new FormHarness(true, true))
            {
                string config = Path.Combine(h.Root, "config");
                // While XDG_CONFIG_HOME points under Root, the check finds no data file at first
                // and then finds the one created below.
                WithEnvironment("XDG_CONFIG_HOME", config, () =>
                {
                    // Just choosing entry 15 reports the missing data file; no Convert is needed.
                    h.Choose(h.MakeSource(), 15, null);
                    Assert.Contains("Sorry, PST File is not found.", h.Messages);
                    // Outlook keeps its own data file there.
                    File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(config, "Microsoft", "Outlook", "Outlook Files")).FullName, "Outlook.pst"), "");
                    // Selecting 0 and then 15 makes a real index change, because setting the same
                    // SelectedIndex does not raise SelectedIndexChanged. The check therefore runs
                    // again and now finds the file.
                    h.Get<ComboBox>("cmbSaveAs").SelectedIndex = 0;
                    h.Get<ComboBox>("cmbSaveAs").SelectedIndex = 15;
                    h.Convert();
                });
                // The three .msg results land under config, and the Sent one is read back with
                // MsgReader to check its subject.
                string[] msg = h.Files(config, "*[14475]");
                Assert.Equal(3, msg.Length);
                using (MsgReader.Outlook.Storage.Message read = new MsgReader.Outlook.Storage.Message(msg.Single(f => f.EndsWith("Sent[16]3[14475]"))))
                    Assert.Equal("Re: Lunch", read.Subject);
            }
        }

        [Theory]
        [InlineData(DialogResult.Yes)]
        [InlineData(DialogResult.No)]
        public void StopAsksAndYesStopsBetweenFiles(DialogResult answer)
        {
            using (FormHarness h = new FormHarness(true, true))
            {
                string dest = Path.Combine(h.Root, "out");
                h.Choose(h.MakeSource(), 2, dest);
                // Every question the form asks during this test gets the given answer.
                h.Answer = text => answer;
                // The click starts the run, and the stop question asserted below is raised while
                // the run is under way.
                h.Get<Button>("btnConvert").PerformClick();
                h.Convert();
                Assert.Contains("Are you sure you want to Stop Converting?", h.Messages);
                int written = h.Files(dest).Length;
                // Yes must stop between files and leave fewer than three, while No lets all three
                // be written.
                if (answer == DialogResult.Yes)
                {
                    Assert.True(written < 3);
                    Assert.Contains(h.Messages, m => m.StartsWith("The file conversion process has been abandoned."));
                }
                else
                {
                    Assert.Equal(3, written);
                    Assert.Contains(h.Messages, m => m.StartsWith(Complete));
                }
                // In both cases the button returns to Convert, ready for a new run.
                Assert.Equal("Convert", h.Get<Button>("btnConvert").Text);
            }
        }

        [Fact]
        public void FileNamePatternIsChosenWithTheCheckBox()
        {
            using (FormHarness h = new FormHarness())
            {
                string dest = Path.Combine(h.Root, "out");
                h.Choose(h.MakeSource(), 2, dest);
                ComboxExtended.ImagedComboBox patterns = h.Get<ComboxExtended.ImagedComboBox>("cmbFileNameFormat");
                // Checking chkIsChoose enables the list. Pattern 1 names files by subject, then
                // day, month and year, as FileNamePatternsFollowTheChosenFormat shows in detail.
                h.Get<CheckBox>("chkIsChoose").Checked = true;
                Assert.True(patterns.Enabled);
                patterns.SelectedIndex = 1;
                h.Convert();
                Assert.True(File.Exists(Path.Combine(dest, "src", "Inbox[16]Quarterly report[7711]5[7714]3[7714]2021[14912]")));
                h.Get<CheckBox>("chkIsChoose").Checked = false;
                Assert.False(patterns.Enabled);
            }
        }

        [Fact]
        public void ClosingAsksAndNoKeepsTheWindow()
        {
            using (FormHarness h = new FormHarness())
            {
                // No cancels the close and the window stays visible; Yes then lets it close.
                h.Answer = text => DialogResult.No;
                h.Form.Close();
                Assert.True(h.Form.Visible);
                h.Answer = text => DialogResult.Yes;
                h.Form.Close();
                Assert.True(h.Form.IsDisposed || !h.Form.Visible);
                // The question must have been asked both times, not only once.
                Assert.Equal(2, h.Messages.Count(m => m == "Are you sure you want to stop?"));
            }
        }

        [Fact]
        public void ConvertRefusesWithoutSourceDestinationOrOffice365Login()
        {
            using (FormHarness h = new FormHarness(true, true))
            {
                // With nothing chosen, Convert refuses before starting.
                h.Get<Button>("btnConvert").PerformClick();
                Assert.Contains(h.Messages, m => m.StartsWith("There are no files or directory chosen to Convert."));
                // A destination of a single space counts as empty.
                h.Choose(h.MakeSource(), 2, " ");
                h.Get<Button>("btnConvert").PerformClick();
                Assert.Contains("Destination File is Empty", h.Messages);
                // The No answer applies to every question from here on.
                h.Answer = text => DialogResult.No;
                h.Choose(h.MakeSource(), 12, null);
                h.Convert();
                Assert.Contains("Please input your Microsoft 365 login email and password to procceed", h.Messages);
                // The other start handler has no worker for this entry: it starts nothing and locks nothing.
                h.Choose(h.MakeSource(), 11, Path.Combine(h.Root, "out"));
                // btnStart_Click is called by name with a null sender, after straction is set to
                // the converting text. It must leave the button text alone and show nothing that
                // mentions an exception.
                h.Set("straction", h.Get<string>("strConverting"));
                h.Call("btnStart_Click", null, EventArgs.Empty);
                Assert.Equal("Convert", h.Get<Button>("btnConvert").Text);
                Assert.DoesNotContain(h.Messages, m => m.Contains("Exception"));
            }
        }

        [Fact]
        public void Office365LinkShowsAndHidesItsPanel()
        {
            using (FormHarness h = new FormHarness())
            {
                LinkLabel link = h.Get<LinkLabel>("lnklbl_365Option");
                Panel panel = h.Get<Panel>("pnl365Option");
                // Each click flips the panel: the first shows it and the second hides it again.
                h.Call("lnklbl_365Option_Click", link, EventArgs.Empty);
                Assert.True(panel.Visible);
                h.Call("lnklbl_365Option_Click", link, EventArgs.Empty);
                Assert.False(panel.Visible);
            }
        }

        [Fact]
        public void GetBytesXorsEveryByte()
        {
            using (FormHarness h = new FormHarness())
            {
                // Each byte is XORed with the key: 0x41 ^ 0x20 = 0x61, 0x00 ^ 0x20 = 0x20, 0xFF ^
                // 0x20 = 0xDF.
                byte[] once = h.Form.GetBytes(new byte[] { 0x41, 0x00, 0xFF }, 0x20);
                Assert.Equal(new byte[] { 0x61, 0x20, 0xDF }, once);
                // XOR with the same key again gives the input back, and an empty array gives an
                // empty result.
                Assert.Equal(new byte[] { 0x41, 0x00, 0xFF }, h.Form.GetBytes(once, 0x20));
                Assert.Empty(h.Form.GetBytes(new byte[0], 7));
            }
        }
    }
}
