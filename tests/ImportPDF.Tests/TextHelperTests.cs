/*
 * Number text, pipe-separated lists, amounts in words and XML escaping.
 */
using Xunit;

namespace ImportPDF.Tests
{
    public class TextHelperTests
    {
        private clsImportPDF oImport = new clsImportPDF();

        [Fact]
        public void RemoveSpaceInNumber_CleansNumbersAndKeepsText()
        {
            // Spaces are removed and a minus becomes parentheses. The plain variant writes the
            // decimal point as a comma; the Excel variant keeps the point and drops the trailing
            // zero. Blank or minus-zero input gives "0", and text with letters is kept.
            Assert.Equal("(1234,50)", clsImportPDF.RemoveSpaceInNumber("-1 234.50"));
            Assert.Equal("(1234.5)", clsImportPDF.RemoveSpaceInNumberExcel("-1 234.50"));
            Assert.Equal("0", clsImportPDF.RemoveSpaceInNumber(" - 0 "));
            Assert.Equal("0", clsImportPDF.RemoveSpaceInNumberExcel("  "));
            Assert.Equal("a b", clsImportPDF.RemoveSpaceInNumberExcel("a b"));
        }

        [Fact]
        public void RemoveSpaceInNumberList_CleansOnlyFlaggedValues()
        {
            // Each flag applies to the value at the same position. Values without a "1" flag,
            // including those past the end of the flag list, are left as they are.
            Assert.Equal("1000,5|2 000|x", clsImportPDF.RemoveSpaceInNumberList("1 000.5|2 000|x", "1|0"));
            Assert.Equal("1000.5|2 000|(3)", clsImportPDF.RemoveSpaceInNumberListExcel("1 000.5|2 000|-3", "1|0|1"));
            Assert.Equal("1 0", clsImportPDF.RemoveSpaceInNumberListExcel("1 0", ""));
        }

        [Fact]
        public void ListHelpers_InsertReplaceAndRemoveItems()
        {
            // An index equal to the item count appends; a larger one leaves the list unchanged.
            // ReplaceValue finds "b" at position 1 of the first list and replaces position 1 of
            // the second; if the second list is too short, nothing changes. An index past the end
            // of the array drops the last item.
            Assert.Equal("a|x|b|c", oImport.InsertValue("a|b|c", '|', 1, "x"));
            Assert.Equal("a|b|c|x", oImport.InsertValue("a|b|c", '|', 3, "x"));
            Assert.Equal("a|b|c", oImport.InsertValue("a|b|c", '|', 5, "x"));
            Assert.Equal("1|9|3", oImport.ReplaceValue("a|b|c", "1|2|3|4", '|', "b", "9"));
            Assert.Equal("1|2", oImport.ReplaceValue("a|b|c", "1|2", '|', "b", "9"));
            Assert.Equal(new[] { "a", "c" }, oImport.RemoveItemFromArray(new[] { "a", "b", "c" }, 1));
            Assert.Equal(new[] { "a", "b" }, oImport.RemoveItemFromArray(new[] { "a", "b", "c" }, 7));
        }

        [Fact]
        public void DocTienBangChu_SpellsTheAmountGroupByGroup()
        {
            // The amount is read in groups of three digits with the suffix appended. A zero tens
            // digit reads "linh", one after twenty reads "mốt", and five after ten reads "lăm".
            // Zero and negative amounts give fixed messages, and 9,000,000,000,000,000 gives "".
            Assert.Equal("Một triệu năm nghìn đồng", oImport.DocTienBangChu(1005000, " đồng"));
            Assert.Equal("Hai tỷ ba trăm linh năm triệu hai mươi mốt đồng", oImport.DocTienBangChu(2305000021, " đồng"));
            Assert.Equal("Mười lăm nghìn một trăm mười một", oImport.DocTienBangChu(15111, ""));
            Assert.Equal("Không đồng !", oImport.DocTienBangChu(0, " đồng"));
            Assert.Equal("Số tiền âm !", oImport.DocTienBangChu(-5, " đồng"));
            Assert.Equal("", oImport.DocTienBangChu(9000000000000000, " đồng"));
        }

        [Fact]
        public void XMLData_EscapesAmpersandAndQuotesWhileXMLContentDataAlsoEscapesBrackets()
        {
            // Both trim the text and escape '&', apostrophe and quote. Only XMLContentData also
            // escapes '<' and '>'.
            Assert.Equal("a&amp;b &apos;&quot;<c>", oImport.XMLData(" a&b '\"<c> "));
            Assert.Equal("a&amp;b &apos;&quot;&lt;c&gt;", oImport.XMLContentData(" a&b '\"<c> "));
        }
    }
}
