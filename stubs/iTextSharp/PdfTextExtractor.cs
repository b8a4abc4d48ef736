/*
 * Stand-in for iTextSharp's PdfTextExtractor: hands the page on to PdfPig's
 * ContentOrderTextExtractor, which keeps the line breaks.
 */
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace iTextSharp.text.pdf.parser
{
    public static class PdfTextExtractor
    {
        public static string GetTextFromPage(PdfReader reader, int pageNumber, ITextExtractionStrategy strategy)
        {
            return ContentOrderTextExtractor.GetText(reader.document.GetPage(pageNumber));
        }
    }
}
