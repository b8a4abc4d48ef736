/*
 * Stand-in for iTextSharp's text extraction strategy type; PdfTextExtractor takes it and the text
 * itself comes from PdfPig.
 */
namespace iTextSharp.text.pdf.parser
{
    public interface ITextExtractionStrategy
    {
    }
}
