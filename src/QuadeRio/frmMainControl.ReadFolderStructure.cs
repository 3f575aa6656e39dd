/*
 * Converts one message, loaded as TNEF from strTreePath, into the target that iSavingType selects.
 * The targets are a PST folder, loose per-message files (MSG, MHTML, HTML, EML, PDF, and
 * MailPrinter or UseOffice documents), a shared mbox writer, a Lotus Notes database, an Exchange
 * folder, or ExportMessageToFile. The method first sets up state that outlives the call: the mbox
 * writer field with strMboxWriterPath, or the Exchange folder to append to. It then advances
 * progress, loads and converts the message, and runs at most one output branch. Most file branches
 * share one naming rule: the GetOutputFileName name, a num suffix on a clash, and a name built
 * only from num when a probe file cannot be created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using QuadeRio.Resource;

namespace QuadeRio {
    public partial class frmMainControl : Form {
        /// <summary>
        /// num numbers the message for the progress bar, clash suffixes and temp names.
        /// folderInfo_Write is read only by the PST branch and strCurrentFolder only by the Notes
        /// branch. folderPath is both the output folder and, for the mbox types, the source of the
        /// mbox file name.
        /// </summary>
        public void ReadFolderStructure(int num, int iSavingType, Aspose.Email.Storage.Pst.FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder) {
            try {
                // Starting from a fresh instance keeps the variable assigned on every path. Only
                // the Exchange branch later reads it, and by then the setup below has replaced it.
                Aspose.Email.Clients.Exchange.ExchangeFolderInfo exchangeFolderInfo = new Aspose.Email.Clients.Exchange.ExchangeFolderInfo();
                // Saving type 4 names its mbox file after the last segment of folderPath and
                // places it inside folderPath. For example, "D:\out\Inbox" gives folderName
                // "Inbox" and the path "D:\out\Inbox" + entry 16 + "Inbox" + entry 14455. With no
                // backslash, folderName stays empty.
                if (iSavingType == 4) {
                    string folderName = string.Empty;
                    int separatorIndex = folderPath.LastIndexOf('\\');
                    if (separatorIndex != -1) {
                        folderName = folderPath.Substring(separatorIndex + 1);
                    }
                    string mboxPath = folderPath + StringTable.Get(16) + folderName + StringTable.Get(14455);
                    // The writer is replaced only when that file does not exist yet. When it
                    // exists, whatever writer an earlier call left in the field is kept unchanged,
                    // and the later type 4 write goes to it.
                    if (!File.Exists(mboxPath)) {
                        // The previous writer is disposed before the field is reassigned, so at
                        // most one mbox writer is held open at a time.
                        if (writer != null) {
                            writer.Dispose();
                            writer = null;
                        }
                        writer = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(mboxPath, false);
                    }
                }
                else if (iSavingType == 12) {
                    // Saving type 12 keeps one writer per target path and compares against
                    // strMboxWriterPath. The file sits in the parent of folderPath, named after
                    // the last segment with any text equal to entry 14466 removed. For example,
                    // "D:\out\Inbox" gives "D:\out" + entry 16 + "Inbox".
                    string folderName = string.Empty;
                    int separatorIndex = folderPath.LastIndexOf('\\');
                    if (separatorIndex != -1) {
                        folderName = folderPath.Substring(separatorIndex + 1);
                        folderName = folderName.Replace(StringTable.Get(14466), "");
                    }
                    // This repeats the search from above. A folderPath with no backslash leaves
                    // lastSeparator at -1, so Substring(0, -1) throws ArgumentOutOfRangeException,
                    // which passes through both catch blocks to the caller.
                    int lastSeparator = folderPath.ToString().LastIndexOf('\\');
                    string parentPath = folderPath.Substring(0, lastSeparator);
                    parentPath = parentPath + StringTable.Get(16) + folderName;
                    // Consecutive calls for the same folder keep appending through the one open
                    // writer. Moving to another folder disposes the old writer, records the new
                    // path, then opens the new file. Updating strMboxWriterPath first keeps the
                    // field and the path in step.
                    if (writer == null || parentPath != strMboxWriterPath) {
                        if (writer != null) {
                            writer.Dispose();
                        }
                        strMboxWriterPath = parentPath;
                        writer = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(parentPath, false);
                    }
                }
                else if (iSavingType == (int)GlobalConstants.TARGET.EXCHANGE) {
                    // An empty exchangeFolderPath means the stored eFldInfo is the target.
                    // Otherwise each entry 16 in the path becomes entry 12022, and the result is
                    // joined to exchangeFolderRoot. For example, "A" + entry 16 + "B" becomes
                    // exchangeFolderRoot + entry 12022 + "A" + entry 12022 + "B".
                    if (exchangeFolderPath.Length == 0) {
                        exchangeFolderInfo = eFldInfo;
                    }
                    else {
                        string subFolderPath = exchangeFolderPath;
                        string exchangePath = subFolderPath.Replace(StringTable.Get(16), StringTable.Get(12022));
                        string url = exchangeFolderRoot + StringTable.Get(12022) + exchangePath;
                        // The folder is created under info.RootUri on every call for this target,
                        // not only once per folder. If creation fails, the exception reaches the
                        // caller before any message is loaded.
                        exchangeFolderInfo = Client.CreateFolder(info.RootUri, url);
                    }
                }
                try {
                    // Progress advances before loading, so a message that then fails to load or
                    // convert has still been counted on the bar.
                    UpdateProgressBar(num);
                    // The source file is read as TNEF. A load failure is rethrown by the catch
                    // blocks, so no output is attempted for that message.
                    Aspose.Email.Mapi.MapiMessage mapiMessage = Aspose.Email.Mapi.MapiMessage.LoadFromTnef(strTreePath);
                    try {
                        // A missing subject is filled from ConversationTopic. Any exception from
                        // this fallback is ignored, and the message goes on with whatever subject
                        // it has.
                        if (mapiMessage.Subject == null) {
                            mapiMessage.Subject = mapiMessage.ConversationTopic;
                        }
                    }
                    catch {
                    }
                    Aspose.Email.Mapi.MailConversionOptions mailConversionOptions = new Aspose.Email.Mapi.MailConversionOptions();
                    // Turning ConvertAsTnef off makes ToMailMessage build a plain MIME message
                    // rather than one that keeps TNEF encoding.
                    mailConversionOptions.ConvertAsTnef = false;
                    Aspose.Email.MailMessage mailMessage = mapiMessage.ToMailMessage(mailConversionOptions);
                    // Both variables name the same object. Later changes made through message,
                    // such as BodyEncoding or HtmlBody, are also seen through mailMessage, which
                    // is what ExportMessageToFile receives.
                    Aspose.Email.MailMessage message = mailMessage;
                    // The PST target stores the original MapiMessage, not the converted
                    // MailMessage, in folderInfo_Write. No file, writer or other branch runs for
                    // it.
                    if (iSavingType == (int)GlobalConstants.TARGET.PST) {
                        string entryId = folderInfo_Write.AddMessage(mapiMessage);
                    }
                    else {
                        // This type writes each message as a standalone file with Aspose's
                        // DefaultMsgUnicode option. The first choice is folderPath + entry 16 +
                        // GetOutputFileName's name + entry 14475.
                        if (iSavingType == ScriptComponent.OutputFormats.cstOutputPST) {
                            string fileName = string.Empty;
                            string outputPath = string.Empty;
                            fileName = GetOutputFileName(message, num, strTreePath);
                            outputPath = folderPath + StringTable.Get(16) + fileName + StringTable.Get(14475);
                            // On a clash, num is inserted after the name. For example, fileName
                            // "Report" with num 12 gives folderPath + entry 16 + "Report" + entry
                            // 7711 + "12" + entry 14475. Only this one alternative is built, and
                            // it is not checked for existence.
                            if (File.Exists(outputPath)) {
                                string[] values = new string[6] {
                                    folderPath,
                                    StringTable.Get(16),
                                    fileName,
                                    StringTable.Get(7711),
                                    num.ToString(),
                                    StringTable.Get(14475)
                                };
                                outputPath = string.Concat(values);
                            }
                            // This probe tests whether the path can be created at all. Exceptions
                            // from either File.Create are swallowed, and only whether a file
                            // exists afterwards decides the name.
                            try {
                                FileStream probeStream = File.Create(outputPath);
                                try {
                                    File.Create(outputPath).Close();
                                }
                                finally {
                                    if (probeStream != null) {
                                        probeStream.Dispose();
                                    }
                                }
                            }
                            catch {
                            }
                            // After a successful probe, the placeholder is deleted so Save writes
                            // a fresh file under that name. Otherwise the name falls back to num
                            // alone, for example folderPath + entry 16 + "12" + entry 14475, with
                            // no part taken from GetOutputFileName.
                            if (File.Exists(outputPath)) {
                                File.Delete(outputPath);
                            }
                            else {
                                outputPath = folderPath + StringTable.Get(16) + num.ToString() + StringTable.Get(14475);
                            }
                            message.Save(outputPath, Aspose.Email.SaveOptions.DefaultMsgUnicode);
                        }
                        else if (iSavingType == 3) {
                            // Type 3 depends on the nSelectedIndex field. Index 7 saves MHTML
                            // under the same naming rule with entry 14484. Any other index builds
                            // an HTML file with a header block put in front of the body.
                            if (nSelectedIndex == 7) {
                                string fileName = string.Empty;
                                string outputPath = string.Empty;
                                fileName = GetOutputFileName(message, num, strTreePath);
                                outputPath = folderPath + StringTable.Get(16) + fileName + StringTable.Get(14484);
                                // This uses the same clash rule as the MSG branch, with entry
                                // 14484 as the ending.
                                if (File.Exists(outputPath)) {
                                    string[] values = new string[6] {
                                        folderPath,
                                        StringTable.Get(16),
                                        fileName,
                                        StringTable.Get(7711),
                                        num.ToString(),
                                        StringTable.Get(14484)
                                    };
                                    outputPath = string.Concat(values);
                                }
                                // This is the same creation probe. Only the file's existence
                                // afterwards matters, not which call threw.
                                try {
                                    FileStream probeStream = File.Create(outputPath);
                                    try {
                                        File.Create(outputPath).Close();
                                    }
                                    finally {
                                        if (probeStream != null) {
                                            probeStream.Dispose();
                                        }
                                    }
                                }
                                catch {
                                }
                                if (File.Exists(outputPath)) {
                                    File.Delete(outputPath);
                                }
                                else {
                                    // If the probe fails, the file is named from num and entry
                                    // 14484 alone.
                                    outputPath = folderPath + StringTable.Get(16) + num.ToString() + StringTable.Get(14484);
                                }
                                // Aspose's DefaultMhtml option writes the converted message as one
                                // MHTML file.
                                message.Save(outputPath, Aspose.Email.SaveOptions.DefaultMhtml);
                            }
                            else {
                                // msgPath is built from entry 14493, num and entry 14475 under
                                // folderPath. This branch only uses it to delete a file of that
                                // name once the HTML is saved.
                                string msgPath = folderPath + StringTable.Get(14493) + num + StringTable.Get(14475);
                                try {
                                    // The body encoding is set to UTF-8 before the HTML save, and
                                    // the saved file is later read back and decoded as UTF-8. A
                                    // setter that throws is ignored.
                                    message.BodyEncoding = Encoding.UTF8;
                                }
                                catch {
                                }
                                // Everything from here to the end of the HTML work shares this
                                // try. Any failure silently ends output for this message, and the
                                // caller is not told.
                                try {
                                    string fileName = string.Empty;
                                    string htmlPath = string.Empty;
                                    string outputPath = string.Empty;
                                    fileName = GetOutputFileName(message, num, strTreePath);
                                    // The HTML file follows the shared naming rule with entry
                                    // 14502, so the header is written into the final output file
                                    // itself.
                                    htmlPath = folderPath + StringTable.Get(16) + fileName + StringTable.Get(14502);
                                    if (File.Exists(htmlPath)) {
                                        string[] values = new string[6] {
                                            folderPath,
                                            StringTable.Get(16),
                                            fileName,
                                            StringTable.Get(7711),
                                            num.ToString(),
                                            StringTable.Get(14502)
                                        };
                                        htmlPath = string.Concat(values);
                                    }
                                    try {
                                        FileStream probeStream = File.Create(htmlPath);
                                        try {
                                            File.Create(htmlPath).Close();
                                        }
                                        finally {
                                            if (probeStream != null) {
                                                probeStream.Dispose();
                                            }
                                        }
                                    }
                                    catch {
                                    }
                                    if (File.Exists(htmlPath)) {
                                        File.Delete(htmlPath);
                                    }
                                    else {
                                        htmlPath = folderPath + StringTable.Get(16) + num.ToString() + StringTable.Get(14502);
                                    }
                                    outputPath = htmlPath;
                                    // Aspose writes the body as HTML first. That file is read back
                                    // below and then overwritten with the header and this HTML
                                    // combined.
                                    message.Save(outputPath, Aspose.Email.SaveOptions.DefaultHtml);
                                    if (File.Exists(msgPath)) {
                                        File.Delete(msgPath);
                                    }
                                    // The saved HTML is held in memory before its file is
                                    // overwritten.
                                    byte[] htmlBytes = File.ReadAllBytes(outputPath);
                                    // A MAPI copy in Unicode format is made only so the attachment
                                    // list can be read with its MAPI names.
                                    Aspose.Email.Mapi.MapiMessage convertedMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(message, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                    string attachmentNames = string.Empty;
                                    Aspose.Email.Mapi.MapiAttachmentCollection attachments = convertedMessage.Attachments;
                                    IEnumerator<Aspose.Email.Mapi.MapiAttachment> enumerator = attachments.GetEnumerator();
                                    try {
                                        while (enumerator.MoveNext()) {
                                            Aspose.Email.Mapi.MapiAttachment attachment = enumerator.Current;
                                            string attachmentName = string.Empty;
                                            // The name falls back from LongFileName to DisplayName
                                            // to FileName. If all three are null it stays empty
                                            // and the attachment is left out of the list.
                                            if (attachment.LongFileName != null) {
                                                attachmentName = attachment.LongFileName;
                                            }
                                            else if (attachment.DisplayName != null) {
                                                attachmentName = attachment.DisplayName;
                                            }
                                            else if (attachment.FileName != null) {
                                                attachmentName = attachment.FileName;
                                            }
                                            // Each listed name is followed by entry 14513,
                                            // including the last. For example, "a.pdf" and "b.jpg"
                                            // give "a.pdf" + entry 14513 + "b.jpg" + entry 14513.
                                            if (attachmentName.Length > 0) {
                                                attachmentNames += attachmentName;
                                                attachmentNames += StringTable.Get(14513);
                                            }
                                        }
                                    }
                                    finally {
                                        enumerator.Dispose();
                                    }
                                    string header = string.Empty;
                                    string headerStyle = string.Empty;
                                    try {
                                        // The style entry is read in its own try. If that lookup
                                        // throws, the header is still built, just without it.
                                        headerStyle = StringTable.Get(14516);
                                    }
                                    catch {
                                    }
                                    // The header starts with entry 14527, then the style, then
                                    // entry 14671. Each row appended below is a label entry, the
                                    // value, and entry 14723.
                                    header = StringTable.Get(14527) + headerStyle + StringTable.Get(14671);
                                    try {
                                        // Each row has its own try, so a null Date, From, To or
                                        // Subject drops only that row and the others still appear.
                                        // Date, From, To and Subject are tested by the length of
                                        // their text, and CC and Bcc by their count.
                                        if (message.Date.ToString().Length > 0) {
                                            header = header + StringTable.Get(14702) + message.Date.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.From.ToString().Length > 0) {
                                            header = header + StringTable.Get(14744) + message.From.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.To.ToString().Length > 0) {
                                            header = header + StringTable.Get(14765) + message.To.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.CC.Count > 0) {
                                            header = header + StringTable.Get(14782) + message.CC.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.Bcc.Count > 0) {
                                            header = header + StringTable.Get(14799) + message.Bcc.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.Subject.ToString().Length > 0) {
                                            header = header + StringTable.Get(14818) + message.Subject.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    // The attachment row is added only when at least one
                                    // attachment had a name.
                                    if (attachmentNames.Length > 0) {
                                        header = header + StringTable.Get(14845) + attachmentNames.ToString() + StringTable.Get(14723);
                                    }
                                    // Entry 14878 closes the header part. The original HTML,
                                    // decoded as UTF-8, follows, and entry 14883 closes the whole
                                    // text.
                                    header += StringTable.Get(14878);
                                    header += Encoding.UTF8.GetString(htmlBytes);
                                    header += StringTable.Get(14883);
                                    // The same file that Save wrote is replaced by the UTF-8 bytes
                                    // of the combined text.
                                    File.WriteAllBytes(outputPath, Encoding.UTF8.GetBytes(header));
                                }
                                catch {
                                }
                            }
                        }
                        else if (iSavingType == ScriptComponent.OutputFormats.cstOutputEML) {
                            string fileName = string.Empty;
                            string outputPath = string.Empty;
                            fileName = GetOutputFileName(message, num, strTreePath);
                            // The EML branch uses the shared naming rule with entry 14912.
                            outputPath = folderPath + StringTable.Get(16) + fileName + StringTable.Get(14912);
                            if (File.Exists(outputPath)) {
                                string[] values = new string[6] {
                                    folderPath,
                                    StringTable.Get(16),
                                    fileName,
                                    StringTable.Get(7711),
                                    num.ToString(),
                                    StringTable.Get(14912)
                                };
                                outputPath = string.Concat(values);
                            }
                            try {
                                FileStream probeStream = File.Create(outputPath);
                                try {
                                    File.Create(outputPath).Close();
                                }
                                finally {
                                    if (probeStream != null) {
                                        probeStream.Dispose();
                                    }
                                }
                            }
                            catch {
                            }
                            if (File.Exists(outputPath)) {
                                File.Delete(outputPath);
                            }
                            else {
                                outputPath = folderPath + StringTable.Get(16) + num.ToString() + StringTable.Get(14912);
                            }
                            // For nSelectedIndex 3, entry 14921 is appended after the probe. The
                            // saved path therefore differs from the probed one. For example,
                            // "Report" + entry 14912 becomes "Report" + entry 14912 + entry 14921.
                            if (nSelectedIndex == 3) {
                                outputPath += StringTable.Get(14921);
                            }
                            // Aspose's DefaultEml option writes the converted message as MIME.
                            message.Save(outputPath, Aspose.Email.SaveOptions.DefaultEml);
                        }
                        else if (iSavingType == 4) {
                            // Type 4 appends to the writer field chosen during setup at the top of
                            // the call.
                            writer.WriteMessage(message);
                        }
                        else {
                            if (iSavingType == ScriptComponent.OutputFormats.cstOutputPDF) {
                                // The PDF branch builds its HTML under a temporary name from entry
                                // 14493 and num, not the output name. It puts the header in front,
                                // renders with NReco, then reopens the render with iTextSharp to
                                // embed attachments and optionally watermark it.
                                string msgPath = folderPath + StringTable.Get(14493) + num + StringTable.Get(14475);
                                try {
                                    message.BodyEncoding = Encoding.UTF8;
                                }
                                catch {
                                }
                                // As in the HTML branch, every PDF step shares this try. A failure
                                // anywhere silently ends output for this message and skips the
                                // cleanup at the end.
                                try {
                                    string htmlPath = folderPath + StringTable.Get(14493) + num + StringTable.Get(14502);
                                    // This intermediate HTML file is deleted once the PDF work
                                    // finishes.
                                    message.Save(htmlPath, Aspose.Email.SaveOptions.DefaultHtml);
                                    if (File.Exists(msgPath)) {
                                        File.Delete(msgPath);
                                    }
                                    byte[] htmlBytes = File.ReadAllBytes(htmlPath);
                                    Aspose.Email.Mapi.MapiMessage convertedMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(message, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                    string attachmentNames = string.Empty;
                                    Aspose.Email.Mapi.MapiAttachmentCollection attachments = convertedMessage.Attachments;
                                    IEnumerator<Aspose.Email.Mapi.MapiAttachment> enumerator = attachments.GetEnumerator();
                                    try {
                                        while (enumerator.MoveNext()) {
                                            Aspose.Email.Mapi.MapiAttachment attachment = enumerator.Current;
                                            string attachmentName = string.Empty;
                                            if (attachment.LongFileName != null) {
                                                attachmentName = attachment.LongFileName;
                                            }
                                            else if (attachment.DisplayName != null) {
                                                attachmentName = attachment.DisplayName;
                                            }
                                            else if (attachment.FileName != null) {
                                                attachmentName = attachment.FileName;
                                            }
                                            if (attachmentName.Length > 0) {
                                                attachmentNames += attachmentName;
                                                attachmentNames += StringTable.Get(14513);
                                            }
                                        }
                                    }
                                    finally {
                                        enumerator.Dispose();
                                    }
                                    // The header is assembled the same way as in the HTML branch.
                                    // Here it feeds the PDF renderer instead of being the final
                                    // output.
                                    string header = string.Empty;
                                    string headerStyle = string.Empty;
                                    try {
                                        headerStyle = StringTable.Get(14516);
                                    }
                                    catch {
                                    }
                                    header = StringTable.Get(14527) + headerStyle + StringTable.Get(14671);
                                    try {
                                        if (message.Date.ToString().Length > 0) {
                                            header = header + StringTable.Get(14702) + message.Date.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.From.ToString().Length > 0) {
                                            header = header + StringTable.Get(14744) + message.From.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.To.ToString().Length > 0) {
                                            header = header + StringTable.Get(14765) + message.To.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.CC.Count > 0) {
                                            header = header + StringTable.Get(14782) + message.CC.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.Bcc.Count > 0) {
                                            header = header + StringTable.Get(14799) + message.Bcc.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.Subject.ToString().Length > 0) {
                                            header = header + StringTable.Get(14818) + message.Subject.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    if (attachmentNames.Length > 0) {
                                        header = header + StringTable.Get(14845) + attachmentNames.ToString() + StringTable.Get(14723);
                                    }
                                    header += StringTable.Get(14878);
                                    header += Encoding.UTF8.GetString(htmlBytes);
                                    header += StringTable.Get(14883);
                                    // The intermediate HTML now holds the header followed by the
                                    // body. This is the file the renderer reads.
                                    File.WriteAllBytes(htmlPath, Encoding.UTF8.GetBytes(header));
                                    string fileName = string.Empty;
                                    string pdfPath = string.Empty;
                                    fileName = GetOutputFileName(message, num, strTreePath);
                                    // The PDF name is chosen only after the HTML is ready, using
                                    // the shared naming rule with entry 14924.
                                    pdfPath = folderPath + StringTable.Get(16) + fileName + StringTable.Get(14924);
                                    if (File.Exists(pdfPath)) {
                                        string[] values = new string[6] {
                                            folderPath,
                                            StringTable.Get(16),
                                            fileName,
                                            StringTable.Get(7711),
                                            num.ToString(),
                                            StringTable.Get(14924)
                                        };
                                        pdfPath = string.Concat(values);
                                    }
                                    try {
                                        FileStream probeStream = File.Create(pdfPath);
                                        try {
                                            File.Create(pdfPath).Close();
                                        }
                                        finally {
                                            if (probeStream != null) {
                                                probeStream.Dispose();
                                            }
                                        }
                                    }
                                    catch {
                                    }
                                    // After the probe, the PDF path either has no file in it or
                                    // falls back to the name built from num alone.
                                    if (File.Exists(pdfPath)) {
                                        File.Delete(pdfPath);
                                    }
                                    else {
                                        pdfPath = folderPath + StringTable.Get(16) + num.ToString() + StringTable.Get(14924);
                                    }
                                    // A message without attachments renders straight to pdfPath.
                                    // With attachments, it renders to the fixed name entry 14933 +
                                    // entry 14924 in folderPath, and the stamped copy later takes
                                    // pdfPath. Because that name is the same for every message,
                                    // the file is deleted after each use.
                                    string renderPath = pdfPath;
                                    if (convertedMessage.Attachments.Count > 0) {
                                        renderPath = folderPath + StringTable.Get(16) + StringTable.Get(14933) + StringTable.Get(14924);
                                    }
                                    NReco.PdfGenerator.HtmlToPdfConverter converter = new NReco.PdfGenerator.HtmlToPdfConverter();
                                    try {
                                        // A render failure is ignored here. Whether the file
                                        // exists afterwards decides if the fallback below runs.
                                        converter.GeneratePdfFromFile(htmlPath, null, renderPath);
                                    }
                                    catch {
                                    }
                                    // The fallback copies the HTML into the temp folder under
                                    // entry 14933 with entry 14502, renders there, and copies the
                                    // PDF back to renderPath. These steps have no try of their
                                    // own, so an exception skips the rest of this branch.
                                    if (!File.Exists(renderPath)) {
                                        string tempHtmlPath = Path.GetTempPath();
                                        string tempPdfPath = Path.GetTempPath();
                                        tempPdfPath = tempPdfPath + StringTable.Get(14933) + StringTable.Get(14924);
                                        tempHtmlPath = tempHtmlPath + StringTable.Get(14933) + StringTable.Get(14502);
                                        if (File.Exists(htmlPath)) {
                                            File.Copy(htmlPath, tempHtmlPath, true);
                                        }
                                        converter.GeneratePdfFromFile(tempHtmlPath, null, tempPdfPath);
                                        if (File.Exists(tempPdfPath)) {
                                            File.Copy(tempPdfPath, renderPath, true);
                                        }
                                        // Both temp files are removed whether or not the second
                                        // render produced a PDF.
                                        File.Delete(tempHtmlPath);
                                        File.Delete(tempPdfPath);
                                    }
                                    // Stamping always writes a separate file with the fixed name
                                    // entry 14942 + entry 14924. It is then either copied to
                                    // pdfPath or deleted.
                                    string stampedPath = folderPath + StringTable.Get(16) + StringTable.Get(14942) + StringTable.Get(14924);
                                    // If neither render produced renderPath, opening the reader
                                    // throws and the branch catch ends this message.
                                    iTextSharp.text.pdf.PdfReader pdfReader = new iTextSharp.text.pdf.PdfReader(renderPath);
                                    FileStream streamOut = new FileStream(stampedPath, FileMode.Create);
                                    iTextSharp.text.pdf.PdfStamper pdfStamper = new iTextSharp.text.pdf.PdfStamper(pdfReader, streamOut);
                                    // This local writer is the stamper's PdfWriter. Inside this
                                    // block it hides the mbox writer field, which stays untouched
                                    // here.
                                    iTextSharp.text.pdf.PdfWriter writer = pdfStamper.Writer;
                                    // The same attachment collection is walked a second time, now
                                    // to embed the files rather than list their names.
                                    enumerator = attachments.GetEnumerator();
                                    try {
                                        while (enumerator.MoveNext()) {
                                            Aspose.Email.Mapi.MapiAttachment attachment = enumerator.Current;
                                            string attachmentName = string.Empty;
                                            if (attachment.LongFileName != null) {
                                                attachmentName = attachment.LongFileName;
                                            }
                                            else if (attachment.DisplayName != null) {
                                                attachmentName = attachment.DisplayName;
                                            }
                                            else if (attachment.FileName != null) {
                                                attachmentName = attachment.FileName;
                                            }
                                            try {
                                                if (attachmentName != null) {
                                                    // Each attachment is saved into the temp folder
                                                    // under its own file name, with any directory part
                                                    // stripped. It is embedded, then the temp file is
                                                    // deleted.
                                                    string attachmentPath = Path.GetTempPath() + Path.GetFileName(attachmentName);
                                                    attachment.Save(attachmentPath);
                                                    // With a null byte array, iTextSharp takes the
                                                    // content from attachmentPath. The full temp path
                                                    // also serves as the embedded file's description and
                                                    // display name.
                                                    iTextSharp.text.pdf.PdfFileSpecification fs = iTextSharp.text.pdf.PdfFileSpecification.FileEmbedded(writer, attachmentPath, attachmentPath, null);
                                                    // Each attachment has its own try, so one that
                                                    // cannot be saved or embedded is skipped and the
                                                    // rest are still added.
                                                    writer.AddFileAttachment(attachmentPath, fs);
                                                    if (File.Exists(attachmentPath)) {
                                                        File.Delete(attachmentPath);
                                                    }
                                                }
                                            }
                                            catch {
                                            }
                                        }
                                    }
                                    finally {
                                        enumerator.Dispose();
                                    }
                                    // The blDemo watermark is drawn beneath each page's content,
                                    // on pages 1 through NumberOfPages, since iTextSharp counts
                                    // pages from 1.
                                    if (blDemo) {
                                        for (int page = 1; page <= pdfReader.NumberOfPages; page++) {
                                            iTextSharp.text.Rectangle pageSize = pdfReader.GetPageSizeWithRotation(page);
                                            iTextSharp.text.pdf.PdfContentByte underContent = pdfStamper.GetUnderContent(page);
                                            // The font comes from entries 14953 and 14982 and is
                                            // not embedded in the PDF. Its size is 25 points.
                                            underContent.SetFontAndSize(iTextSharp.text.pdf.BaseFont.CreateFont(StringTable.Get(14953), StringTable.Get(14982), iTextSharp.text.pdf.BaseFont.NOT_EMBEDDED), 25f);
                                            // A fill opacity of 0.4 makes the blue text partly
                                            // see-through.
                                            iTextSharp.text.pdf.PdfGState graphicState = new iTextSharp.text.pdf.PdfGState {
                                                FillOpacity = 0.4f
                                            };
                                            underContent.SetGState(graphicState);
                                            underContent.SetColorFill(iTextSharp.text.BaseColor.Blue);
                                            underContent.BeginText();
                                            // Alignment 1 centres the text on the page midpoint at
                                            // 45 degrees. For example, a 595 by 842 page centres
                                            // it at 297.5, 421.
                                            underContent.ShowTextAligned(1, StringTable.Get(14995), pageSize.Width / 2f, pageSize.Height / 2f, 45f);
                                            underContent.EndText();
                                        }
                                    }
                                    // The stamper is closed first because that writes stampedPath.
                                    // Only then is the reader on renderPath released.
                                    pdfStamper.Close();
                                    pdfReader.Close();
                                    if (File.Exists(stampedPath)) {
                                        // With attachments, the intermediate render is deleted and
                                        // the stamped copy becomes pdfPath. Without attachments,
                                        // the render written straight to pdfPath is kept and the
                                        // stamped copy is deleted.
                                        if (convertedMessage.Attachments.Count > 0) {
                                            if (File.Exists(renderPath)) {
                                                File.Delete(renderPath);
                                            }
                                            // File.Copy is called without overwrite. It relies on
                                            // pdfPath having been cleared by the probe step above.
                                            File.Copy(stampedPath, pdfPath);
                                            File.Delete(stampedPath);
                                        }
                                        else if (File.Exists(stampedPath)) {
                                            File.Delete(stampedPath);
                                        }
                                    }
                                    // The intermediate HTML is removed last. It is only reached
                                    // when every earlier PDF step succeeded.
                                    if (File.Exists(htmlPath)) {
                                        File.Delete(htmlPath);
                                    }
                                }
                                catch {
                                }
                            }
                            else if (iSavingType == ScriptComponent.OutputFormats.cstOutputDOC) {
                                // The cstOutputDOC branch works like the HTML branch, but also
                                // saves each attachment to disk and shows it under its saved name.
                                // The header becomes the message's HtmlBody, and MailPrinter
                                // writes the result with the ending from entry 15103. emlPath is
                                // only used to delete a file of that name.
                                string emlPath = folderPath + StringTable.Get(14493) + num + StringTable.Get(14912);
                                try {
                                    message.BodyEncoding = Encoding.UTF8;
                                }
                                catch {
                                }
                                try {
                                    string htmlPath = folderPath + StringTable.Get(14493) + num + StringTable.Get(14502);
                                    message.Save(htmlPath, Aspose.Email.SaveOptions.DefaultHtml);
                                    if (File.Exists(emlPath)) {
                                        File.Delete(emlPath);
                                    }
                                    byte[] htmlBytes = File.ReadAllBytes(htmlPath);
                                    Aspose.Email.Mapi.MapiMessage convertedMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(message, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                    string attachmentNames = string.Empty;
                                    Aspose.Email.Mapi.MapiAttachmentCollection attachments = convertedMessage.Attachments;
                                    IEnumerator<Aspose.Email.Mapi.MapiAttachment> enumerator = attachments.GetEnumerator();
                                    try {
                                        while (enumerator.MoveNext()) {
                                            Aspose.Email.Mapi.MapiAttachment attachment = enumerator.Current;
                                            string attachmentName = string.Empty;
                                            if (attachment.LongFileName != null) {
                                                attachmentName = attachment.LongFileName;
                                            }
                                            else if (attachment.DisplayName != null) {
                                                attachmentName = attachment.DisplayName;
                                            }
                                            else if (attachment.FileName != null) {
                                                attachmentName = attachment.FileName;
                                            }
                                            // Stripping any directory part keeps the saved
                                            // attachment inside the attachment folder. For
                                            // example, "x\a.pdf" becomes "a.pdf".
                                            attachmentName = Path.GetFileName(attachmentName);
                                            // The attachment folder is folderPath followed
                                            // directly by entry 15080, and it is created the first
                                            // time it is needed.
                                            string attachmentFolder = folderPath + StringTable.Get(15080);
                                            if (!Directory.Exists(attachmentFolder)) {
                                                Directory.CreateDirectory(attachmentFolder);
                                            }
                                            string attachmentPath = attachmentFolder + StringTable.Get(16) + attachmentName;
                                            // On a name clash, num is put in front. For example,
                                            // num 12 and "a.pdf" give "12" + entry 7711 + "a.pdf",
                                            // and the list shows the new name. Only one rename is
                                            // tried.
                                            if (File.Exists(attachmentPath)) {
                                                string uniqueName = num.ToString() + StringTable.Get(7711) + attachmentName;
                                                attachmentName = uniqueName;
                                                attachmentPath = attachmentFolder + StringTable.Get(16) + attachmentName;
                                            }
                                            // There is no try around each attachment here. One
                                            // that fails to save ends this branch for the message
                                            // through the catch below.
                                            attachment.Save(attachmentPath);
                                            if (attachmentName.Length > 0) {
                                                attachmentNames += attachmentName;
                                                attachmentNames += StringTable.Get(14513);
                                            }
                                        }
                                    }
                                    finally {
                                        enumerator.Dispose();
                                    }
                                    string header = string.Empty;
                                    string headerStyle = string.Empty;
                                    try {
                                        headerStyle = StringTable.Get(14516);
                                    }
                                    catch {
                                    }
                                    header = StringTable.Get(14527) + headerStyle + StringTable.Get(14671);
                                    try {
                                        if (message.Date.ToString().Length > 0) {
                                            header = header + StringTable.Get(14702) + message.Date.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.From.ToString().Length > 0) {
                                            header = header + StringTable.Get(14744) + message.From.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.To.ToString().Length > 0) {
                                            header = header + StringTable.Get(14765) + message.To.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.CC.Count > 0) {
                                            header = header + StringTable.Get(14782) + message.CC.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.Bcc.Count > 0) {
                                            header = header + StringTable.Get(14799) + message.Bcc.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.Subject.ToString().Length > 0) {
                                            header = header + StringTable.Get(14818) + message.Subject.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    // Here the attachment row has its own try, unlike the HTML and
                                    // PDF branches.
                                    try {
                                        if (attachmentNames.Length > 0) {
                                            header = header + StringTable.Get(14845) + attachmentNames.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    header += StringTable.Get(14878);
                                    header += Encoding.UTF8.GetString(htmlBytes);
                                    header += StringTable.Get(14883);
                                    // Assigning the combined text to HtmlBody is what lets the
                                    // printer render the header with the body. The HTML file is
                                    // written as well and deleted after printing.
                                    message.HtmlBody = header;
                                    File.WriteAllBytes(htmlPath, Encoding.UTF8.GetBytes(header));
                                    string fileName = string.Empty;
                                    string outputPath = string.Empty;
                                    // The output file uses the shared naming rule with entry
                                    // 15103.
                                    fileName = GetOutputFileName(message, num, strTreePath);
                                    outputPath = folderPath + StringTable.Get(16) + fileName + StringTable.Get(15103);
                                    if (File.Exists(outputPath)) {
                                        string[] values = new string[6] {
                                            folderPath,
                                            StringTable.Get(16),
                                            fileName,
                                            StringTable.Get(7711),
                                            num.ToString(),
                                            StringTable.Get(15103)
                                        };
                                        outputPath = string.Concat(values);
                                    }
                                    try {
                                        FileStream probeStream = File.Create(outputPath);
                                        try {
                                            File.Create(outputPath).Close();
                                        }
                                        finally {
                                            if (probeStream != null) {
                                                probeStream.Dispose();
                                            }
                                        }
                                    }
                                    catch {
                                    }
                                    if (File.Exists(outputPath)) {
                                        File.Delete(outputPath);
                                    }
                                    else {
                                        outputPath = folderPath + StringTable.Get(16) + num.ToString() + StringTable.Get(15103);
                                    }
                                    Aspose.Email.Printing.MailPrinter mailPrinter = new Aspose.Email.Printing.MailPrinter();
                                    // No formatting flags are set on the printer. It receives the
                                    // message with its replaced HtmlBody and writes the file in
                                    // its Html print format.
                                    mailPrinter.FormattingFlags = Aspose.Email.Printing.MessageFormattingFlags.None;
                                    mailPrinter.Print(message, outputPath, Aspose.Email.Printing.PrintFormat.Html);
                                    if (File.Exists(htmlPath)) {
                                        File.Delete(htmlPath);
                                    }
                                }
                                catch {
                                }
                            }
                            else if (iSavingType == 7) {
                                // Type 7 follows the cstOutputDOC steps up to the HTML file.
                                // UseOffice then converts that file to RTF, and the output ending
                                // comes from entry 15112.
                                string emlPath = folderPath + StringTable.Get(14493) + num + StringTable.Get(14912);
                                try {
                                    message.BodyEncoding = Encoding.UTF8;
                                }
                                catch {
                                }
                                try {
                                    string htmlPath = folderPath + StringTable.Get(14493) + num + StringTable.Get(14502);
                                    message.Save(htmlPath, Aspose.Email.SaveOptions.DefaultHtml);
                                    if (File.Exists(emlPath)) {
                                        File.Delete(emlPath);
                                    }
                                    byte[] htmlBytes = File.ReadAllBytes(htmlPath);
                                    Aspose.Email.Mapi.MapiMessage convertedMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(message, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                    string attachmentNames = string.Empty;
                                    Aspose.Email.Mapi.MapiAttachmentCollection attachments = convertedMessage.Attachments;
                                    IEnumerator<Aspose.Email.Mapi.MapiAttachment> enumerator = attachments.GetEnumerator();
                                    try {
                                        while (enumerator.MoveNext()) {
                                            Aspose.Email.Mapi.MapiAttachment attachment = enumerator.Current;
                                            string attachmentName = string.Empty;
                                            if (attachment.LongFileName != null) {
                                                attachmentName = attachment.LongFileName;
                                            }
                                            else if (attachment.DisplayName != null) {
                                                attachmentName = attachment.DisplayName;
                                            }
                                            else if (attachment.FileName != null) {
                                                attachmentName = attachment.FileName;
                                            }
                                            // As in the cstOutputDOC branch, attachments are saved
                                            // under folderPath + entry 15080. A clash gets num and
                                            // entry 7711 in front of the name.
                                            attachmentName = Path.GetFileName(attachmentName);
                                            string attachmentFolder = folderPath + StringTable.Get(15080);
                                            if (!Directory.Exists(attachmentFolder)) {
                                                Directory.CreateDirectory(attachmentFolder);
                                            }
                                            string attachmentPath = attachmentFolder + StringTable.Get(16) + attachmentName;
                                            if (File.Exists(attachmentPath)) {
                                                string uniqueName = num.ToString() + StringTable.Get(7711) + attachmentName;
                                                attachmentName = uniqueName;
                                                attachmentPath = attachmentFolder + StringTable.Get(16) + attachmentName;
                                            }
                                            attachment.Save(attachmentPath);
                                            if (attachmentName.Length > 0) {
                                                attachmentNames += attachmentName;
                                                attachmentNames += StringTable.Get(14513);
                                            }
                                        }
                                    }
                                    finally {
                                        enumerator.Dispose();
                                    }
                                    string header = string.Empty;
                                    string headerStyle = string.Empty;
                                    try {
                                        headerStyle = StringTable.Get(14516);
                                    }
                                    catch {
                                    }
                                    header = StringTable.Get(14527) + headerStyle + StringTable.Get(14671);
                                    try {
                                        if (message.Date.ToString().Length > 0) {
                                            header = header + StringTable.Get(14702) + message.Date.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.From.ToString().Length > 0) {
                                            header = header + StringTable.Get(14744) + message.From.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.To.ToString().Length > 0) {
                                            header = header + StringTable.Get(14765) + message.To.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.CC.Count > 0) {
                                            header = header + StringTable.Get(14782) + message.CC.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.Bcc.Count > 0) {
                                            header = header + StringTable.Get(14799) + message.Bcc.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.Subject.ToString().Length > 0) {
                                            header = header + StringTable.Get(14818) + message.Subject.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (attachmentNames.Length > 0) {
                                            header = header + StringTable.Get(14845) + attachmentNames.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    header += StringTable.Get(14878);
                                    header += Encoding.UTF8.GetString(htmlBytes);
                                    header += StringTable.Get(14883);
                                    // The combined text goes both into HtmlBody and into the HTML
                                    // file. The conversion below reads the file.
                                    message.HtmlBody = header;
                                    File.WriteAllBytes(htmlPath, Encoding.UTF8.GetBytes(header));
                                    string fileName = string.Empty;
                                    string outputPath = string.Empty;
                                    fileName = GetOutputFileName(message, num, strTreePath);
                                    // The output uses the shared naming rule with entry 15112.
                                    outputPath = folderPath + StringTable.Get(16) + fileName + StringTable.Get(15112);
                                    if (File.Exists(outputPath)) {
                                        string[] values = new string[6] {
                                            folderPath,
                                            StringTable.Get(16),
                                            fileName,
                                            StringTable.Get(7711),
                                            num.ToString(),
                                            StringTable.Get(15112)
                                        };
                                        outputPath = string.Concat(values);
                                    }
                                    try {
                                        FileStream probeStream = File.Create(outputPath);
                                        try {
                                            File.Create(outputPath).Close();
                                        }
                                        finally {
                                            if (probeStream != null) {
                                                probeStream.Dispose();
                                            }
                                        }
                                    }
                                    catch {
                                    }
                                    if (File.Exists(outputPath)) {
                                        File.Delete(outputPath);
                                    }
                                    else {
                                        outputPath = folderPath + StringTable.Get(16) + num.ToString() + StringTable.Get(15112);
                                    }
                                    // The shared useOffice1 converter reads the header-prefixed
                                    // HTML file from disk. If this throws, the catch below is
                                    // reached and the HTML file is not deleted.
                                    useOffice1.ConvertFile(htmlPath, outputPath, SautinSoft.UseOffice.eDirection.HTML_to_RTF);
                                    if (File.Exists(htmlPath)) {
                                        File.Delete(htmlPath);
                                    }
                                }
                                catch {
                                }
                            }
                            else if (iSavingType == 8) {
                                // Type 8 matches type 7 except that UseOffice converts the HTML to
                                // DOC, and the output ending comes from entry 15121.
                                string emlPath = folderPath + StringTable.Get(14493) + num + StringTable.Get(14912);
                                try {
                                    message.BodyEncoding = Encoding.UTF8;
                                }
                                catch {
                                }
                                try {
                                    string htmlPath = folderPath + StringTable.Get(14493) + num + StringTable.Get(14502);
                                    message.Save(htmlPath, Aspose.Email.SaveOptions.DefaultHtml);
                                    if (File.Exists(emlPath)) {
                                        File.Delete(emlPath);
                                    }
                                    byte[] htmlBytes = File.ReadAllBytes(htmlPath);
                                    Aspose.Email.Mapi.MapiMessage convertedMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(message, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                    string attachmentNames = string.Empty;
                                    Aspose.Email.Mapi.MapiAttachmentCollection attachments = convertedMessage.Attachments;
                                    IEnumerator<Aspose.Email.Mapi.MapiAttachment> enumerator = attachments.GetEnumerator();
                                    try {
                                        while (enumerator.MoveNext()) {
                                            Aspose.Email.Mapi.MapiAttachment attachment = enumerator.Current;
                                            string attachmentName = string.Empty;
                                            if (attachment.LongFileName != null) {
                                                attachmentName = attachment.LongFileName;
                                            }
                                            else if (attachment.DisplayName != null) {
                                                attachmentName = attachment.DisplayName;
                                            }
                                            else if (attachment.FileName != null) {
                                                attachmentName = attachment.FileName;
                                            }
                                            // Attachments get the same treatment as in types 7 and
                                            // cstOutputDOC: directory parts stripped, saved under
                                            // the entry 15080 folder, and renamed with num on a
                                            // clash.
                                            attachmentName = Path.GetFileName(attachmentName);
                                            string attachmentFolder = folderPath + StringTable.Get(15080);
                                            if (!Directory.Exists(attachmentFolder)) {
                                                Directory.CreateDirectory(attachmentFolder);
                                            }
                                            string attachmentPath = attachmentFolder + StringTable.Get(16) + attachmentName;
                                            if (File.Exists(attachmentPath)) {
                                                string uniqueName = num.ToString() + StringTable.Get(7711) + attachmentName;
                                                attachmentName = uniqueName;
                                                attachmentPath = attachmentFolder + StringTable.Get(16) + attachmentName;
                                            }
                                            attachment.Save(attachmentPath);
                                            if (attachmentName.Length > 0) {
                                                attachmentNames += attachmentName;
                                                attachmentNames += StringTable.Get(14513);
                                            }
                                        }
                                    }
                                    finally {
                                        enumerator.Dispose();
                                    }
                                    string header = string.Empty;
                                    string headerStyle = string.Empty;
                                    try {
                                        headerStyle = StringTable.Get(14516);
                                    }
                                    catch {
                                    }
                                    header = StringTable.Get(14527) + headerStyle + StringTable.Get(14671);
                                    try {
                                        if (message.Date.ToString().Length > 0) {
                                            header = header + StringTable.Get(14702) + message.Date.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.From.ToString().Length > 0) {
                                            header = header + StringTable.Get(14744) + message.From.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.To.ToString().Length > 0) {
                                            header = header + StringTable.Get(14765) + message.To.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.CC.Count > 0) {
                                            header = header + StringTable.Get(14782) + message.CC.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.Bcc.Count > 0) {
                                            header = header + StringTable.Get(14799) + message.Bcc.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (message.Subject.ToString().Length > 0) {
                                            header = header + StringTable.Get(14818) + message.Subject.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    try {
                                        if (attachmentNames.Length > 0) {
                                            header = header + StringTable.Get(14845) + attachmentNames.ToString() + StringTable.Get(14723);
                                        }
                                    }
                                    catch {
                                    }
                                    header += StringTable.Get(14878);
                                    header += Encoding.UTF8.GetString(htmlBytes);
                                    header += StringTable.Get(14883);
                                    message.HtmlBody = header;
                                    File.WriteAllBytes(htmlPath, Encoding.UTF8.GetBytes(header));
                                    string fileName = string.Empty;
                                    string outputPath = string.Empty;
                                    fileName = GetOutputFileName(message, num, strTreePath);
                                    // The output uses the shared naming rule with entry 15121.
                                    outputPath = folderPath + StringTable.Get(16) + fileName + StringTable.Get(15121);
                                    if (File.Exists(outputPath)) {
                                        string[] values = new string[6] {
                                            folderPath,
                                            StringTable.Get(16),
                                            fileName,
                                            StringTable.Get(7711),
                                            num.ToString(),
                                            StringTable.Get(15121)
                                        };
                                        outputPath = string.Concat(values);
                                    }
                                    try {
                                        FileStream probeStream = File.Create(outputPath);
                                        try {
                                            File.Create(outputPath).Close();
                                        }
                                        finally {
                                            if (probeStream != null) {
                                                probeStream.Dispose();
                                            }
                                        }
                                    }
                                    catch {
                                    }
                                    if (File.Exists(outputPath)) {
                                        File.Delete(outputPath);
                                    }
                                    else {
                                        outputPath = folderPath + StringTable.Get(16) + num.ToString() + StringTable.Get(15121);
                                    }
                                    // The HTML-to-DOC conversion reads the file written just
                                    // above. The temporary HTML is removed only when it succeeds.
                                    useOffice1.ConvertFile(htmlPath, outputPath, SautinSoft.UseOffice.eDirection.HTML_to_DOC);
                                    if (File.Exists(htmlPath)) {
                                        File.Delete(htmlPath);
                                    }
                                }
                                catch {
                                }
                            }
                            else if (iSavingType == (int)GlobalConstants.TARGET.TAR_GZ) {
                                string fileName = string.Empty;
                                string outputPath = string.Empty;
                                fileName = GetOutputFileName(message, num, strTreePath);
                                // The TAR_GZ target first writes a plain EML file under the shared
                                // naming rule with entry 14912. It then records the file for later
                                // use.
                                outputPath = folderPath + StringTable.Get(16) + fileName + StringTable.Get(14912);
                                if (File.Exists(outputPath)) {
                                    string[] values = new string[6] {
                                        folderPath,
                                        StringTable.Get(16),
                                        fileName,
                                        StringTable.Get(7711),
                                        num.ToString(),
                                        StringTable.Get(14912)
                                    };
                                    outputPath = string.Concat(values);
                                }
                                try {
                                    FileStream probeStream = File.Create(outputPath);
                                    try {
                                        File.Create(outputPath).Close();
                                    }
                                    finally {
                                        if (probeStream != null) {
                                            probeStream.Dispose();
                                        }
                                    }
                                }
                                catch {
                                }
                                if (File.Exists(outputPath)) {
                                    File.Delete(outputPath);
                                }
                                else {
                                    outputPath = folderPath + StringTable.Get(16) + num.ToString() + StringTable.Get(14912);
                                }
                                message.Save(outputPath, Aspose.Email.SaveOptions.DefaultEml);
                                // Only files that really exist are recorded. The date is read
                                // before either Add, so a Date that throws adds nothing and the
                                // two lists stay matched index for index.
                                if (File.Exists(outputPath)) {
                                    try {
                                        DateTime date = message.Date;
                                        strDirectoryList.Add(outputPath);
                                        strDirectoryCreationDateList.Add(date);
                                    }
                                    catch {
                                    }
                                }
                            }
                            else if (iSavingType == (int)GlobalConstants.TARGET.NSF) {
                                string tempFolder = Path.GetTempPath();
                                // The Notes branch saves a Unicode MSG in the temp folder and
                                // reloads it as a MailMessage. It then saves that reloaded copy as
                                // HTML, also in temp.
                                string msgPath = tempFolder + StringTable.Get(14493) + num + StringTable.Get(14475);
                                message.Save(msgPath, Aspose.Email.SaveOptions.DefaultMsgUnicode);
                                try {
                                    // The reloaded message supplies From and the fallback HTML.
                                    // The converted message supplies linked resources, attachments
                                    // and the date, and mapiMessage supplies the body, subject and
                                    // recipients.
                                    Aspose.Email.MailMessage reloadedMessage = Aspose.Email.MailMessage.Load(msgPath);
                                    string htmlPath = tempFolder + StringTable.Get(15130) + num + StringTable.Get(14502);
                                    reloadedMessage.Save(htmlPath, Aspose.Email.SaveOptions.DefaultHtml);
                                    // All Notes work depends on the HTML file existing. If it is
                                    // missing, the temp MSG is left and nothing is written.
                                    if (File.Exists(htmlPath)) {
                                        try {
                                            Aspose.Email.LinkedResourceCollection linkedResources = message.LinkedResources;
                                            ArrayList tempFiles = new ArrayList();
                                            // Inline linked resources are saved into the temp
                                            // folder from entry 15137, named by their content
                                            // type's name. Each that saves is added to tempFiles,
                                            // and failures skip only that resource.
                                            string resourceFolder = Path.GetTempPath() + StringTable.Get(15137);
                                            if (!Directory.Exists(resourceFolder)) {
                                                Directory.CreateDirectory(resourceFolder);
                                            }
                                            IEnumerator<Aspose.Email.LinkedResource> resourceEnumerator = linkedResources.GetEnumerator();
                                            try {
                                                while (resourceEnumerator.MoveNext()) {
                                                    Aspose.Email.LinkedResource resource = resourceEnumerator.Current;
                                                    try {
                                                        string resourcePath = resourceFolder + Path.GetFileName(resource.ContentType.Name);
                                                        resource.Save(resourcePath);
                                                        tempFiles.Add(resourcePath);
                                                    }
                                                    catch {
                                                    }
                                                }
                                            }
                                            finally {
                                                if (resourceEnumerator != null) {
                                                    resourceEnumerator.Dispose();
                                                }
                                            }
                                            // The document is created in ndbTarget, and the body
                                            // stream comes from the shared notesSession.
                                            Domino.NotesDocument notesDocument = ndbTarget.CreateDocument();
                                            Domino.NotesStream notesStream = notesSession.CreateStream();
                                            // When the MAPI message has no HTML body, the text of
                                            // the saved HTML file is used instead. Otherwise its
                                            // BodyHtml is written as is.
                                            if (mapiMessage.BodyHtml.Length == 0) {
                                                byte[] htmlBytes = File.ReadAllBytes(htmlPath);
                                                string content = Encoding.UTF8.GetString(htmlBytes);
                                                notesStream.WriteText(content, Domino.EOL_TYPE.EOL_NONE);
                                            }
                                            else {
                                                int written = notesStream.WriteText(mapiMessage.BodyHtml, Domino.EOL_TYPE.EOL_NONE);
                                            }
                                            // The body becomes a MIME entity named by entry 15146,
                                            // with the type from entry 15155. ENC_IDENTITY_8BIT
                                            // stores the text without a transfer encoding.
                                            notesDocument.CreateMIMEEntity(StringTable.Get(15146)).SetContentFromText(notesStream, StringTable.Get(15155), Domino.MIME_ENCODING.ENC_IDENTITY_8BIT);
                                            Domino.NotesItem formItem = notesDocument.ReplaceItemValue(StringTable.Get(15202), StringTable.Get(15211));
                                            // Each item is set in its own try, so a missing
                                            // subject, recipient list, sender or date skips only
                                            // that item.
                                            try {
                                                Domino.NotesItem subjectItem = notesDocument.ReplaceItemValue(StringTable.Get(5781), mapiMessage.Subject);
                                            }
                                            catch {
                                            }
                                            try {
                                                Domino.NotesItem toItem = notesDocument.ReplaceItemValue(StringTable.Get(15220), mapiMessage.DisplayTo);
                                            }
                                            catch {
                                            }
                                            try {
                                                Domino.NotesItem ccItem = notesDocument.ReplaceItemValue(StringTable.Get(15233), mapiMessage.DisplayCc);
                                            }
                                            catch {
                                            }
                                            try {
                                                Domino.NotesItem bccItem = notesDocument.ReplaceItemValue(StringTable.Get(15246), mapiMessage.DisplayBcc);
                                            }
                                            catch {
                                            }
                                            try {
                                                Domino.NotesItem fromItem = notesDocument.ReplaceItemValue(StringTable.Get(5767), reloadedMessage.From.ToString());
                                            }
                                            catch {
                                            }
                                            try {
                                                notesDocument.ReplaceItemValue(StringTable.Get(15269), message.Date);
                                            }
                                            catch {
                                            }
                                            // Resources and attachments are embedded into one rich
                                            // text item named by entry 15290.
                                            Domino.NotesRichTextItem notesRichTextItem = (Domino.NotesRichTextItem)notesDocument.CreateRichTextItem(StringTable.Get(15290));
                                            foreach (string resourcePath in tempFiles) {
                                                try {
                                                    notesRichTextItem.EmbedObject(Domino.EMBED_TYPE.EMBED_ATTACHMENT, "", resourcePath, StringTable.Get(15290));
                                                }
                                                catch {
                                                }
                                            }
                                            // tempFiles is cleared after the resources are
                                            // embedded. The per-file cleanup below therefore
                                            // removes only the attachment copies.
                                            tempFiles.Clear();
                                            IEnumerator<Aspose.Email.Attachment> attachmentEnumerator = message.Attachments.GetEnumerator();
                                            try {
                                                while (attachmentEnumerator.MoveNext()) {
                                                    Aspose.Email.Attachment attachment = attachmentEnumerator.Current;
                                                    try {
                                                        // Each attachment is saved into the same temp folder
                                                        // as the resources and embedded at once. A failure
                                                        // skips only that attachment.
                                                        string attachmentPath = resourceFolder + Path.GetFileName(attachment.Name);
                                                        attachment.Save(attachmentPath);
                                                        tempFiles.Add(attachmentPath);
                                                        notesRichTextItem.EmbedObject(Domino.EMBED_TYPE.EMBED_ATTACHMENT, "", attachmentPath, StringTable.Get(15290));
                                                    }
                                                    catch {
                                                    }
                                                }
                                            }
                                            finally {
                                                if (attachmentEnumerator != null) {
                                                    attachmentEnumerator.Dispose();
                                                }
                                            }
                                            bool saved = notesDocument.Save(true, true, false);
                                            // The saved document is then filed under
                                            // strCurrentFolder. The true argument asks Notes to
                                            // create that folder if it is missing.
                                            notesDocument.PutInFolder(strCurrentFolder, true);
                                            foreach (string tempFile in tempFiles) {
                                                try {
                                                    File.Delete(tempFile);
                                                }
                                                catch {
                                                }
                                            }
                                            // The folder named by entry 15311 under the temp path
                                            // is removed recursively. Any failure here is ignored.
                                            try {
                                                string cleanupFolder = Path.GetTempPath() + StringTable.Get(15311);
                                                Directory.Delete(cleanupFolder, true);
                                            }
                                            catch {
                                            }
                                        }
                                        catch {
                                        }
                                        // The temp HTML and MSG are deleted even when the Notes
                                        // steps above failed, because those steps have their own
                                        // catch.
                                        File.Delete(htmlPath);
                                        File.Delete(msgPath);
                                    }
                                }
                                catch {
                                }
                            }
                            else if (iSavingType == (int)GlobalConstants.TARGET.EXCHANGE) {
                                try {
                                    // Unlike the file branches, an Exchange append failure is
                                    // rethrown. The caller sees it for this message.
                                    Client.AppendMessage(exchangeFolderInfo.Uri, message);
                                }
                                catch {
                                    throw;
                                }
                            }
                            else {
                                if (iSavingType == 12) {
                                    // Type 12 writes through the writer that setup opened for this
                                    // folder's path.
                                    writer.WriteMessage(message);
                                }
                                else if (iSavingType == ScriptComponent.OutputFormats.cstOutputLotus) {
                                    // The helper output path is entry 15318 plus num plus entry
                                    // 15343 in folderPath. ExportMessageToFile receives both the
                                    // converted and the original MAPI message.
                                    string outputFilePath = folderPath + StringTable.Get(16) + StringTable.Get(15318) + num + StringTable.Get(15343);
                                    ExportMessageToFile(mailMessage, mapiMessage, outputFilePath, folderPath);
                                }
                            }
                        }
                    }
                }
                catch {
                    // A message that fails reaches the caller, which counts it as not converted.
                    throw;
                }
            }
            catch {
                // Failures during target setup, such as opening an mbox writer or creating the
                // Exchange folder, reach the caller unchanged through this catch.
                throw;
            }
        }
    }
}
