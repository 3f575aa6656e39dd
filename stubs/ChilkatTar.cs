// Stands in for Chilkat.Tar: a working replacement through SharpZipLib.
// UnlockComponent is a trial unlock and stays in force: it always answers false.
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Chilkat
{
    public class Tar
    {
        private readonly List<string> roots = new List<string>();

        public string WriteFormat { get; set; }

        public bool UnlockComponent(string code)
        {
            return false;
        }

        public bool AddDirRoot(string dir)
        {
            dir = dir.Replace('\\', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
            if (!Directory.Exists(dir))
            {
                return false;
            }
            roots.Add(dir);
            return true;
        }

        // Entry names start with the added directory's own name (relative to its parent).
        public bool WriteTarGz(string path)
        {
            using (TarOutputStream tar = new TarOutputStream(new GZipOutputStream(File.Create(path)), Encoding.UTF8))
            {
                foreach (string root in roots)
                {
                    int start = Path.GetDirectoryName(root).Length + 1;
                    List<string> paths = new List<string> { root };
                    paths.AddRange(Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories));
                    foreach (string entryPath in paths)
                    {
                        TarEntry entry = TarEntry.CreateEntryFromFile(entryPath);
                        entry.Name = entryPath.Substring(start).Replace('\\', '/') + (entry.IsDirectory ? "/" : "");
                        entry.TarHeader.Mode = entry.IsDirectory ? 493 : 420; // 0755, 0644
                        tar.PutNextEntry(entry);
                        if (!entry.IsDirectory)
                        {
                            using (FileStream file = File.OpenRead(entryPath))
                            {
                                file.CopyTo(tar);
                            }
                        }
                        tar.CloseEntry();
                    }
                }
            }
            // Failures throw here instead of giving false as Chilkat's methods do, and WriteFormat
            // is ignored.
            return true;
        }
    }
}
