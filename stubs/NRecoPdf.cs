// Stands in for NReco.PdfGenerator: a working replacement that renders simple HTML through iTextSharp's HtmlWorker.
using System.IO;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        // The cover page is not rendered.
        public void GeneratePdfFromFile(string htmlPath, string coverHtml, string pdfPath)
        {
            using (FileStream output = File.Create(pdfPath))
            using (StreamReader reader = new StreamReader(htmlPath))
            {
                Document document = new Document(PageSize.A4);
                PdfWriter writer = PdfWriter.GetInstance(document, output);
                document.Open();
                // The parser's own heading sizes come out tiny, so headings get sizes of their own.
                StyleSheet style = new StyleSheet();
                for (int level = 1; level <= 6; level++)
                {
                    style.LoadTagStyle("h" + level, "size", (24 - 2 * level) + "pt");
                }
                HtmlWorker worker = new HtmlWorker(document);
                worker.Style = style;
                worker.Parse(reader);
                writer.PageEmpty = false;
                document.Close();
            }
        }
    }
}
