// Stands in for Aspose.Email (MailMessage and its parts, save options, licence, printing): a working replacement
// built on MimeKit (MIME), MsgKit (MSG write) and MsgReader (MSG read); HTML and MHT by own code. Licences are always refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using MimeKit;

namespace Aspose.Email
{
    public class MailAddress
    {
        internal MailAddress(string address, string displayName)
        {
            Address = address ?? "";
            DisplayName = displayName ?? "";
        }

        public string Address { get; }

        // The part of the address before '@'.
        public string User => Address.IndexOf('@') < 0 ? Address : Address.Substring(0, Address.IndexOf('@'));

        internal string DisplayName { get; }

        public override string ToString()
        {
            return DisplayName.Length > 0 && DisplayName != Address ? DisplayName + " <" + Address + ">" : Address;
        }
    }

    public class MailAddressCollection : List<MailAddress>
    {
        public override string ToString()
        {
            return string.Join(", ", this);
        }
    }

    public class AttachmentBase
    {
        internal byte[] Data;
        internal string ContentId;

        internal AttachmentBase(string name, string mediaType, byte[] data, string contentId)
        {
            ContentType = new System.Net.Mime.ContentType(mediaType ?? "application/octet-stream") { Name = name };
            Data = data ?? new byte[0];
            ContentId = contentId;
        }

        public System.Net.Mime.ContentType ContentType { get; }

        public void Save(string path)
        {
            File.WriteAllBytes(path, Data);
        }

        internal MimePart ToMimePart(bool inline)
        {
            return new MimePart(ContentType.MediaType)
            {
                ContentDisposition = new ContentDisposition(inline ? ContentDisposition.Inline : ContentDisposition.Attachment),
                FileName = ContentType.Name,
                ContentId = ContentId,
                Content = new MimeContent(new MemoryStream(Data)),
                ContentTransferEncoding = ContentEncoding.Base64
            };
        }
    }

    public class Attachment : AttachmentBase
    {
        internal Attachment(string name, string mediaType, byte[] data, string contentId) : base(name, mediaType, data, contentId)
        {
        }

        public string Name => ContentType.Name;
    }

    public class LinkedResource : AttachmentBase
    {
        internal LinkedResource(string name, string mediaType, byte[] data, string contentId) : base(name, mediaType, data, contentId)
        {
        }
    }

    public class AttachmentCollection : List<Attachment>
    {
    }

    public class LinkedResourceCollection : List<LinkedResource>
    {
    }

    public class SaveOptions
    {
        public static readonly SaveOptions DefaultMsgUnicode = new SaveOptions();
        public static readonly SaveOptions DefaultEml = new SaveOptions();
        public static readonly SaveOptions DefaultHtml = new SaveOptions();
        public static readonly SaveOptions DefaultMhtml = new SaveOptions();
    }

    public class License
    {
        // No licence is ever accepted.
        public void SetLicense(Stream stream)
        {
            // Every licence, valid or not, is refused with an exception here, whereas
            // Aspose.Email's SetLicense accepts a valid licence.
            throw new InvalidOperationException("Aspose.Email licence refused: this build has no licence.");
        }
    }

    public class MailMessage
    {
        internal string Body;

        public string Subject { get; set; }

        public MailAddressCollection From { get; } = new MailAddressCollection();

        public MailAddressCollection To { get; } = new MailAddressCollection();

        public MailAddressCollection CC { get; } = new MailAddressCollection();

        public MailAddressCollection Bcc { get; } = new MailAddressCollection();

        public DateTime Date { get; set; }

        public AttachmentCollection Attachments { get; } = new AttachmentCollection();

        public LinkedResourceCollection LinkedResources { get; } = new LinkedResourceCollection();

        public string HtmlBody { get; set; }

        public Encoding BodyEncoding { get; set; }

        // Reads an Outlook MSG file.
        public static MailMessage Load(string path)
        {
            // Only Outlook MSG files are read here, whereas Aspose.Email's MailMessage.Load also
            // takes EML and MHTML files.
            using (var msg = new MsgReader.Outlook.Storage.Message(path))
            {
                var message = new MailMessage { Subject = msg.Subject, Body = msg.BodyText, HtmlBody = msg.BodyHtml };
                if (msg.SentOn.HasValue)
                    message.Date = msg.SentOn.Value.LocalDateTime;
                if (msg.Sender != null && msg.Sender.Email != null)
                    message.From.Add(new MailAddress(msg.Sender.Email, msg.Sender.DisplayName));
                foreach (var r in msg.Recipients)
                {
                    var list = r.Type == MsgReader.Outlook.RecipientType.Cc ? message.CC : r.Type == MsgReader.Outlook.RecipientType.Bcc ? message.Bcc : message.To;
                    list.Add(new MailAddress(r.Email, r.DisplayName));
                }
                foreach (var a in msg.Attachments.OfType<MsgReader.Outlook.Storage.Attachment>())
                {
                    if (a.IsInline && !string.IsNullOrEmpty(a.ContentId))
                        message.LinkedResources.Add(new LinkedResource(a.FileName, a.MimeType, a.Data, a.ContentId));
                    else
                        message.Attachments.Add(new Attachment(a.FileName, a.MimeType, a.Data, a.ContentId));
                }
                return message;
            }
        }

