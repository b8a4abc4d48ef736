/*
 * Stand-in for iTextSharp's PdfReader, which no registry here serves: opens the PDF through PdfPig
 * and gives its page count.
 */
using UglyToad.PdfPig;

namespace iTextSharp.text.pdf
{
    public class PdfReader
    {
        internal PdfDocument document;

        public PdfReader(string filename)
        {
            document = PdfDocument.Open(filename);
        }

        public int NumberOfPages
        {
            get { return document.NumberOfPages; }
        }

        public void Close()
        {
            document.Dispose();
        }
    }
}
