// Stands in for Aspose.Email.Mapi (MapiMessage read from a TNEF winmail.dat and its attachments):
// a working replacement built on MimeKit's TNEF reader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;
using MimeKit.Tnef;

namespace Aspose.Email.Mapi
{
    public enum BodyContentType
    {
        PlainText,
        Html
    }

    public static class MapiPropertyTag
    {
        public const long PR_ATTACH_CONTENT_ID = 0x3712001E;
        public const long PR_ATTACH_CONTENT_ID_W = 0x3712001F;
    }

    public class MapiProperty
    {
        readonly string value;

        internal MapiProperty(string value)
        {
            this.value = value;
        }

        public string GetString()
        {
            return value;
        }
    }

    public class MapiPropertyCollection : Dictionary<long, MapiProperty>
    {
    }

    public class MailConversionOptions
    {
        public bool ConvertAsTnef { get; set; }
    }

    public class MapiConversionOptions
    {
        public static MapiConversionOptions UnicodeFormat => new MapiConversionOptions();
    }

    public class MapiAttachment
    {
        readonly AttachmentBase part;

        internal MapiAttachment(AttachmentBase part)
        {
            this.part = part;
            if (part.ContentId != null)
                Properties.Add(MapiPropertyTag.PR_ATTACH_CONTENT_ID_W, new MapiProperty(part.ContentId));
        }

        /// <summary>
        /// In this stub all three names come from the content type's name parameter. In
        /// Aspose.Email they are read from separate MAPI properties (display name, long file name
        /// and short 8.3 file name) and can differ.
        /// </summary>
        public string DisplayName => part.ContentType.Name;

        public string LongFileName => part.ContentType.Name;

        public string FileName => part.ContentType.Name;

        // Like ".pdf"; null when the name has none.
        public string Extension => string.IsNullOrEmpty(Path.GetExtension(FileName ?? "")) ? null : Path.GetExtension(FileName);

        public string MimeTag => part.ContentType.MediaType;

        public MapiPropertyCollection Properties { get; } = new MapiPropertyCollection();

        public void Save(string path)
        {
            part.Save(path);
        }
    }

    public class MapiAttachmentCollection : List<MapiAttachment>
    {
    }

    public class MapiMessage
    {
        readonly MimeMessage mime;

        MapiMessage(MimeMessage mime)
        {
            this.mime = mime;
            Subject = mime.Subject;
            ConversationTopic = mime.Subject;
            Body = mime.TextBody ?? "";
            BodyHtml = mime.HtmlBody ?? "";
            DeliveryTime = mime.Date.LocalDateTime;
            DisplayTo = Names(mime.To);
            DisplayCc = Names(mime.Cc);
            DisplayBcc = Names(mime.Bcc);
            var mail = MailMessage.FromMime(mime);
            foreach (var part in mail.Attachments.Cast<AttachmentBase>().Concat(mail.LinkedResources))
                Attachments.Add(new MapiAttachment(part));
        }

        public string Subject { get; set; }

        public string ConversationTopic { get; private set; }

        public string Body { get; }

        public string BodyHtml { get; }

        public BodyContentType BodyType => BodyHtml.Length > 0 ? BodyContentType.Html : BodyContentType.PlainText;

        public DateTime DeliveryTime { get; private set; }

        public string DisplayTo { get; }

        public string DisplayCc { get; }

        public string DisplayBcc { get; }

        public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection();

        // Reads a winmail.dat; the conversation topic and delivery time come from its MAPI properties.
        public static MapiMessage LoadFromTnef(string path)
        {
            MapiMessage message;
            using (var check = new BinaryReader(File.OpenRead(path)))
                if (check.BaseStream.Length < 4 || check.ReadInt32() != 0x223E9F78)
                    throw new InvalidDataException("Not a TNEF file: " + path);
            using (var stream = File.OpenRead(path))
                message = new MapiMessage(new TnefPart { Content = new MimeContent(stream) }.ConvertToMessage());
            using (var stream = File.OpenRead(path))
            using (var reader = new TnefReader(stream))
            {
                while (reader.ReadNextAttribute() && reader.AttributeLevel == TnefAttributeLevel.Message)
                {
                    if (reader.AttributeTag != TnefAttributeTag.MapiProperties)
                        continue;
                    var prop = reader.TnefPropertyReader;
                    while (prop.ReadNextProperty())
                    {
                        if (prop.PropertyTag.Id == TnefPropertyId.ConversationTopic)
                            message.ConversationTopic = prop.ReadValueAsString();
                        else if (prop.PropertyTag.Id == TnefPropertyId.MessageDeliveryTime)
                            message.DeliveryTime = prop.ReadValueAsDateTime().ToLocalTime();
                    }
                }
            }
            return message;
        }

        /// <summary>
        /// The options argument is ignored here. In Aspose.Email it selects the format, such as
        /// Unicode, of the MAPI message that is built.
        /// </summary>
        public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options)
        {
            return new MapiMessage(message.ToMime());
        }

        /// <summary>
        /// ConvertAsTnef is ignored in this stub. In Aspose.Email it makes the result keep the
        /// message as TNEF.
        /// </summary>
        public MailMessage ToMailMessage(MailConversionOptions options)
        {
            var message = MailMessage.FromMime(mime);
            message.Subject = Subject;
            return message;
        }

        static string Names(InternetAddressList list)
        {
            return string.Join("; ", list.Mailboxes.Select(m => string.IsNullOrEmpty(m.Name) ? m.Address : m.Name));
        }
    }
}
