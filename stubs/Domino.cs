// Stands in for the Lotus Notes client's Domino classes (a host program): a plain stand-in.
// A database is a ZIP container file: doc-N/items.txt (name=value), doc-N/body.txt, doc-N/folder.txt, doc-N/files/<name>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace Domino
{
    public enum ACLLEVEL { ACLLEVEL_READER }
    public enum EOL_TYPE { EOL_NONE }
    public enum EMBED_TYPE { EMBED_ATTACHMENT }
    public enum MIME_ENCODING { ENC_IDENTITY_8BIT }

    public class NotesSession
    {
        public string NotesVersion
        {
            // A fixed release string, whereas the real session reports the release of the
            // installed client.
            get { return "Release 9.0.1"; }
        }

        /// <summary>
        /// Any password is accepted here, whereas the real session refuses a wrong ID password with
        /// an error.
        /// </summary>
        public void Initialize(string password)
        {
        }

        // The Notes client owns its templates: the handle needs no file.
        public NotesDatabase GetDatabase(string server, string path, bool createOnFail)
        {
            return new NotesDatabase(path);
        }

        public NotesStream CreateStream()
        {
            return new NotesStream();
        }
    }

    public class NotesSessionClass : NotesSession
    {
    }

    public class NotesStream
    {
        internal StringBuilder Text = new StringBuilder();

        public int WriteText(string text, EOL_TYPE eol)
        {
            Text.Append(text);
            return text.Length;
        }
    }

    public class NotesDatabase
    {
        private readonly string path;
        private readonly List<NotesDocument> saved = new List<NotesDocument>();

        internal NotesDatabase(string path)
        {
            this.path = path;
        }

        public NotesDatabase CreateFromTemplate(string server, string path, bool inherit, int maxSize)
        {
            NotesDatabase database = new NotesDatabase(Path.HasExtension(path) ? path : path + ".nsf");
            database.Write();
            return database;
        }

        /// <summary>
        /// Nothing is recorded here, whereas the real call adds the name to the database's access
        /// control list.
        /// </summary>
        public void GrantAccess(string name, ACLLEVEL level)
        {
        }

        public NotesDocument CreateDocument()
        {
            return new NotesDocument(this);
        }

        internal void Save(NotesDocument document)
        {
            if (!saved.Contains(document))
            {
                saved.Add(document);
            }
            Write();
        }

        // Rewrites the whole container, so the file is complete after every save.
        private void Write()
        {
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
            {
                for (int i = 0; i < saved.Count; i++)
                {
                    NotesDocument document = saved[i];
                    string prefix = "doc-" + (i + 1) + "/";
                    StringBuilder items = new StringBuilder();
                    foreach (KeyValuePair<string, object> item in document.Items)
                    {
                        items.Append(item.Key + "=" + item.Value + "\r\n");
                    }
                    Add(zip, prefix + "items.txt", Encoding.UTF8.GetBytes(items.ToString()));
                    if (document.Body != null)
                    {
                        Add(zip, prefix + "body.txt", Encoding.UTF8.GetBytes(document.Body));
                    }
                    if (document.Folder != null)
                    {
                        Add(zip, prefix + "folder.txt", Encoding.UTF8.GetBytes(document.Folder));
                    }
                    foreach (KeyValuePair<string, byte[]> file in document.Files)
                    {
                        Add(zip, prefix + "files/" + file.Key, file.Value);
                    }
                }
            }
        }

        private static void Add(ZipOutputStream zip, string name, byte[] data)
        {
            zip.PutNextEntry(new ZipEntry(name));
            zip.Write(data, 0, data.Length);
            zip.CloseEntry();
        }
    }

    public class NotesDocument
    {
        private readonly NotesDatabase database;
        private bool isSaved;
        internal Dictionary<string, object> Items = new Dictionary<string, object>();
        internal Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        internal string Body;
        internal string Folder;

        internal NotesDocument(NotesDatabase database)
        {
            this.database = database;
        }

        public NotesItem ReplaceItemValue(string name, object value)
        {
            Items[name] = value;
            return new NotesItem();
        }

        public NotesMIMEEntity CreateMIMEEntity(string itemName)
        {
            return new NotesMIMEEntity(this);
        }

        public NotesRichTextItem CreateRichTextItem(string name)
        {
            return new NotesRichTextItem(this);
        }

        public bool Save(bool force, bool makeResponse, bool markRead)
        {
            database.Save(this);
            isSaved = true;
            return true;
        }

        public void PutInFolder(string name, bool create)
        {
            Folder = name;
            if (isSaved)
            {
                database.Save(this);
            }
        }
    }

    public class NotesItem
    {
    }

    public class NotesRichTextItem : NotesItem
    {
        private readonly NotesDocument document;

        internal NotesRichTextItem(NotesDocument document)
        {
            this.document = document;
        }

        public void EmbedObject(EMBED_TYPE type, string className, string source, string name)
        {
            document.Files[Path.GetFileName(source)] = File.ReadAllBytes(source);
        }
    }

    public class NotesMIMEEntity
    {
        private readonly NotesDocument document;

        internal NotesMIMEEntity(NotesDocument document)
        {
            this.document = document;
        }

        public void SetContentFromText(NotesStream stream, string contentType, MIME_ENCODING encoding)
        {
            document.Body = "Content-Type: " + contentType + "\r\n\r\n" + stream.Text;
        }
    }
}