        public void Save(string path, SaveOptions options)
        {
            if (options == SaveOptions.DefaultHtml)
            {
                File.WriteAllText(path, HtmlDocument());
                return;
            }
            var mime = ToMime();
            if (options == SaveOptions.DefaultMhtml)
            {
                var related = new MultipartRelated { new TextPart("html") { Text = HtmlDocument() } };
                foreach (var r in LinkedResources)
                    related.Add(r.ToMimePart(true));
                mime.Body = related;
            }
            if (options != SaveOptions.DefaultMsgUnicode)
            {
                mime.WriteTo(path);
                return;
            }
            using (var eml = new MemoryStream())
            using (var msg = File.Create(path))
            {
                mime.WriteTo(eml);
                eml.Position = 0;
                MsgKit.Converter.ConvertEmlToMsg(eml, msg);
            }
        }

        internal static MailMessage FromMime(MimeMessage mime)
        {
            var message = new MailMessage { Subject = mime.Subject, Body = mime.TextBody, HtmlBody = mime.HtmlBody, Date = mime.Date.LocalDateTime };
            AddAddresses(message.From, mime.From);
            AddAddresses(message.To, mime.To);
            AddAddresses(message.CC, mime.Cc);
            AddAddresses(message.Bcc, mime.Bcc);
            foreach (var part in mime.BodyParts.OfType<MimePart>())
            {
                if (part is TextPart && !part.IsAttachment)
                    continue;
                var data = new MemoryStream();
                part.Content?.DecodeTo(data);
                string name = part.FileName ?? part.ContentType.Name;
                if (!part.IsAttachment && part.ContentId != null)
                    message.LinkedResources.Add(new LinkedResource(name, part.ContentType.MimeType, data.ToArray(), part.ContentId));
                else
                    message.Attachments.Add(new Attachment(name, part.ContentType.MimeType, data.ToArray(), part.ContentId));
            }
            return message;
        }

        static void AddAddresses(MailAddressCollection target, InternetAddressList source)
        {
            foreach (var mailbox in source.Mailboxes)
                target.Add(new MailAddress(mailbox.Address, mailbox.Name));
        }

        static void AddAddresses(InternetAddressList target, MailAddressCollection source)
        {
            foreach (var address in source)
                target.Add(new MailboxAddress(address.DisplayName, address.Address));
        }

        internal MimeMessage ToMime()
        {
            var mime = new MimeMessage { Subject = Subject ?? "" };
            if (Date.Year > 1)
                mime.Date = new DateTimeOffset(Date);
            AddAddresses(mime.From, From);
            AddAddresses(mime.To, To);
            AddAddresses(mime.Cc, CC);
            AddAddresses(mime.Bcc, Bcc);
            var builder = new BodyBuilder { TextBody = Body, HtmlBody = string.IsNullOrEmpty(HtmlBody) ? null : HtmlBody };
            foreach (var r in LinkedResources)
                builder.LinkedResources.Add(r.ToMimePart(true));
            foreach (var a in Attachments)
                builder.Attachments.Add(a.ToMimePart(false));
            mime.Body = builder.ToMessageBody();
            return mime;
        }

        // The HTML body, or the text body as HTML.
        internal string BodyAsHtml()
        {
            if (!string.IsNullOrEmpty(HtmlBody))
                return HtmlBody;
            return "<html><head><meta charset=\"utf-8\"/></head><body><pre>" + WebUtility.HtmlEncode(Body ?? "") + "</pre></body></html>";
        }

        // The body as an HTML document, with the message headers above it.
        string HtmlDocument()
        {
            string head = "<div><b>From:</b> " + WebUtility.HtmlEncode(From.ToString()) + "<br/><b>To:</b> " + WebUtility.HtmlEncode(To.ToString());
            if (CC.Count > 0)
                head += "<br/><b>Cc:</b> " + WebUtility.HtmlEncode(CC.ToString());
            head += "<br/><b>Date:</b> " + Date + "<br/><b>Subject:</b> " + WebUtility.HtmlEncode(Subject ?? "") + "</div><hr/>";
            string body = BodyAsHtml();
            int start = body.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
            int end = start < 0 ? -1 : body.IndexOf('>', start);
            return end < 0 ? "<html><body>" + head + body + "</body></html>" : body.Insert(end + 1, head);
        }
    }
}

namespace Aspose.Email.Printing
{
    public enum MessageFormattingFlags
    {
        None
    }

    public enum PrintFormat
    {
        Html
    }

    // Plain stand-in for the renderer: writes the message's document as HTML.
    public class MailPrinter
    {
        public MessageFormattingFlags FormattingFlags { get; set; }

        public void Print(MailMessage message, string path, PrintFormat format)
        {
            File.WriteAllText(path, message.BodyAsHtml());
        }
    }
}
