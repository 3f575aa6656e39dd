// Stands in for Aspose.Email.Storage: mboxrd writer (working replacement, own code) and PersonalStorage, a plain
// stand-in for PST: no served package writes Outlook's format, so the store is one ZIP file of folders holding N.eml messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email.Mapi;
using ICSharpCode.SharpZipLib.Zip;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
    public class MboxrdStorageWriter : IDisposable
    {
        readonly Stream stream;

        public MboxrdStorageWriter(string path, bool append)
        {
            stream = new FileStream(path, append ? FileMode.Append : FileMode.Create);
        }

        // A "From " separator line, then the message with every line matching ">*From " quoted by one more '>'.
        public void WriteMessage(MailMessage message)
        {
            var options = FormatOptions.Default.Clone();
            options.NewLineFormat = NewLineFormat.Unix;
            var mime = new MemoryStream();
            message.ToMime().WriteTo(options, mime);
            var latin1 = Encoding.GetEncoding(28591);
            DateTime date = message.Date.ToUniversalTime();
            string sender = message.From.Count > 0 && message.From[0].Address.Length > 0 ? message.From[0].Address : "MAILER-DAEMON";
            var text = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "From {0} {1:ddd MMM} {2,2} {1:HH:mm:ss yyyy}\n", sender, date, date.Day));
            foreach (string line in latin1.GetString(mime.ToArray()).TrimEnd('\n').Split('\n'))
                text.Append(Regex.IsMatch(line, "^>*From ") ? ">" + line : line).Append('\n');
            text.Append('\n');
            byte[] bytes = latin1.GetBytes(text.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }
}

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Ansi,
        Unicode
    }

    public enum StandardIpmFolder
    {
        Appointments,
        Inbox
    }

    public class MessageStore
    {
        internal string DisplayName = "";

        public void ChangeDisplayName(string name)
        {
            DisplayName = name;
        }
    }

    public class FolderInfo
    {
        readonly PersonalStorage storage;
        readonly string path;
        readonly Dictionary<string, FolderInfo> subFolders = new Dictionary<string, FolderInfo>();
        int messageCount;

        internal FolderInfo(PersonalStorage storage, string path)
        {
            this.storage = storage;
            this.path = path;
        }

        // null when there is no subfolder of that name.
        public FolderInfo GetSubFolder(string name)
        {
            return subFolders.TryGetValue(name, out FolderInfo folder) ? folder : null;
        }

        // Returns the existing subfolder when the name is taken.
        public FolderInfo AddSubFolder(string name)
        {
            FolderInfo folder = GetSubFolder(name);
            if (folder == null)
            {
                folder = new FolderInfo(storage, path + name + "/");
                subFolders.Add(name, folder);
                storage.WriteEntry(folder.path, null);
            }
            return folder;
        }

        // Returns the entry id: the message's name inside the container.
        public string AddMessage(MapiMessage message)
        {
            string entryId = path + (++messageCount) + ".eml";
            var data = new MemoryStream();
            message.ToMailMessage(null).ToMime().WriteTo(data);
            storage.WriteEntry(entryId, data.ToArray());
            return entryId;
        }
    }

    public class PersonalStorage : IDisposable
    {
        readonly ZipOutputStream zip;
        readonly FolderInfo root;
        readonly Dictionary<StandardIpmFolder, FolderInfo> predefined = new Dictionary<StandardIpmFolder, FolderInfo>();

        PersonalStorage(string path)
        {
            zip = new ZipOutputStream(File.Create(path));
            root = new FolderInfo(this, "");
        }

        public MessageStore Store { get; } = new MessageStore();

        public FolderInfo RootFolder
        {
            get { return root; }
        }

        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            return new PersonalStorage(path);
        }

        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder folder)
        {
            return predefined[folder] = root.AddSubFolder(name);
        }

        public FolderInfo GetPredefinedFolder(StandardIpmFolder folder)
        {
            return predefined.TryGetValue(folder, out FolderInfo info) ? info : CreatePredefinedFolder(folder.ToString(), folder);
        }

        // A folder is an entry whose name ends with '/' (data null).
        internal void WriteEntry(string name, byte[] data)
        {
            zip.PutNextEntry(new ZipEntry(name));
            if (data != null)
                zip.Write(data, 0, data.Length);
            zip.CloseEntry();
        }

        // The store's display name is kept as the container's comment.
        public void Dispose()
        {
            zip.SetComment(Store.DisplayName);
            zip.Dispose();
        }
    }
}
