/*
 * Tests single rules of the main form by calling its members by name through the harness instead
 * of through a whole run. The rules cover how each file name pattern builds a name, the exact byte
 * layout the zip writer produces, and how the EML worker numbers and mirrors folders. They also
 * cover what the template export fills in, how the edition flags trim the save-as list, and how
 * progress and status codes set label texts. The two helpers turn a MapiMessage loaded from TNEF
 * into a MailMessage and switch forward slashes to backslashes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Mapi;
using QuadeRio.WMC;
using Xunit;

namespace QuadeRio.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Converts with default MailConversionOptions, giving the MailMessage that
        /// GetOutputFileName and ExportMessageToFile take alongside the MapiMessage.
        /// </summary>
        static Aspose.Email.MailMessage Mail(MapiMessage mapi)
        {
            return mapi.ToMailMessage(new MailConversionOptions());
        }

        /// <summary>
        /// Paths handed to the form, or split on '\\' in these tests, are first put in backslash
        /// form.
        /// </summary>
        static string Back(string path)
        {
            return path.Replace('/', '\\');
        }

        [Fact]
        public void FileNamePatternsFollowTheChosenFormat()
        {
            using (FormHarness h = new FormHarness())
            {
                // Sent/3.dat is the source passed to every pattern except the two format-0 cases,
                // which use made-up paths.
                string dat = Path.Combine(h.MakeSource(), "Sent", "3.dat");
                Aspose.Email.MailMessage m = Mail(MapiMessage.LoadFromTnef(dat));
                // The subject holds every character Windows forbids in file names, plus a tab and
                // a newline. Each of them becomes '_', which gives S.
                m.Subject = "a:b*c?d>e<f|g\"h\\i/j\tk\nl";
                m.Date = new DateTime(2021, 3, 5, 9, 7, 3);
                const string S = "a_b_c_d_e_f_g_h_i_j_k_l", F = "alice@example.com";
                // name sets the private pattern number and calls GetOutputFileName with the
                // message, the number 7 and a source path. Pattern 10 returns that 7 as it stands.
                Func<int, string, string> name = (format, source) =>
                {
                    h.Set("intFileNameFormat", format);
                    return (string)h.Call("GetOutputFileName", m, 7, source);
                };
                // Pattern 0 takes the source file name without its last extension, so
                // C:\\in\\a.b.eml gives a.b. A bare file name with no folder gives an empty
                // string.
                Assert.Equal("a.b", name(0, "C:\\in\\a.b.eml"));
                Assert.Equal("", name(0, "a.b.eml"));
                // Patterns 1 to 9 join the subject, sender and date fields in different orders,
                // using the bracketed separators as written. The date fields carry no leading
                // zeros.
                Assert.Equal(S + "[7711]5[7714]3[7714]2021", name(1, dat));
                Assert.Equal(F + "[7711]" + S + "[7711]2021[7714]3[7714]5", name(2, dat));
                Assert.Equal(F + "[7711]" + S + "[7711]5[7714]3[7714]2021", name(3, dat));
                Assert.Equal("5[7714]3[7714]2021[7711]" + F + "[7711]" + S, name(4, dat));
                Assert.Equal("2021[7714]3[7714]5[5738]9[7711]7[7711]3[7711]" + F + "[7711]" + S, name(5, dat));
                // Pattern 6 ends with hour and minute run together with no separator: 9 and 7 give
                // 97, and later 19 and 7 give 197.
                Assert.Equal("2021[7714]3[7714]5[7714]97", name(6, dat));
                Assert.Equal(F + "[7711]2021[7714]3[7714]5[7714]97", name(7, dat));
                Assert.Equal("3[7714]5[7714]2021[7711]" + S + "[7711]" + F, name(8, dat));
                Assert.Equal("2021[7714]3[7714]5[7711]" + F + "[7711]" + S, name(9, dat));
                Assert.Equal("7", name(10, dat));
                // A pattern number past 10 yields an empty name.
                Assert.Equal("", name(11, dat));
                m.Date = new DateTime(2021, 11, 25, 19, 7, 3);
                Assert.Equal("2021[7714]11[7714]25[7714]197", name(6, dat));
                // A null subject leaves its field empty, so the name starts with the separator.
                m.Subject = null;
                Assert.Equal("[7711]25[7714]11[7714]2021", name(1, dat));
                // The first Inbox message has a sender with a display name. The angle brackets
                // around its address turn into '_' like the other forbidden characters.
                m = Mail(MapiMessage.LoadFromTnef(Path.Combine(h.Root, "src", "Inbox", "1.dat")));
                Assert.StartsWith("Alice Sender _alice@example.com_[7711]Quarterly report[7711]", name(2, dat));
            }
        }

        [Fact]
        public void ZipHasZip64LayoutAndZipCrc()
        {
            using (FormHarness h = new FormHarness())
            {
                string dir = Path.Combine(h.Root, "zipsrc");
                Directory.CreateDirectory(Path.Combine(dir, "sub"));
                // The 256 bytes run from 255 down to 0 and cover every byte value, so a stored
                // copy can be compared exactly.
                byte[] binary = Enumerable.Range(0, 256).Select(i => (byte)(255 - i)).ToArray();
                // 123456789 is the standard CRC-32 check input, whose checksum 0xCBF43926 is
                // asserted below.
                File.WriteAllText(Path.Combine(dir, "sub", "a.txt"), "123456789");
                // A hidden folder still is a folder, and a UTF-8 name is counted in bytes.
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, ".d\u00E9")).FullName, "\u00DF.txt"), "x");
                File.WriteAllBytes(Path.Combine(dir, "top.bin"), binary);
                string zip = Path.Combine(h.Root, "out.zip");
                h.Call("CreateZipFile", dir, zip);

                byte[] z = File.ReadAllBytes(zip);
                var contents = new Dictionary<string, byte[]>();
                int p = 0;
                // Walks the local file headers from the start of the file for as long as each
                // begins with the signature 0x04034b50.
                while (BitConverter.ToUInt32(z, p) == 0x04034b50)
                {
                    // The name length and extra field length sit at offsets 26 and 28 of the
                    // 30-byte local header.
                    int n = BitConverter.ToUInt16(z, p + 26), x = BitConverter.ToUInt16(z, p + 28);
                    // A compressed size of 0xFFFFFFFF means the real sizes are in the Zip64 extra
                    // field. That field must come first among the extra fields, with header id 1.
                    Assert.Equal(0xFFFFFFFFu, BitConverter.ToUInt32(z, p + 22));
                    Assert.Equal(1, BitConverter.ToUInt16(z, p + 30 + n));
                    string entry = Encoding.UTF8.GetString(z, p + 30, n);
                    // After the extra field's 4-byte id and length, the first 8-byte value is the
                    // uncompressed size. The data is then read as that many bytes right after the
                    // extra field, so entries must be stored without compression.
                    int size = (int)BitConverter.ToInt64(z, p + 30 + n + 4);
                    byte[] data = z.Skip(p + 30 + n + x).Take(size).ToArray();
                    // The CRC-32 at offset 14 must match the value CRC32.Crc32 computes over the
                    // stored bytes.
                    Assert.Equal(CRC32.Crc32(data), BitConverter.ToUInt32(z, p + 14));
                    if (entry == "sub/a.txt")
                        Assert.Equal(0xCBF43926u, BitConverter.ToUInt32(z, p + 14));
                    contents[entry] = data;
                    // The next header follows right after the data, so no data descriptor may sit
                    // between entries.
                    p += 30 + n + x + size;
                }
                // Folders, including the hidden one, get their own entries ending in '/', and the
                // UTF-8 names must read back exactly.
                Assert.Equal(new[] { ".d\u00E9/", ".d\u00E9/\u00DF.txt", "sub/", "sub/a.txt", "top.bin" }, contents.Keys.OrderBy(k => k, StringComparer.Ordinal));
                // A folder entry holds no data.
                Assert.Empty(contents["sub/"]);
                Assert.Equal(binary, contents["top.bin"]);
                // The central directory must begin where the local entries end.
                Assert.Equal(0x02014b50u, BitConverter.ToUInt32(z, p));
                // The 22-byte end of central directory record closes the file, and the 20-byte
                // Zip64 locator sits just before it.
                Assert.Equal(0x06054b50u, BitConverter.ToUInt32(z, z.Length - 22));
                Assert.Equal(0x07064b50u, BitConverter.ToUInt32(z, z.Length - 42));
                // At offset 8, the locator holds the position where the Zip64 end of central
                // directory record starts.
                int end64 = (int)BitConverter.ToInt64(z, z.Length - 42 + 8);
                Assert.Equal(0x06064b50u, BitConverter.ToUInt32(z, end64));
                // That record gives its own size as 44 and the entry count as five. It gives the
                // central directory's size as the gap from p to the record, and its start offset
                // as p.
                Assert.Equal(44L, BitConverter.ToInt64(z, end64 + 4));
                Assert.Equal(5L, BitConverter.ToInt64(z, end64 + 32));
                Assert.Equal((long)(end64 - p), BitConverter.ToInt64(z, end64 + 40));
                Assert.Equal((long)p, BitConverter.ToInt64(z, end64 + 48));

                // The framework's ZipArchive must also read the archive and return the text entry
                // intact.
                using (var archive = new ZipArchive(File.OpenRead(zip), ZipArchiveMode.Read))
                using (var reader = new StreamReader(archive.GetEntry("sub/a.txt").Open()))
                    Assert.Equal("123456789", reader.ReadToEnd());

                // A file that cannot be read fails the archive: none is left, and the error is shown.
                using (new FileStream(Path.Combine(dir, "top.bin"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    h.Call("CreateZipFile", dir, zip);
                // The lock is released when the using block ends, so this check sees what the
                // failed call left behind.
                Assert.False(File.Exists(zip));
                Assert.NotEmpty(h.Messages);
            }
        }

        /// <summary>
        /// Scans source, then replaces the found list with three backslash paths in a fixed order
        /// so that numbering does not depend on scan order. When fixedSource is false,
        /// strFixedSourceDirectory is cleared and the root must come from each file. The worker
        /// runs for entry 2 with pattern 10, and the written files come back as paths relative to
        /// dest, sorted ordinally.
        /// </summary>
        static string[] RunEmlWorker(FormHarness h, string source, string dest, bool fixedSource)
        {
            h.Call("SelectSourceFolder", source);
            h.Form.srcMboxFiles.Clear();
            foreach (string file in new[] { "Inbox\\1.dat", "Inbox\\2.dat", "Sent\\3.dat" })
                h.Form.srcMboxFiles.Add(Back(source) + "\\" + file);
            if (!fixedSource)
                h.Set("strFixedSourceDirectory", "");
            h.Get<TextBox>("txtDestination").Text = dest;
            h.Set("nSelectedIndex", 2);
            h.Set("intFileNameFormat", 10);
            h.Call("BrowseFilesReadFolderStructureEml");
            // Substring drops dest and the separator after it.
            return h.Files(dest).Select(f => f.Substring(dest.Length + 1)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void EmlWorkerNumbersPerFolderUnderMirroredSource()
        {
            using (FormHarness h = new FormHarness())
            {
                string dest = Path.Combine(h.Root, "out");
                // Sent/3.dat comes out as number 1, so numbering restarts in each folder, and the
                // output mirrors src with its subfolders.
                Assert.Equal(new[] { "src/Inbox[16]1[14912]", "src/Inbox[16]2[14912]", "src/Sent[16]1[14912]" }, RunEmlWorker(h, h.MakeSource(), dest, true));
                Assert.True(Directory.Exists(Path.Combine(dest, "src", "Inbox")) && Directory.Exists(Path.Combine(dest, "src", "Sent")));
                Assert.Contains("Subject: Quarterly report", File.ReadAllText(Path.Combine(dest, "src", "Inbox[16]1[14912]")));
                Assert.Contains("Subject: Lunch", File.ReadAllText(Path.Combine(dest, "src", "Inbox[16]2[14912]")));
                Assert.Contains("Subject: Re: Lunch", File.ReadAllText(Path.Combine(dest, "src", "Sent[16]1[14912]")));
                // The completion message ends with a newline and the destination path.
                Assert.Contains(h.Messages, m => m.StartsWith("File conversion process is complete") && m.EndsWith("\n" + dest));
            }
        }

        [Fact]
        public void EmptySourceFolderTakesRootFromEachFile()
        {
            using (FormHarness h = new FormHarness())
            {
                string source = h.MakeSource(), dest = Path.Combine(h.Root, "out");
                // root is the path up to the first backslash at or after index 3, so for
                // C:\\a\\b\\src it is C:\\a. mirror is root's last part plus the rest of the path,
                // here a/b/src, which is the folder tree rebuilt under dest.
                string back = Back(source), root = back.Substring(0, back.IndexOf('\\', 3));
                string mirror = (root.Substring(root.LastIndexOf('\\') + 1) + back.Substring(root.Length)).Replace('\\', '/');
                Assert.Equal(new[] { mirror + "/Inbox[16]1[14912]", mirror + "/Inbox[16]2[14912]", mirror + "/Sent[16]1[14912]" }, RunEmlWorker(h, source, dest, false));
                // The worker also stores that root in strSourceDirectory.
                Assert.Equal(root, h.Form.strSourceDirectory);
            }
        }

        [Fact]
        public void TemplateExportFillsEveryMarker()
        {
            using (FormHarness h = new FormHarness())
            {
                string src = h.MakeSource(), outHtml = Path.Combine(h.Root, "html"), outText = Path.Combine(h.Root, "text");
                Directory.CreateDirectory(outHtml);
                Directory.CreateDirectory(outText);
                // Each export gets its own destination folder, both in txtDestination and as the
                // last argument, and the attachment subfolder appears under it.
                h.Get<TextBox>("txtDestination").Text = outHtml;
                MapiMessage mapi = MapiMessage.LoadFromTnef(Path.Combine(src, "Inbox", "1.dat"));
                h.Call("ExportMessageToFile", Mail(mapi), mapi, Path.Combine(outHtml, "m.xml"), outHtml);
                string x = File.ReadAllText(Path.Combine(outHtml, "m.xml"));
                // The date is formatted as yyyy-M-d H:m:s with no leading zeros, and that same
                // text fills three elements below.
                string date = "\u29C9" + mapi.DeliveryTime.ToString("yyyy-M-d H:m:s");
                Assert.Contains("<title>\u29C9Quarterly report</title>", x);
                // Each recipient becomes a mailbox block, all of them inside one element, followed
                // by the character given here.
                Assert.Contains("<from\n<mailbox>\n  <name>alice@example.com>\n  <email>alice>\n</mailbox></from>", x);
                Assert.Contains("<to\n<mailbox>\n  <name>bob@example.com>\n  <email>bob>\n</mailbox><mailbox>\n  <name>carol@example.com>\n  <email>carol>\n</mailbox>\u2606", x);
                Assert.Contains("<meeting_location>" + date + "</meeting_location>", x);
                Assert.Contains("<replyto>" + date + "</replyto>", x);
                Assert.Contains("<importance>" + date + "</importance>", x);
                // The HTML body is embedded with every '<' and '>' replaced by the two characters
                // given here, as the paragraph check that follows shows.
                Assert.Contains("\u24E7\u29C9" + mapi.BodyHtml.Replace('<', '\u20E9').Replace('>', '\u20E8') + "\u24E6", x);
                Assert.Contains("\u20E9p\u20E8Report attached.\u20E9/p\u20E8", x);
                Assert.Contains("\u24C5\u24C7\u24C6", x);
                // The attachment block gives a type taken from the file extension, a length of 3
                // and an embedded-data path into the one-character subfolder.
                Assert.Contains("\u225A\u29C9<attachment>\n  <mime-type>>txt>\nlength=>3>\n", x);
                Assert.Contains("  <content-location>>report.txt>\n  <embedded-data>>\u264F\u237Freport.txt>\n</attachment>\u24CE\u25B8", x);
                Assert.Equal("ABC", File.ReadAllText(Path.Combine(outHtml, "\u264F", "report.txt")));

                h.Get<TextBox>("txtDestination").Text = outText;
                // The second Inbox message has no HTML body and no attachment. Its HTML markers
                // enclose nothing, no attachment element is written and no attachment subfolder is
                // created.
                mapi = MapiMessage.LoadFromTnef(Path.Combine(src, "Inbox", "2.dat"));
                h.Call("ExportMessageToFile", Mail(mapi), mapi, Path.Combine(outText, "m.xml"), outText);
                x = File.ReadAllText(Path.Combine(outText, "m.xml"));
                Assert.Contains("<title>\u29C9Lunch</title>", x);
                Assert.Contains("\u25B8\u29C9See you at noon.<to\n<mailbox>\n  <name>alice@example.com>", x);
                Assert.Contains("\u24E7\u24E6", x);
                Assert.Contains("\u24C5\u24C6", x);
                Assert.DoesNotContain("<attachment>", x);
                Assert.False(Directory.Exists(Path.Combine(outText, "\u264F")));
            }
        }

        [Fact]
        public void EditionFlagsDecideConversionEntries()
        {
            string[] all;
            // A form built directly, without the harness, holds all 16 entries, and they give the
            // reference order.
            using (frmMainControl bare = new frmMainControl())
                all = ((ComboBox)typeof(frmMainControl).GetField("cmbSaveAs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bare))
                    .Items.Cast<object>().Select(i => i.ToString()).ToArray();
            Assert.Equal(16, all.Length);
            // Each flag pair keeps a prefix of that list, in the same order: 4, 12 or all 16
            // entries.
            foreach (var (pro, enterprise, keep) in new[] { (false, false, 4), (true, false, 12), (true, true, 16) })
            {
                using (FormHarness h = new FormHarness(pro, enterprise))
                {
                    ComboBox list = h.Get<ComboBox>("cmbSaveAs");
                    Assert.Equal(all.Take(keep), list.Items.Cast<object>().Select(i => i.ToString()));
                    Assert.False(h.Get<Button>("btnStop").Visible);
                    // Only the full list goes on to check that clearing blDemo and calling
                    // UserDetails makes the stop button visible.
                    if (keep < 16)
                        continue;
                    h.Form.blDemo = false;
                    h.Call("UserDetails");
                    Assert.True(h.Get<Button>("btnStop").Visible);
                }
            }
        }

        [Fact]
        public void ProgressAndStatusCodesSetTheirTexts()
        {
            using (FormHarness h = new FormHarness())
            {
                Label percent = h.Get<Label>("lblPercent"), status = h.Get<Label>("lblStatus"), process = h.Get<Label>("lblProcess");
                // Negative and small codes select fixed texts: -1 for no files, 0 for scanning, 1
                // for scanned.
                h.Call("ReportAmountOfFiles", -1);
                Assert.Equal(h.Get<string>("strNoSourceFiles"), percent.Text);
                h.Call("ReportAmountOfFiles", 0);
                Assert.Equal(h.Get<string>("strSourceFilesScanning"), percent.Text);
                h.Call("ReportAmountOfFiles", 1);
                Assert.Equal(h.Get<string>("strSourceFilesScanned"), percent.Text);
                // Any other count is shown in both labels and becomes progressBar1's value.
                h.Call("ReportAmountOfFiles", 7);
                Assert.Equal("(files found: 7)", percent.Text);
                Assert.Equal("winmail.dat files found: 7", h.Get<Label>("lblFilesFound").Text);
                Assert.Equal(7, h.Get<ProgressBar>("progressBar1").Value);
                // -2 leaves the count text as it was.
                h.Call("ReportAmountOfFiles", -2);
                Assert.Equal("(files found: 7)", percent.Text);

                // -1 and -2 select the working and finished status texts.
                h.Call("setStatusText", -1);
                Assert.Equal(h.Get<string>("strStatusWorking"), status.Text);
                h.Call("setStatusText", -2);
                Assert.Equal(h.Get<string>("strStatusFinished"), status.Text);

                ProgressBar bar = h.Get<ProgressBar>("progressBar2");
                // A positive count sets the bar and puts the message number in the text. 0 keeps
                // the bar value and drops the number from the text.
                h.Call("UpdateProgressBar", 2);
                Assert.Equal(2, bar.Value);
                Assert.Equal("Converting message 2", process.Text);
                h.Call("UpdateProgressBar", 0);
                Assert.Equal(2, bar.Value);
                Assert.Equal("Converting message", process.Text);
                // The call comes from another thread, and DoEvents keeps handling messages here
                // until that thread ends. Any update the method hands to the UI thread can
                // therefore still run and let the worker finish.
                Thread worker = new Thread(() => h.Call("UpdateProgressBar", 5));
                worker.Start();
                while (worker.IsAlive)
                    Application.DoEvents();
                Assert.Equal(5, bar.Value);
                Assert.Equal("Converting message 5", process.Text);
            }
        }

        [Fact]
        public void NonTnefSourceFileWritesNothing()
        {
            using (FormHarness h = new FormHarness())
            {
                string src = h.MakeSource(), gone = Path.Combine(src, "Inbox", "0.dat"), dest = Path.Combine(h.Root, "out");
                // 0.dat is plain text, not TNEF, placed beside the real files.
                File.WriteAllText(gone, "This is not a winmail.dat file.");
                Directory.CreateDirectory(dest);
                h.Get<TextBox>("txtDestination").Text = dest;
                // Every conversion type tried here must throw on that file.
                foreach (int type in new[] { 1, 2, 3, 5, 13 })
                    Assert.ThrowsAny<Exception>(() => h.Form.ReadFolderStructure(1, type, null, Back(dest), Back(gone), ""));
                // Afterwards Root holds only dest and src, and dest is empty, so none of the types
                // left a partial file or folder under Root.
                Assert.Equal(new[] { dest, src }, Directory.GetFileSystemEntries(h.Root).OrderBy(e => e, StringComparer.Ordinal));
                Assert.Empty(Directory.GetFileSystemEntries(dest));
            }
        }
    }
}
