// Replacement for the two PDFBox classes that Save & Send calls, with their names and members; the
// text is read by PdfPig.
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace org.apache.pdfbox.pdmodel
{
    public class PDDocument
    {
        internal PdfDocument Document { get; private set; }

        public static PDDocument load(string path) => new PDDocument { Document = PdfDocument.Open(path) };

        public void close() => Document.Dispose();
    }
}

namespace org.apache.pdfbox.util
{
    public class PDFTextStripper
    {
        /// <summary>
        /// The text of all pages in reading order, with a line break after each line.
        /// </summary>
        public string getText(pdmodel.PDDocument document) =>
            string.Concat(document.Document.GetPages().Select(page => ContentOrderTextExtractor.GetText(page) + "\n"));
    }
}
