// Stands in for SautinSoft UseOffice, which drives Microsoft Word (a host program): a plain stand-in.
// The licence check stays in force: InitWord always answers 4 (invalid licence).
using System.IO;

namespace SautinSoft
{
    public class UseOffice
    {
        public enum eDirection
        {
            HTML_to_DOC = 19,
            HTML_to_RTF = 21
        }

        public string Serial { get; set; }

        public int InitWord()
        {
            return 4;
        }

        public void CloseWord()
        {
        }

        // Writes the HTML content unchanged under the output name.
        public int ConvertFile(string inPath, string outPath, eDirection direction)
        {
            File.Copy(inPath, outPath, true);
            return 0;
        }
    }
}
