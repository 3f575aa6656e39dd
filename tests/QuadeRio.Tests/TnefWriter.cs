// Test helper: writes a small winmail.dat (TNEF, MS-OXTNEF) because MimeKit reads TNEF but has no writer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QuadeRio.Tests
{
    public static class TnefWriter
    {
        // Addresses are "Name <addr>" or "addr"; to[] are To recipients. textBody (attBody), htmlBody (PR_HTML) and
        // attachmentName may be null. attSubject, attBody and PR_HTML are code page 1252; MAPI strings are UTF-16.
        public static void Write(string path, string subject, string from, string[] to, string textBody, string htmlBody, string attachmentName, byte[] attachmentData, DateTime date)
        {
            // The whole stream is built in memory and written to path in one call at the end, so
            // nothing reaches disk if an earlier step throws.
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            // BinaryWriter always writes little-endian, so the 32-bit TNEF signature and the
            // 16-bit key after it land in the byte order the format uses.
            w.Write(0x223E9F78);
            w.Write((ushort)0x0001);
            Attribute(w, 1, 0x00089006, BitConverter.GetBytes(0x00010000));       // attTnefVersion
            Attribute(w, 1, 0x00069007, new byte[] { 0xE4, 0x04, 0, 0, 0, 0, 0, 0 }); // attOemCodepage 1252
            Attribute(w, 1, 0x00078008, Ansi("IPM.Microsoft Mail.Note"));           // attMessageClass
            Attribute(w, 1, 0x00018004, Ansi(subject));                             // attSubject
            Attribute(w, 1, 0x00038005, Date(date));                                // attDateSent
            // A null textBody simply omits this attribute; a null htmlBody is handled the same way
            // further down.
            if (textBody != null)
                Attribute(w, 1, 0x0002800C, Ansi(textBody));                        // attBody

            // Each recipient becomes one property row, and names collects the display names that
            // are later joined with "; " into a single message property.
            var rows = new List<byte[]>();
            var names = new List<string>();
            foreach (string recipient in to)
            {
                Split(recipient, out string name, out string addr);
                names.Add(name);
                rows.Add(Props(Long(0x0C15, 1), Text(0x3001, name), Text(0x3002, "SMTP"), Text(0x3003, addr), Text(0x39FE, addr)));
            }
            // The table is a 32-bit row count followed by the rows, and each row also starts with
            // its own property count from Props.
            Attribute(w, 1, 0x00069004, Concat(BitConverter.GetBytes(rows.Count), Concat(rows.ToArray())));  // attRecipTable

            // The sender goes through the same parsing as the recipients, and its name and address
            // are each written under three property ids.
            Split(from, out string fromName, out string fromAddr);
            var props = new List<byte[]>
            {
                Text(0x0037, subject), Text(0x0070, subject), Text(0x0E04, string.Join("; ", names)),
                Text(0x0C1A, fromName), Text(0x0C1E, "SMTP"), Text(0x0C1F, fromAddr),
                Text(0x0042, fromName), Text(0x0064, "SMTP"), Text(0x0065, fromAddr),
                Time(0x0039, date), Time(0x0E06, date)
            };
            if (htmlBody != null)
                props.Add(Binary(0x1013, Encoding.GetEncoding(1252).GetBytes(htmlBody)));   // PR_HTML
            Attribute(w, 1, 0x00069003, Props(props.ToArray()));                  // attMsgProps

            // Attachment attributes use level 2 and are written only when a name is given;
            // attachmentData must then be non-null, because Attribute enumerates it.
            if (attachmentName != null)
            {
                // Builds a 14-byte rendering record: a 16-bit 1, a 32-bit -1 and eight zero bytes.
                var rend = Concat(BitConverter.GetBytes((ushort)1), BitConverter.GetBytes(-1), new byte[8]);
                Attribute(w, 2, 0x00069002, rend);                                  // attAttachRenddata
                Attribute(w, 2, 0x00018010, Ansi(attachmentName));                  // attAttachTitle
                Attribute(w, 2, 0x0006800F, attachmentData);                        // attAttachData
                Attribute(w, 2, 0x00069005, Props(Long(0x3705, 1), Text(0x3001, attachmentName),
                    Text(0x3704, attachmentName), Text(0x3707, attachmentName),
                    Text(0x3703, Path.GetExtension(attachmentName))));               // attAttachment
            }
            File.WriteAllBytes(path, stream.ToArray());
        }

        /// <summary>
        /// Each attribute is written as a level byte, a 32-bit tag, a 32-bit length, the data and a
        /// 16-bit checksum, which is the plain byte sum mod 65536; for example, the bytes 0xFF and
        /// 0x02 give 0x0101.
        /// </summary>
        static void Attribute(BinaryWriter w, byte level, int tag, byte[] data)
        {
            int sum = 0;
            foreach (byte b in data)
                sum += b;
            w.Write(level);
            w.Write(tag);
            w.Write(data.Length);
            w.Write(data);
            w.Write((ushort)(sum % 65536));
        }

        static void Split(string s, out string name, out string addr)
        {
            int i = s.IndexOf('<');
            name = i < 0 ? s.Trim() : s.Substring(0, i).Trim().Trim('"');
            addr = i < 0 ? s.Trim() : s.Substring(i + 1).TrimEnd('>', ' ');
        }

        /// <summary>
        /// The appended NUL keeps the code page 1252 string terminated inside the attribute data.
        /// </summary>
        static byte[] Ansi(string s) => Encoding.GetEncoding(1252).GetBytes(s + "\0");

        static byte[] Date(DateTime d)
        {
            // The 14 bytes hold seven 16-bit values in order, from the year first to the weekday
            // last, with Sunday as 0.
            var words = new[] { d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second, (int)d.DayOfWeek };
            var data = new byte[14];
            for (int i = 0; i < 7; i++)
                BitConverter.GetBytes((ushort)words[i]).CopyTo(data, i * 2);
            return data;
        }

        static byte[] Concat(params byte[][] parts)
        {
            var m = new MemoryStream();
            foreach (var p in parts)
                m.Write(p, 0, p.Length);
            return m.ToArray();
        }

        /// <summary>
        /// A property list is a 32-bit entry count followed by the entries, concatenated.
        /// </summary>
        static byte[] Props(params byte[][] props) => Concat(BitConverter.GetBytes(props.Length), Concat(props));

        /// <summary>
        /// The id takes the high 16 bits and the type the low 16, so id 0x3001 with type 0x001F
        /// gives 0x3001001F.
        /// </summary>
        static byte[] Tag(int type, int id) => BitConverter.GetBytes((id << 16) | type);

        static byte[] Long(int id, int value) => Concat(Tag(0x0003, id), BitConverter.GetBytes(value));

        /// <summary>
        /// ToFileTimeUtc gives a 64-bit file time and does not adjust the value by its Kind.
        /// </summary>
        static byte[] Time(int id, DateTime d) => Concat(Tag(0x0040, id), BitConverter.GetBytes(d.ToFileTimeUtc()));

        /// <summary>
        /// Strings are UTF-16 with a two-byte NUL, so "ab" yields six data bytes.
        /// </summary>
        static byte[] Text(int id, string s) => Variable(0x001F, id, Encoding.Unicode.GetBytes(s + "\0"));

        static byte[] Binary(int id, byte[] data) => Variable(0x0102, id, data);

        static byte[] Variable(int type, int id, byte[] data)
        {
            // Pads the value to a 4-byte boundary: six data bytes get two zero bytes, and eight
            // get none.
            var padding = new byte[(4 - data.Length % 4) % 4];
            // A variable-size entry is the tag, a value count of 1, the byte length, the data and
            // then the padding; the stored length does not include the padding.
            return Concat(Tag(type, id), BitConverter.GetBytes(1), BitConverter.GetBytes(data.Length), data, padding);
        }
    }
}
