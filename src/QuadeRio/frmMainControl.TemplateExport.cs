/*
 * Fills a template copied from the installation folder with one message's attachments, body,
 * recipients, subject and delivery time, then writes the result over the output file. The copied
 * template is read as UTF-8 text, and each later section finds a marker or tag with IndexOf,
 * removes the span it bounds and inserts freshly built text at that same index. Sections run in a
 * fixed order, and each sits in its own try with an empty catch, so a missing marker or null field
 * drops only that section while the rest still apply. The MAPI object supplies body, subject, time
 * and inline attachments; the other object supplies sender, CC and To lists and its own
 * attachments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.IO;

using Aspose.Email;
using Aspose.Email.Mapi;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        /// <summary>
        /// Overwrites strOutputFile and expects strInstallationPath to be set, and strOutputFolder
        /// to lie under the folder typed in txtDestination. Exceptions from building the template
        /// path, copying or reading it, the HTML body-type check and the final write reach the
        /// caller; failures inside the sections are swallowed.
        /// </summary>
        private void ExportMessageToFile(Aspose.Email.MailMessage mailMessage, MapiMessage mapiMessage, string strOutputFile, string strOutputFolder)
        {
            try
            {
                // The template file name is built from character codes under strInstallationPath.
                // Copy overwrites any existing output, so the output starts as an exact template
                // copy.
                string path = (strInstallationPath + (char)0x5C + (char)0x2623) + (char)0X25B9;
                File.Copy(path, strOutputFile, true);

                // strContent is the one working buffer every section edits. Each insert or removal
                // shifts later positions, so every section searches afresh instead of reusing
                // earlier indexes.
                byte[] templateBytes = File.ReadAllBytes(strOutputFile);
                string strContent = Encoding.UTF8.GetString(templateBytes);


                // Accumulates the attachment block. It gets a label prefix only when either
                // message has attachments, and it is inserted into strContent only at the end of
                // this section.
                String strAttachmentHtml = String.Empty;
                // Attachments are saved into this subfolder of the output folder. Their listed
                // paths are later made relative to txtDestination.
                String strAdcFilesFolder = strOutputFolder + (char)0x5C + (char)0x264F;

                //处理附件目录（这个存放附件内容是HTML格式的）
                try
                {
                    // The folder is created whenever either collection is non-empty, even if the
                    // MAPI loop below ends up saving nothing because no attachment is inline.
                    if (mailMessage.Attachments.Count > 0 || mapiMessage.Attachments.Count > 0)
                    {
                        if (!Directory.Exists(strAdcFilesFolder))
                            Directory.CreateDirectory(strAdcFilesFolder);
                        try
                        {
                            String strAttachLabel = ((char)0X225A).ToString();
                            strAttachmentHtml = strAttachLabel + (char)0x29C9;
                        }
                        catch { }
                    }

                    Aspose.Email.Mapi.MapiAttachmentCollection mapiAttachments = mapiMessage.Attachments;

                    for (int i = 0; i < mapiAttachments.Count; i++)
                    {
                        Aspose.Email.Mapi.MapiAttachment mapiAttachment = mapiAttachments[i];
                        #region 判断是不是内嵌附件
                        // In this loop, only attachments whose display name appears in the HTML
                        // body are saved and listed. This check sits outside the per-attachment
                        // try, so a missing body or display name counts as not found.
                        Boolean blExist = mapiMessage.BodyHtml != null && mapiAttachment.DisplayName != null && mapiMessage.BodyHtml.Contains(mapiAttachment.DisplayName);
                        if (blExist)
                        {
                            try
                            {
                                //内嵌附件的时候，有特殊编码
                                String aattachmentContentId = String.Empty;
                                try
                                {
                                    // Prefers the non-_W tag when both exist. With neither
                                    // present, or on a read error, the ID stays empty and the
                                    // content-id element is left out below.
                                    if (mapiAttachment.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID) || mapiAttachment.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID_W))
                                        aattachmentContentId = mapiAttachment.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID) ? mapiAttachment.Properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID].GetString() : mapiAttachment.Properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID_W].GetString();
                                }
                                catch
                                {
                                    // ignored
                                }
                                // Name fallback is LongFileName, then DisplayName, then FileName.
                                // If all are null the name stays empty, and the saved path is just
                                // the folder plus a separator.
                                String attachmentName = String.Empty;
                                if (mapiAttachment.LongFileName != null)
                                    attachmentName = mapiAttachment.LongFileName;
                                else if (mapiAttachment.DisplayName != null)
                                    attachmentName = mapiAttachment.DisplayName;
                                else if (mapiAttachment.FileName != null)
                                    attachmentName = mapiAttachment.FileName;
                                // Path.GetFileName strips any directory part of the name so the
                                // file lands inside the subfolder. Two attachments with the same
                                // file name map to the same path.
                                string savedAttachmentPath = strAdcFilesFolder + (char)0x5C + Path.GetFileName(attachmentName);
                                mapiAttachment.Save(savedAttachmentPath);
                                // An entry is listed only if the file is actually on disk after
                                // Save.
                                if (File.Exists(savedAttachmentPath))
                                {
                                    // Size on disk, written with format "0" as plain digits with
                                    // no grouping.
                                    long lenAttach = new FileInfo(savedAttachmentPath).Length;
                                    String strAttachment = "<attachment>" + (char)0xA;
                                    String strMimeType = String.Empty;
                                    // The mime-type element holds the attachment's Extension when
                                    // set, otherwise the text after the last dot of the name:
                                    // "report.final.pdf" gives "pdf", and a name with no dot gives
                                    // an empty value.
                                    if (mapiAttachment.Extension != null)
                                        strMimeType = mapiAttachment.Extension;
                                    else
                                    {
                                        var lastDotLocation2 = attachmentName.LastIndexOf((char)0x2E);
                                        if (lastDotLocation2 != -1)
                                            strMimeType = attachmentName.Substring(lastDotLocation2 + 1);
                                    }
                                    strAttachment += "  <mime-type>" + (char)0X3E + strMimeType + (char)0X3E + (char)0xA;
                                    string strLongName = "length=" + (char)0X3E + lenAttach.ToString("0")
                                        + (char)0X3E + (char)0xA;
                                    strAttachment += strLongName;
                                    if (aattachmentContentId.Length > 0)
                                    {
                                        strAttachment += "  <content-id>" + (char)0X3E +
                                            aattachmentContentId + (char)0X3E + (char)0xA;
                                    }
                                    strAttachment += "  <content-disposition>";
                                    // The content-disposition element is filled from MimeTag.
                                    strAttachment += (char)0X3E + mapiAttachment.MimeTag.ToString()
                                        + (char)0X3E + (char)0xA;
                                    strAttachment += "  <content-location>" + (char)0X3E + attachmentName +
                                        (char)0X3E + (char)0xA;

                                    // Builds the path relative to the folder typed in txtDestination. It
                                    // drops that text's length plus one separator from the front.
                                    // For example, "C:\out" (6 chars) turns "C:\out\files\a.png"
                                    // into "files\a.png". A saved path shorter than that throws,
                                    // and the entry is skipped.
                                    String strAdcRel = String.Empty;
                                    String strTemp = savedAttachmentPath;
                                    //去掉前面的目录
                                    strAdcRel = strTemp.Remove(0, txtDestination.Text.ToString().Length + 1);
                                    // Each separator in the relative path is swapped for a marker
                                    // character before it goes into the embedded-data element.
                                    strAdcRel = strAdcRel.Replace((char)0x5C, (char)0x237F);

                                    strAttachment += "  <embedded-data>" + (char)0X3E + strAdcRel + (char)0X3E + (char)0xA;
                                    strAttachment += "</attachment>";


                                    // Entries are appended in collection order; a failed entry
                                    // adds nothing because it is only appended after its string is
                                    // complete.
                                    strAttachmentHtml += strAttachment;
                                }
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                        #endregion
                    }

                    // Unlike the MAPI loop, this loop lists every attachment with no inline test.
                    foreach (Aspose.Email.Attachment attachment in mailMessage.Attachments)
                    {
                        try
                        {
                            // A null or failing Name or Save lands in the catch below, skipping
                            // just this attachment.
                            string savedAttachmentPath = strAdcFilesFolder + (char)0x5C + Path.GetFileName(attachment.Name);
                            attachment.Save(savedAttachmentPath);
                            if (File.Exists(savedAttachmentPath))
                            {
                                long lenAttach = new FileInfo(savedAttachmentPath).Length;
                                String strAttachment = "<attachment>" + (char)0xA;
                                String strMimeType = String.Empty;
                                // The mime-type element takes the text after the last dot of Name;
                                // with no dot it is empty.
                                var lastDotLocation2 = attachment.Name.LastIndexOf((char)0x2E);
                                if (lastDotLocation2 != -1)
                                    strMimeType = attachment.Name.Substring(lastDotLocation2 + 1);
                                strAttachment += "  <mime-type>" + (char)0X3E + strMimeType + (char)0X3E + (char)0xA;
                                string strLongName = "length=" + (char)0X3E + lenAttach.ToString("0")
                                    + (char)0X3E + (char)0xA;
                                strAttachment += strLongName;
                                // The content-disposition element takes the media type of the
                                // attachment's content type.
                                strAttachment += "  <content-disposition>" + (char)0X3E + attachment.ContentType.MediaType.ToString()
                                    + (char)0X3E + (char)0xA;
                                strAttachment += "  <content-location>" + (char)0X3E + attachment.Name +
                                    (char)0X3E + (char)0xA;

                                // Same relative-path rule as for the MAPI attachments: the
                                // txtDestination prefix plus one separator is dropped.
                                String strAdcRel = String.Empty;
                                String strTemp = savedAttachmentPath;
                                //去掉前面的目录
                                strAdcRel = strTemp.Remove(0, txtDestination.Text.ToString().Length + 1);
                                strAdcRel = strAdcRel.Replace((char)0x5C, (char)0x237F);

                                strAttachment += "  <embedded-data>" + (char)0X3E + strAdcRel + (char)0X3E + (char)0xA;
                                strAttachment += "</attachment>";


                                strAttachmentHtml += strAttachment;

                            }
                        }
                        catch
                        { }
                    }
                    // A closing marker ends the block, which is then inserted before the first
                    // occurrence of the structure marker. If that marker is missing, IndexOf gives
                    // -1, Insert throws, and no list is written, though the saved files stay on
                    // disk.
                    if (mailMessage.Attachments.Count > 0 || mapiMessage.Attachments.Count > 0)
                    {
                        strAttachmentHtml += (char)0X24CE;
                        //附件标记
                        String strStructBegin = ((char)0X25B8).ToString();
                        int nStructBegin = strContent.IndexOf(strStructBegin, 0);
                        strContent = strContent.Insert(nStructBegin, strAttachmentHtml);
                    }
                }
                catch { }


                //处理正文类容
                try
                {
                    // HTML and plain bodies use different marker pairs. The plain begin marker is
                    // the character the attachment block was inserted before, so the block ends up
                    // directly ahead of the body.
                    String strBeginContent = String.Empty, strEndContent = String.Empty;
                    if (mapiMessage.BodyType == BodyContentType.Html)
                    {
                        strBeginContent = ((char)0X24E7).ToString();
                        strEndContent = ((char)0X24E6).ToString();
                    }
                    else
                    {
                        strBeginContent = ((char)0X25B8).ToString();
                        strEndContent = ((char)0X25BE).ToString();
                    }
                    // Removes from the begin marker through the end marker inclusive: begin at 100
                    // and end found at 140 gives nEndContent 141 and removes 41 characters. A
                    // missing end marker gives -1 + 1 = 0, a negative count, and Remove throws.
                    int nBeginContent = strContent.IndexOf(strBeginContent, 0);
                    int nEndContent = strContent.IndexOf(strEndContent, nBeginContent);
                    nEndContent += strEndContent.Length;
                    strContent = strContent.Remove(nBeginContent, nEndContent - nBeginContent);


                    String strBodyFinal = String.Empty;

                    String strBodyTemp = String.Empty;
                    // The span is already removed at this point. A null body makes Replace throw,
                    // the section is abandoned, and both markers stay gone from strContent.
                    if (mapiMessage.BodyType == BodyContentType.Html)
                        strBodyTemp = mapiMessage.BodyHtml;
                    else
                        strBodyTemp = mapiMessage.Body;
                    //作替换的目的是不要使用用户输入的字符做xml结合符号
                    strBodyTemp = strBodyTemp.Replace((char)0X3C, (char)0x20E9);
                    strBodyTemp = strBodyTemp.Replace((char)0x3E, (char)0x20E8);
                    // Both markers are put back around the body, so later sections that search for
                    // these characters can still find them.
                    strBodyFinal = strBeginContent + (char)0x29C9 + strBodyTemp + strEndContent;
                    strContent = strContent.Insert(nBeginContent, strBodyFinal);
                }
                catch { }


                //处理抄送人
                try
                {
                    String strAllCc = String.Empty;
                    if (mailMessage.CC.Count > 0)
                        strAllCc = "<to>" + (char)0xA;
                    // Builds one mailbox entry per CC address; with no CC entries nothing is
                    // inserted.
                    for (int i = 0; i < mailMessage.CC.Count; i++)
                    {
                        // The name element receives Address and the email element receives User.
                        String strDispName = mailMessage.CC[i].User;
                        String strAddressTemp = mailMessage.CC[i].Address;
                        //这里不能直接使用strDisp和strAddress因为用户有可能没配置姓名
                        strAllCc += "<mailbox>" + (char)0xA;
                        strAllCc += "  <name" + (char)0X3E + strAddressTemp + (char)0X3E + (char)0xA;
                        strAllCc += "  <email" + (char)0X3E + strDispName + (char)0X3E + (char)0xA;
                        strAllCc += "</mailbox>";
                    }
                    if (mailMessage.CC.Count > 0)
                        strAllCc += "</to>";

                    if (mailMessage.CC.Count > 0)
                        if (strAllCc.Length > 0)
                        {
                            //消息抄送
                            String strCcBegin = ((char)0x25BE).ToString();

                            // Inserted before the first occurrence of this marker, which the To
                            // section later uses as its start. CC must therefore run before To,
                            // and the CC block ends up just ahead of the To block. In plain-text
                            // mode the body's end marker is this same character, so the first
                            // match may be that one.
                            int nStructBegin = strContent.IndexOf(strCcBegin, 0);

                            // A missing marker gives -1 and Insert throws, so the CC block is
                            // dropped.
                            strContent = strContent.Insert(nStructBegin, strAllCc);
                        }
                }
                catch { }


                //替换全部发件人
                try
                {
                    String strAllFrom = String.Empty;
                    //替换发送人数目
                    String strFromBegin = ((char)0x25B9).ToString();
                    String strFromEnd = "</from>";

                    // Removes from the start marker through the literal </from> inclusive. The
                    // rebuilt block opens with "<from" rather than the marker, so the marker is
                    // not put back.
                    int nFromBegin = strContent.IndexOf(strFromBegin, 0);
                    int nFromEnd = strContent.IndexOf(strFromEnd, nFromBegin);
                    nFromEnd += strFromEnd.Length;
                    strContent = strContent.Remove(nFromBegin, nFromEnd - nFromBegin);

                    strAllFrom = "<from" + (char)0xA;
                    // An empty From list still writes the opening and closing wrapper with no
                    // mailbox entries.
                    for (int i = 0; i < mailMessage.From.Count; i++)
                    {
                        string strDisplayName = mailMessage.From[i].User;
                        string strAddressTemp = mailMessage.From[i].Address;
                        //这里不能直接使用strDisp和strAddress因为用户有可能没配置姓名
                        strAllFrom += "<mailbox>" + (char)0xA;
                        // As with CC, the name element receives Address and the email element
                        // receives User.
                        strAllFrom += "  <name" + (char)0X3E + strAddressTemp + (char)0X3E + (char)0xA;
                        strAllFrom += "  <email" + (char)0X3E + strDisplayName + (char)0X3E + (char)0xA;
                        strAllFrom += "</mailbox>";

                    }
                    strAllFrom += "</from>";

                    strContent = strContent.Insert(nFromBegin, strAllFrom);
                }
                catch { }


                //替换全部收件人
                try
                {
                    String strAllTo = String.Empty;
                    String strToBegin = ((char)0x25BE).ToString();
                    String strToEnd = ((char)0x2606).ToString();

                    // Removes from the start marker through the end marker inclusive. The rebuilt
                    // block starts with "<to" but ends with the end marker again.
                    int nToBegin = strContent.IndexOf(strToBegin, 0);
                    int nToEnd = strContent.IndexOf(strToEnd, nToBegin);
                    nToEnd += strToEnd.Length;
                    strContent = strContent.Remove(nToBegin, nToEnd - nToBegin);

                    strAllTo = "<to" + (char)0xA;
                    // Same mailbox layout as From and CC, with Address in the name element and
                    // User in the email element.
                    for (int i = 0; i < mailMessage.To.Count; i++)
                    {
                        string strDisplayName = mailMessage.To[i].User;
                        string strAddressTemp = mailMessage.To[i].Address;
                        //这里不能直接使用strDisp和strAddress因为用户有可能没配置姓名
                        strAllTo += "<mailbox>" + (char)0xA;
                        strAllTo += "  <name" + (char)0X3E + strAddressTemp + (char)0X3E + (char)0xA;
                        strAllTo += "  <email" + (char)0X3E + strDisplayName + (char)0X3E + (char)0xA;
                        strAllTo += "</mailbox>";
                    }
                    strAllTo += strToEnd;
                    strContent = strContent.Insert(nToBegin, strAllTo);
                }
                catch { }


                //更改主题
                try
                {
                    String strSubjectBegin = "<title>";
                    String strSubjectEnd = "</title>";
                    // Only the first <title> pair is replaced. A null Subject concatenates as
                    // empty, leaving an empty title after the prefix character.
                    int nSubBeg = strContent.IndexOf(strSubjectBegin, 0);
                    int nSubEnd = strContent.IndexOf(strSubjectEnd, nSubBeg);
                    nSubEnd += strSubjectEnd.Length;
                    strContent = strContent.Remove(nSubBeg, nSubEnd - nSubBeg);
                    string strSubject = strSubjectBegin + (char)0x29C9 +
                        mapiMessage.Subject + strSubjectEnd;
                    strContent = strContent.Insert(nSubBeg, strSubject);
                }
                catch { }


                //从winmail.dat文件获取发送时间，替换邮件结构
                try
                {
                    //处理会议组织时间
                    String strMeetingTimeBegin = "<meeting_location>";
                    String strMeetingTimeEnd = "</meeting_location>";
                    // This element is filled with the delivery time. Year, month, day, hour,
                    // minute and second each come from ToString() with no padding, so a minute of
                    // 5 prints as 5 rather than 05.
                    int nMeetingBegin = strContent.IndexOf(strMeetingTimeBegin, 0);
                    int nMeetingEnd = strContent.IndexOf(strMeetingTimeEnd, nMeetingBegin);
                    nMeetingEnd += strMeetingTimeEnd.Length;
                    strContent = strContent.Remove(nMeetingBegin, nMeetingEnd - nMeetingBegin);

                    String strSendDate = mapiMessage.DeliveryTime.Year.ToString() + (char)0X2D + mapiMessage.DeliveryTime.Month.ToString() + (char)0X2D
                        + mapiMessage.DeliveryTime.Day.ToString() + (char)0X20 + mapiMessage.DeliveryTime.Hour.ToString()
                        + (char)0X3A + mapiMessage.DeliveryTime.Minute.ToString() + (char)0X3A + mapiMessage.DeliveryTime.Second.ToString();

                    String strTempSendTime = String.Empty;
                    strTempSendTime = strMeetingTimeBegin + (char)0x29C9 + strSendDate + strMeetingTimeEnd;
                    strContent = strContent.Insert(nMeetingBegin, strTempSendTime);
                }
                catch { }


                //写入发送时间
                try
                {
                    String strReplyBegin = "<replyto>";
                    String strReplyEnd = "</replyto>";
                    // The replyto element receives the same unpadded delivery-time string as the
                    // meeting_location element.
                    int nReplyBegin = strContent.IndexOf(strReplyBegin, 0);
                    int nReplyEnd = strContent.IndexOf(strReplyEnd, nReplyBegin);
                    nReplyEnd += strReplyEnd.Length;
                    strContent = strContent.Remove(nReplyBegin, nReplyEnd - nReplyBegin);

                    String strSendDate = mapiMessage.DeliveryTime.Year.ToString() + (char)0X2D + mapiMessage.DeliveryTime.Month.ToString() + (char)0X2D
                        + mapiMessage.DeliveryTime.Day.ToString() + (char)0X20 + mapiMessage.DeliveryTime.Hour.ToString()
                        + (char)0X3A + mapiMessage.DeliveryTime.Minute.ToString() + (char)0X3A + mapiMessage.DeliveryTime.Second.ToString();

                    String strReplyTime = String.Empty;
                    strReplyTime = strReplyBegin + (char)0x29C9 + strSendDate + strReplyEnd;
                    strContent = strContent.Insert(nReplyBegin, strReplyTime);
                }
                catch { }


                //写入发送时间
                try
                {
                    String strImportanceBegin = "<importance>";
                    String strImportanceEnd = "</importance>";
                    // The importance element also receives the unpadded delivery-time string,
                    // built the same way as the two sections above.
                    int nImportBegin = strContent.IndexOf(strImportanceBegin, 0);
                    int nImportEnd = strContent.IndexOf(strImportanceEnd, nImportBegin);
                    nImportEnd += strImportanceEnd.Length;
                    strContent = strContent.Remove(nImportBegin, nImportEnd - nImportBegin);

                    String strSendDate = mapiMessage.DeliveryTime.Year.ToString() + (char)0X2D + mapiMessage.DeliveryTime.Month.ToString() + (char)0X2D
                        + mapiMessage.DeliveryTime.Day.ToString() + (char)0X20 + mapiMessage.DeliveryTime.Hour.ToString()
                        + (char)0X3A + mapiMessage.DeliveryTime.Minute.ToString() + (char)0X3A + mapiMessage.DeliveryTime.Second.ToString();

                    String strImportTime = String.Empty;
                    strImportTime = strImportanceBegin + (char)0x29C9 + strSendDate + strImportanceEnd;
                    strContent = strContent.Insert(nImportBegin, strImportTime);
                }
                catch { }


                //处理HTML正文格式标记
                if (mapiMessage.BodyType == BodyContentType.Html)
                {
                    try
                    {
                        String strFormatBegin = ((char)0x24C5).ToString();
                        String strFormatEnd = ((char)0x24C6).ToString();
                        // The whole span between the two format markers is replaced by the begin
                        // marker, one fixed character and the end marker.
                        int nFormatBegin = strContent.IndexOf(strFormatBegin, 0);
                        int nFormatEnd = strContent.IndexOf(strFormatEnd, nFormatBegin);
                        nFormatEnd += strFormatEnd.Length;
                        strContent = strContent.Remove(nFormatBegin, nFormatEnd - nFormatBegin);
                        String strFormat = strFormatBegin + (char)0x24C7 + strFormatEnd;
                        strContent = strContent.Insert(nFormatBegin, strFormat);
                    }
                    catch { }
                }
                // GetBytes writes no preamble. A byte-order mark in the template survives only
                // because GetString decoded it into a character that is re-encoded here.
                File.WriteAllBytes(strOutputFile, Encoding.UTF8.GetBytes(strContent));
            }
            catch
            {
                // A missing template or an unwritable output file fails the export for the caller.
                throw;
            }
        }

    }
}
