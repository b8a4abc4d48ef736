/*
 * Reading a declaration PDF's text and parsing its TCT barcode blocks.
 */
using System;
using System.Collections;
using System.IO;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace ImportPDF.Tests
{
    public class BarcodeTests
    {
        private clsImportPDF oImport = new clsImportPDF();

        public BarcodeTests()
        {
            // isUseForWeb is static, so every instance and test class shares it; each test
            // constructor sets it before any call.
            clsImportPDF.isUseForWeb = true;
        }

        [Fact]
        public void ReadPdfFile_JoinsTheTextOfEveryPage()
        {
            // The barcode block is split across two pages. This checks that ReadPdfFile joins the
            // pages in order. Standard 14 Helvetica needs no embedded font file.
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
            builder.AddPage(PageSize.A4).AddText("To khai <TCT-BARCODE>01~1500", 10, new PdfPoint(40, 700), font);
            builder.AddPage(PageSize.A4).AddText("~2000</TCT-BARCODE>", 10, new PdfPoint(40, 700), font);
            string sPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(sPath, builder.Build());
            try
            {
                string sText = oImport.ReadPdfFile(sPath);
                // Line breaks from the extractor are stripped before comparing. Otherwise the page
                // texts must follow each other with nothing added between them.
                Assert.Equal("To khai <TCT-BARCODE>01~1500~2000</TCT-BARCODE>", sText.Replace("\n", "").Replace("\r", ""));
                Assert.Equal("01~1500~2000", oImport.ParseBacodeStr(sText));
            }
            finally
            {
                // The finally block deletes the temporary PDF even when an assertion fails.
                File.Delete(sPath);
            }
        }

        [Fact]
        public void ParseBacodeList_KeysBlocksFromOneAndCleansTheirTags()
        {
            // The opening tag may be written "TCT_BAR CODE". Keys count from 1 in order of
            // appearance. Spaces around '~' and line breaks are dropped, '&' becomes &amp;, and
            // text outside the tags is ignored.
            Hashtable barcodeList = oImport.ParseBacodeList("x<TCT_BAR CODE>a ~ b</TCT-BARCODE> y <TCT-BARCODE>c&d\n~e</TCT-BARCODE>.");
            Assert.Equal(2, barcodeList.Count);
            Assert.Equal("a~b", barcodeList[1]);
            Assert.Equal("c&amp;d~e", barcodeList[2]);
        }

        [Fact]
        public void ParseBacodeStr_TurnsTCVN3IntoUnicode()
        {
            // Characters from 0xA1 to 0xFE go through Converter's TCVN3 table. ASCII is kept, and
            // the page text before the tag is dropped.
            Assert.Equal("Tờ khai thuế~1 000", oImport.ParseBacodeStr("Trang 1\n<TCT-BARCODE>Tê khai thuÕ~1 000</TCT-BARCODE>"));
            Assert.Equal("đơn vị ước tính~Đ", oImport.ParseBacodeStr(" <TCT-BARCODE>®¬n vÞ ­íc tÝnh~§</TCT-BARCODE>"));
        }
    }
}
