// Stands in for Aspose.Email's Exchange Web Services client (the Office 365 server and its sign-in): a plain stand-in
// that never contacts the URL. QUADERIO_MAILBOX_DIR names a local folder holding the mailbox (folders are directories).
using System;
using System.IO;
using System.Net;

namespace Aspose.Email.Clients.Exchange
{
    public class ExchangeMailboxInfo
    {
        public string RootUri { get; internal set; }
    }

    public class ExchangeFolderInfo
    {
        public string Uri { get; internal set; }
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public interface IEWSClient
    {
        bool UseSlashAsFolderSeparator { get; set; }

        ExchangeMailboxInfo GetMailboxInfo(string mailbox);

        ExchangeFolderInfo CreateFolder(string parentUri, string folderPath);

        string AppendMessage(string folderUri, MailMessage message);
    }

    public static class EWSClient
    {
        // Signing in fails, as with no connection, when no local mailbox folder is set.
        public static IEWSClient GetEWSClient(string url, NetworkCredential credentials)
        {
            string root = Environment.GetEnvironmentVariable("QUADERIO_MAILBOX_DIR");
            if (string.IsNullOrEmpty(root))
                throw new WebException("Unable to connect to " + url + ": QUADERIO_MAILBOX_DIR is not set.", WebExceptionStatus.ConnectFailure);
            Directory.CreateDirectory(root);
            return new LocalMailbox { Root = Path.GetFullPath(root) };
        }

        class LocalMailbox : IEWSClient
        {
            public string Root;

            public bool UseSlashAsFolderSeparator { get; set; }

            public ExchangeMailboxInfo GetMailboxInfo(string mailbox)
            {
                return new ExchangeMailboxInfo { RootUri = Root };
            }

            // Creates each '/'-separated level of the path below the parent; existing folders are kept.
            public ExchangeFolderInfo CreateFolder(string parentUri, string folderPath)
            {
                string dir = parentUri;
                foreach (string name in folderPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                    dir = Path.Combine(dir, name);
                Directory.CreateDirectory(dir);
                return new ExchangeFolderInfo { Uri = dir };
            }

            // Writes the message as the next free N.eml in the folder and returns its path.
            public string AppendMessage(string folderUri, MailMessage message)
            {
                int n = Directory.GetFiles(folderUri, "*.eml").Length + 1;
                while (File.Exists(Path.Combine(folderUri, n + ".eml")))
                    n++;
                string path = Path.Combine(folderUri, n + ".eml");
                message.Save(path, SaveOptions.DefaultEml);
                return path;
            }
        }
    }
}
