/*
 * Stand-in for iTextSharp's SimpleTextExtractionStrategy: the page text in content order, as
 * PdfTextExtractor reads it through PdfPig.
 */
namespace iTextSharp.text.pdf.parser
{
    public class SimpleTextExtractionStrategy : ITextExtractionStrategy
    {
    }
}
