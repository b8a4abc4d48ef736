/*
 * Computing formula columns and rendering the values as Cells rows.
 */
using System.Collections;
using System.Xml;
using Xunit;

namespace ImportPDF.Tests
{
    public class FormulaAndCellsTests
    {
        private clsImportPDF oImport = new clsImportPDF();

        public FormulaAndCellsTests()
        {
            clsImportPDF.isUseForWeb = true;
        }

        [Fact]
        public void ChuanHoaChuoiValue_InsertsAndComputesTheFormulaColumnOfEachRow()
        {
            // With soCot 4 and one formula column, each input row holds three values:
            // ("a","3","4") and ("b","5","x"). Indexes in a formula point at the widened row, so
            // [1]*[2] gives 3*4 = 12. The non-number "x" gives "".
            string[] arValue = { "a", "3", "4", "b", "5", "x" };
            SortedList CotCanTinh = new SortedList();
            CotCanTinh.Add(3, "[1]*[2]");
            oImport.ChuanHoaChuoiValue(ref arValue, CotCanTinh, 4, null);
            Assert.Equal(new[] { "a", "3", "4", "12", "b", "5", "x", "" }, arValue);
        }

        [Fact]
        public void ChuanHoaChuoiValue_PicksTheBranchMapsNamesAndRounds()
        {
            // Two formula columns leave two input values per row. For row ("5","a"), column 1 is
            // "cond|then|else": 5>2 gives 5/2, rounded to "2". Column 3 = [2] looks "a" up in
            // listName and gives "" because "a" is absent. For row ("1","b"), 1>2 fails and gives
            // "0", and "b" maps to "tên".
            string[] arValue = { "5", "a", "1", "b" };
            SortedList CotCanTinh = new SortedList();
            CotCanTinh.Add(1, "[0]>2|[0]/2|0");
            CotCanTinh.Add(3, "[2]");
            SortedList listName = new SortedList();
            listName.Add("b", "tên");
            oImport.ChuanHoaChuoiValue(ref arValue, CotCanTinh, 4, listName, true);
            Assert.Equal(new[] { "5", "2", "a", "", "1", "0", "b", "tên" }, arValue);
        }

        [Fact]
        public void ChuanHoaChuoiValue_LeavesValuesWithoutFormulaColumns()
        {
            string[] arValue = { "1", "2" };
            // With no formula columns the array is left as it is, even though two values do not
            // fill a row of three.
            oImport.ChuanHoaChuoiValue(ref arValue, new SortedList(), 3, null);
            Assert.Equal(new[] { "1", "2" }, arValue);
        }

        [Fact]
        public void CreateCellsNode_WritesRowsAndTotalsPercentColumnsAsFractions()
        {
            // Columns 0 and 1 are flagged for number cleaning and column 2 is not. Columns 1 and 2
            // are summed into a third Cells row holding only those two cells. 1000 + (-2000) =
            // -1000, and 50% + 25% totals as the fraction 0.75. A flagged negative is written in
            // parentheses, and the unflagged "25 %" keeps its text.
            string sCells = oImport.CreateCellsNode(new[] { "1", "1 000", "50%", "2", "-2 000", "25 %", "3" }, 3, new[] { 1, 2 }, "0|1");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Envelope>" + sCells + "</Envelope>");
            XmlNodeList rows = doc.SelectNodes("Envelope/Cells");
            Assert.Equal(3, rows.Count);
            Assert.Equal("1000", rows[0].ChildNodes[1].Attributes["Value"].Value);
            Assert.Equal("(2000)", rows[1].ChildNodes[1].Attributes["Value"].Value);
            Assert.Equal("25 %", rows[1].ChildNodes[2].Attributes["Value"].Value);
            Assert.Equal(2, rows[2].ChildNodes.Count);
            Assert.Equal("-1000", rows[2].ChildNodes[0].Attributes["Value"].Value);
            Assert.Equal("0.75", rows[2].ChildNodes[1].Attributes["Value"].Value);
        }

        [Fact]
        public void CreateCellsNode_WithoutTotalsWritesOneCellsElement()
        {
            // Without a totals list, all values go into one Cells element whatever soCot is. The
            // flagged column loses its spaces, and its empty value becomes "0". '&' is escaped,
            // and the attributes are written with spaces around '='.
            string sCells = oImport.CreateCellsNode(new[] { "a&b", " 1 0 ", "c", "" }, 2, "0|1");
            Assert.Equal("<Cells><Cell CellID = \"\" Value = \"a&amp;b\" Total = \"0\" /><Cell CellID = \"\" Value = \"10\" Total = \"0\" />" +
                "<Cell CellID = \"\" Value = \"c\" Total = \"0\" /><Cell CellID = \"\" Value = \"0\" Total = \"0\" /></Cells>", sCells);
        }
    }
}
