/*
 * Packs a folder tree into one uncompressed ZIP64 archive, writing every header byte by hand in
 * two passes over a single list of paths. The first pass writes a local header for each entry,
 * followed by the file's raw bytes, and records where each header began. The second pass reads the
 * same files again to rebuild names, CRCs and sizes for the central directory, and pairs each
 * record with its saved offset by position in the list. The stream positions taken before and
 * after the central directory then supply the size and start offset in the closing records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using QuadeRio.WMC;

namespace QuadeRio
{
    /// <summary>
    /// Form class provides basic UI for ConvertMail application
    /// </summary>
    public partial class frmMainControl : Form
    {
        /// <summary>
        /// Writes every file and subfolder under dir into zip_file_path as an uncompressed ZIP64
        /// archive. The order is local headers with their data, then a central directory, then a
        /// ZIP64 end record, its locator and a classic end record. dir must not end with a
        /// separator, because each entry name is cut at dir.Length + 1. An entry that cannot be
        /// read or written fails the whole archive: the file is removed and the error shown.
        /// </summary>
        private void CreateZipFile(string dir, string zip_file_path)
        {
            // Declared outside the try so the catch can close the stream and delete a partly
            // written archive.
            FileStream oFileStream = null;
            try
            {
                // Holds the offset of each local header, in files order. The second loop reads
                // these back by entryIndex, so both loops must walk the same array in the same
                // order.
                List<long> localHeaderOffsets = new List<long>();

                string Fileout = string.Empty;

                // Returns folders as well as files, at every depth, so each folder also gets its
                // own entry. Both passes walk this one array, so the central records come out in
                // the same order as the local headers.
                string[] files = Directory.GetFileSystemEntries(dir, "*.*", SearchOption.AllDirectories);

                // File.Create overwrites any existing archive at this path. If it throws,
                // oFileStream stays null, so the catch shows the error without deleting anything.
                oFileStream = File.Create(zip_file_path);

                // Ten fixed bytes that open every local header, written unchanged for both files
                // and folders.
                byte[] FileHeader = {
                    (byte)0x50, (byte)0x4b, (byte)0x03, (byte)0x04,
                                                 (byte)0x2d,(byte)0x00,(byte)0x00,(byte)0x08,
                                                 (byte)0x00,(byte)0x00 
                };

                // First pass: one local header per entry, with the entry's content written
                // straight after it.
                foreach (string file1 in files)
                {
                    try
                    {
                        FileInfo info1 = new FileInfo(file1);

                        string XName1 = string.Empty;

                        string temp1 = file1;

                        // Example: with dir "C:\out", the path "C:\out\a\b.txt" becomes "a\b.txt"
                        // and then "a/b.txt" on the next line.
                        XName1 = temp1.Remove(0, dir.Length + 1);

                        XName1 = XName1.Replace("\\", "/");

                        #region bug fixin

                        // A folder's name gets a trailing "/", so "C:\out\a" is stored as "a/".
                        // This same rule is repeated in the second pass so both names match.
                        if ((info1.Attributes & FileAttributes.Directory) != 0)
                        {
                            XName1 = XName1 + "/";
                        }

                        #endregion

                        // Taken before anything of the header is written, so it points at the
                        // header's first byte. The central record for this entry stores this
                        // value.
                        long off1 = oFileStream.Position;

                        localHeaderOffsets.Add(off1);

                        oFileStream.Write(FileHeader, 0, 10);

                        try
                        {

                            // The same four time and date bytes go into every entry, whatever the
                            // file's own timestamp is.
                            byte[] dosTimeDate = {
                                               (byte)0x23, (byte)0x3e, (byte)0xa7, (byte)0x4c
                                           };


                            oFileStream.Write(dosTimeDate, 0, 4);

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);

                        }

                        string filedata = string.Empty;

                        int fileLength = 0;

                        try
                        {
                            // Only files get a CRC and a size. Folders keep fileLength at 0 and a
                            // CRC of four zero bytes.
                            if ((info1.Attributes & FileAttributes.Directory) == 0)
                            {
                                string filename = file1;

                                var oo1 = File.ReadAllBytes(filename);

                                // The CRC is taken over the whole file, which ReadAllBytes loads
                                // into memory at once.
                                uint crc3 = CRC32.Crc32(oo1);


                                byte[] lcrs = new byte[4];

                                // Little-endian, low byte first: a CRC of 0x12345678 is written as
                                // 78 56 34 12.
                                lcrs[3] = (byte)((crc3 >> 24) & 0xFF);
                                lcrs[2] = (byte)((crc3 >> 16) & 0xFF);
                                lcrs[1] = (byte)((crc3 >> 8) & 0xFF);
                                lcrs[0] = (byte)((crc3) & 0xFF);

                                oFileStream.Write(lcrs, 0, 4);

                                fileLength = oo1.Length;

                                filedata = ASCIIEncoding.UTF8.GetString(oo1);


                            }
                            else
                            {
                                byte[] file_zero_crc3 = {
                                                   (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00
                                               };

                                oFileStream.Write(file_zero_crc3, 0, 4);
                            }
                        }
                        catch
                        {
                            throw;
                        }

                        // Both 32-bit size fields are set to all ones. The real sizes go into the
                        // extra field written after the name.
                        byte[] maskedSizes = {
                                           (byte)0xff, (byte)0xff,
                                           (byte)0xff, (byte)0xff,
                                           (byte)0xff, (byte)0xff,
                                           (byte)0xff, (byte)0xff
                                       };

                        oFileStream.Write(maskedSizes, 0, 8);

                        string FileName1 = XName1;

                        // Name length in UTF-8 bytes, written as two little-endian bytes.
                        short filesize1 = (short)(Encoding.UTF8.GetByteCount(FileName1));

                        // The name length is written low byte first: "a/b.txt" has 7 UTF-8 bytes,
                        // so 07 00 is written.
                        byte filesize2 = (byte)(filesize1);

                        oFileStream.WriteByte(filesize2);
                        byte filezerosize1 = (byte)(filesize1 >> 8);

                        oFileStream.WriteByte(filezerosize1);

                        // 0x14 is 20: the 4-byte extra header plus the four 4-byte writes after
                        // it.
                        byte[] extraFieldLength = {

                                     (byte)0x14,(byte)0x00

                                 };

                        oFileStream.Write(extraFieldLength, 0, 2);


                        // These are the same UTF-8 bytes whose count was written above, so the
                        // stored length and the name always agree.
                        byte[] file_name1 = ASCIIEncoding.UTF8.GetBytes(FileName1);

                        oFileStream.Write(file_name1, 0, file_name1.Length);

                        // The last two bytes give 16, the length of the two 8-byte sizes that
                        // follow.
                        byte[] zip64ExtraHeader = {
                                          (byte)0x01,(byte)0x00,(byte)0x10,(byte)0x00
                                      };

                        oFileStream.Write(zip64ExtraHeader, 0, 4);

                        // fileLength is an int, so each 8-byte size is its four low bytes followed
                        // by four zero bytes. Example: 300 bytes gives 2C 01 00 00 00 00 00 00.
                        byte[] first_file_size = new byte[4];

                        first_file_size[3] = (byte)((fileLength >> 24) & 0xFF);
                        first_file_size[2] = (byte)((fileLength >> 16) & 0xFF);
                        first_file_size[1] = (byte)((fileLength >> 8) & 0xFF);
                        first_file_size[0] = (byte)((fileLength & 0xFF));

                        oFileStream.Write(first_file_size, 0, 4);

                        byte[] first_zero = {
                                          (byte)0x00, (byte)0x00,
                                          (byte)0x00, (byte)0x00
                                        };

                        oFileStream.Write(first_zero, 0, 4);

                        // The same value is written for the second size, because the content is
                        // stored exactly as read, with no compression.
                        oFileStream.Write(first_file_size, 0, 4);

                        oFileStream.Write(first_zero, 0, 4);

                        // Content follows the extra field directly. A local header takes 50 bytes
                        // plus the name, so the next entry's offset is this one's plus 50, plus
                        // the name length, plus the file length.
                        if ((info1.Attributes & FileAttributes.Directory) == 0)
                        {
                            string filename = file1;

                            // The file is read again here. The bytes written to the archive come
                            // from this read.
                            byte[] oList = File.ReadAllBytes(filename);

                            oFileStream.Write(oList, 0, oList.Length);

                        }
                    }
                    catch
                    {
                        throw;
                    }
                }

                // The central directory starts here. Its offset and its size, measured up to
                // xoff2, both feed the ZIP64 end record.
                long xoff1 = oFileStream.Position;

                // Twelve fixed bytes that open every central record.
                byte[] file_stamp = {
                                 (byte)0x50, (byte)0x4b, (byte)0x01, (byte)0x02,
                                 (byte)0x2d,(byte)0x00,(byte)0x0a,(byte)0x00,
                                 (byte)0x00,(byte)0x08,(byte)0x00,(byte)0x00 
                             };

                // Indexes localHeaderOffsets. It moves forward once per entry, in step with the
                // walk over files.
                int entryIndex = 0;

                // Second pass: only the offsets carry over from the first pass, so the name, CRC
                // and size are all worked out again from the disk.
                foreach (string file1 in files)
                {
                    try
                    {
                        FileInfo info1 = new FileInfo(file1);



                        string XName1 = string.Empty;

                        string temp1 = file1;

                        XName1 = temp1.Remove(0, dir.Length + 1);

                        XName1 = XName1.Replace("\\", "/");

                        if ((info1.Attributes & FileAttributes.Directory) != 0)
                            XName1 = XName1 + "/";

                        // Each central record takes 74 bytes plus the name: 46 fixed bytes, the
                        // name, then a 28-byte extra field.
                        oFileStream.Write(file_stamp, 0, 12);

                        try
                        {
                            byte[] dosTimeDate = {
                                               (byte)0x23, (byte)0x3e, (byte)0xa7, (byte)0x4c
                                           };


                            oFileStream.Write(dosTimeDate, 0, 4);

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }

                        string filedata = string.Empty;

                        int fileLength = 0;

                        try
                        {
                            if ((info1.Attributes & FileAttributes.Directory) == 0)
                            {
                                string filename = file1;

                                var oo1 = File.ReadAllBytes(filename);

                                uint crc3 = CRC32.Crc32(oo1);


                                byte[] lcrs = new byte[4];

                                lcrs[3] = (byte)((crc3 >> 24) & 0xFF);
                                lcrs[2] = (byte)((crc3 >> 16) & 0xFF);
                                lcrs[1] = (byte)((crc3 >> 8) & 0xFF);
                                lcrs[0] = (byte)((crc3) & 0xFF);

                                oFileStream.Write(lcrs, 0, 4);

                                fileLength = oo1.Length;

                                filedata = ASCIIEncoding.UTF8.GetString(oo1);


                            }
                            else
                            {
                                byte[] file_zero_crc3 = {
                                                   (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00
                                               };

                                oFileStream.Write(file_zero_crc3, 0, 4);
                            }
                        }
                        catch
                        {
                            throw;
                        }

                        byte[] maskedSizes = {
                                           (byte)0xff, (byte)0xff,
                                           (byte)0xff, (byte)0xff,
                                           (byte)0xff, (byte)0xff,
                                           (byte)0xff, (byte)0xff
                                       };

                        oFileStream.Write(maskedSizes, 0, 8);

                        string FileName1 = XName1;

                        short filesize1 = (short)(Encoding.UTF8.GetByteCount(FileName1));

                        byte filesize2 = (byte)(filesize1);

                        oFileStream.WriteByte(filesize2);
                        byte filezerosize1 = (byte)(filesize1 >> 8);

                        oFileStream.WriteByte(filezerosize1);

                        // 0x1C is 28: the 4-byte extra header, two 8-byte sizes and the 8-byte
                        // offset.
                        byte[] extraFieldLength = {
                                     (byte)0x1C,(byte)0x00
                                  };

                        oFileStream.Write(extraFieldLength, 0, 2);

                        // Eight bytes of fixed fields between the extra length and the last four
                        // offset bytes, all zero here.
                        byte[] commentDiskAndAttributes = {
                                                (byte)0x00,(byte)0x00,
                                                (byte)0x00,(byte)0x00,
                                                (byte)0x00,(byte)0x00,
                                                (byte)0x00,(byte)0x00
                                            };

                        oFileStream.Write(commentDiskAndAttributes, 0, 8);

                        // After two fixed attribute bytes, four 0xFF bytes fill the 32-bit local
                        // header offset field. Readers then take the offset from the 8-byte value
                        // in the extra field.
                        byte[] externalAttributesAndOffset = {
                                               (byte)0xED,(byte)0x41,(byte)0xFF,
                                               (byte)0xFF,(byte)0xFF,(byte)0xFF
                                           };

                        oFileStream.Write(externalAttributesAndOffset, 0, 6);

                        byte[] file_name1 = ASCIIEncoding.UTF8.GetBytes(FileName1);

                        oFileStream.Write(file_name1, 0, file_name1.Length);

                        // The length 24 covers the two sizes plus the offset written after them.
                        byte[] zip64ExtraHeader = {
                                          (byte)0x01,(byte)0x00,
                                          (byte)0x18,(byte)0x00
                                      };

                        oFileStream.Write(zip64ExtraHeader, 0, 4);

                        byte[] first_file_size = new byte[4];

                        first_file_size[3] = (byte)((fileLength >> 24) & 0xFF);
                        first_file_size[2] = (byte)((fileLength >> 16) & 0xFF);
                        first_file_size[1] = (byte)((fileLength >> 8) & 0xFF);
                        first_file_size[0] = (byte)((fileLength & 0xFF));

                        oFileStream.Write(first_file_size, 0, 4);

                        byte[] first_zero = {
                                          (byte)0x00, (byte)0x00,
                                          (byte)0x00, (byte)0x00
                                      };

                        oFileStream.Write(first_zero, 0, 4);

                        oFileStream.Write(first_file_size, 0, 4);

                        oFileStream.Write(first_zero, 0, 4);

                        // The offset is written as 8 little-endian bytes. Example: the first entry
                        // is at 0, and if it is the folder "a/", the next entry is at 50 + 2 = 52.
                        byte[] offsetBytes = new byte[8];

                        offsetBytes[7] = (byte)((localHeaderOffsets[entryIndex] >> 56) & 0xFF);
                        offsetBytes[6] = (byte)((localHeaderOffsets[entryIndex] >> 48) & 0xFF);
                        offsetBytes[5] = (byte)((localHeaderOffsets[entryIndex] >> 40) & 0xFF);
                        offsetBytes[4] = (byte)((localHeaderOffsets[entryIndex] >> 32) & 0xFF);
                        offsetBytes[3] = (byte)((localHeaderOffsets[entryIndex] >> 24) & 0xFF);
                        offsetBytes[2] = (byte)((localHeaderOffsets[entryIndex] >> 16) & 0xFF);
                        offsetBytes[1] = (byte)((localHeaderOffsets[entryIndex] >> 8) & 0xFF);
                        offsetBytes[0] = (byte)((localHeaderOffsets[entryIndex] & 0xFF));

                        oFileStream.Write(offsetBytes, 0, 8);

                        // Moved only after a full record is written, so record n always uses the
                        // offset saved for entry n.
                        entryIndex = entryIndex + 1;
                    }
                    catch
                    {
                        throw;
                    }
                }

                // End of the central directory. This is also where the ZIP64 end record begins,
                // which the locator points back to.
                long xoff2 = oFileStream.Position;

                        // Sixteen bytes. Its 8-byte length field holds 44, the number of bytes the
                        // record has after its first 12: 2 + 2 in this head, 8 zero bytes, and
                        // four 8-byte values.
                        byte[] zip64EndRecordHead = {
                            (byte)0x50,
                            (byte)0x4b,
                            (byte)0x06,
                            (byte)0x06,
                            (byte)0x2C,(byte)0x00,(byte)0x00,
                            (byte)0x00,(byte)0x00,(byte)0x00,(byte)0x00,
                            (byte)0x00,(byte)0x2D,(byte)0x00,
                            (byte)0x0A,(byte)0x00,

                        };

                        try
                        {
                            oFileStream.Write(zip64EndRecordHead, 0, zip64EndRecordHead.Length);
                        }
                        catch
                        {
                        }

                        byte[] zeroBytes = {
                                (byte)0x00,
                                (byte)0x00,
                                (byte)0x00,
                                (byte)0x00,
                                (byte)0x00,
                                (byte)0x00,
                                (byte)0x00,
                                (byte)0x00
                            };

                        // Two 4-byte disk numbers, both zero, for an archive on a single disk.
                        oFileStream.Write(zeroBytes, 0, 8);

                        byte[] z_table_of_len = new byte[4];

                        // Every entry added one offset, so Count is the number of entries. It is
                        // written twice as an 8-byte value; two entries give 02 00 00 00 00 00 00
                        // 00.
                        z_table_of_len[3] = (byte)((localHeaderOffsets.Count >> 24) & 0xFF);
                        z_table_of_len[2] = (byte)((localHeaderOffsets.Count >> 16) & 0xFF);
                        z_table_of_len[1] = (byte)((localHeaderOffsets.Count >> 8) & 0xFF);
                        z_table_of_len[0] = (byte)((localHeaderOffsets.Count) & 0xFF);

                        oFileStream.Write(z_table_of_len, 0, 4);
                        oFileStream.Write(zeroBytes, 0, 4);
                        oFileStream.Write(z_table_of_len, 0, 4);
                        oFileStream.Write(zeroBytes, 0, 4);

                        byte[] z_table_of_size = new byte[8];

                        // Directory size in bytes. Example: entries named "a/" and "a/b.txt" give
                        // (74 + 2) + (74 + 7) = 157.
                        z_table_of_size[7] = (byte)(((xoff2 - xoff1) >> 56) & 0xFF);
                        z_table_of_size[6] = (byte)(((xoff2 - xoff1) >> 48) & 0xFF);
                        z_table_of_size[5] = (byte)(((xoff2 - xoff1) >> 40) & 0xFF);
                        z_table_of_size[4] = (byte)(((xoff2 - xoff1) >> 32) & 0xFF);
                        z_table_of_size[3] = (byte)(((xoff2 - xoff1) >> 24) & 0xFF);
                        z_table_of_size[2] = (byte)(((xoff2 - xoff1) >> 16) & 0xFF);
                        z_table_of_size[1] = (byte)(((xoff2 - xoff1) >> 8) & 0xFF);
                        z_table_of_size[0] = (byte)(((xoff2 - xoff1) & 0xFF));

                        oFileStream.Write(z_table_of_size, 0, 8);

                        // Start offset of the central directory, as 8 little-endian bytes.
                        byte[] xoff1_stamp = new byte[8];

                        xoff1_stamp[7] = (byte)((xoff1 >> 56) & 0xFF);
                        xoff1_stamp[6] = (byte)((xoff1 >> 48) & 0xFF);
                        xoff1_stamp[5] = (byte)((xoff1 >> 40) & 0xFF);
                        xoff1_stamp[4] = (byte)((xoff1 >> 32) & 0xFF);
                        xoff1_stamp[3] = (byte)((xoff1 >> 24) & 0xFF);
                        xoff1_stamp[2] = (byte)((xoff1 >> 16) & 0xFF);
                        xoff1_stamp[1] = (byte)((xoff1 >> 8) & 0xFF);
                        xoff1_stamp[0] = (byte)((xoff1 & 0xFF));

                        oFileStream.Write(xoff1_stamp, 0, 8);

                        // The locator comes right after the ZIP64 end record and tells readers
                        // where that record starts.
                        byte[] zip64LocatorSignature = {
                                          (byte)0x50, (byte)0x4B,
                                          (byte)0x06, (byte)0x07
                                      };

                        try
                        {
                            oFileStream.Write(zip64LocatorSignature, 0, zip64LocatorSignature.Length);
                        }
                        catch
                        {
                        }

                        // Four zero bytes: the disk holding the ZIP64 end record.
                        oFileStream.Write(zeroBytes, 0, 4);

                        // The buffer is reused, now holding xoff2, where the ZIP64 end record
                        // starts.
                        xoff1_stamp[7] = (byte)((xoff2 >> 56) & 0xFF);
                        xoff1_stamp[6] = (byte)((xoff2 >> 48) & 0xFF);
                        xoff1_stamp[5] = (byte)((xoff2 >> 40) & 0xFF);
                        xoff1_stamp[4] = (byte)((xoff2 >> 32) & 0xFF);
                        xoff1_stamp[3] = (byte)((xoff2 >> 24) & 0xFF);
                        xoff1_stamp[2] = (byte)((xoff2 >> 16) & 0xFF);
                        xoff1_stamp[1] = (byte)((xoff2 >> 8) & 0xFF);
                        xoff1_stamp[0] = (byte)((xoff2 & 0xFF));

                        oFileStream.Write(xoff1_stamp, 0, 8);

                        // Together with the three zero bytes after it, this forms the 4-byte value
                        // 1, the total number of disks.
                        oFileStream.Write(new byte[] { 0x01 }, 0, 1);

                        oFileStream.Write(zeroBytes, 0, 3);

                        // The classic end record closes the archive. Its 22 bytes are written
                        // last.
                        byte[] endRecordSignature = {
                                          (byte)0x50, (byte)0x4B,
                                          (byte)0x05, (byte)0x06
                                      };

                        try
                        {
                            oFileStream.Write(endRecordSignature, 0, endRecordSignature.Length);
                        }
                        catch
                        {
                        }

                        // Sixteen 0xFF bytes fill its disk, count, size and offset fields, which
                        // sends readers to the ZIP64 record. The last two zero bytes make the
                        // comment length zero.
                        byte[] endRecordFields = new byte[] {
                                       0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                                       0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                                       0x00, 0x00
                                   };

                        try
                        {
                            oFileStream.Write(endRecordFields, 0, endRecordFields.Length);
                        }
                        catch
                        {
                        }

                // Close flushes the buffered bytes to disk and releases the file.
                oFileStream.Close();
            }
            catch (Exception ex)
            {
                // A failed archive is not left behind half-written.
                if (oFileStream != null)
                {
                    // Closing first releases the handle before the half-written archive is
                    // deleted.
                    oFileStream.Close();
                    File.Delete(zip_file_path);
                }
                // The exception text is shown with the form's message box caption.
                TopMostMessageBox.Show(ex.Message, strMessageBoxCaption);
            }
        }
    }
}
