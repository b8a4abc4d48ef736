/*
 * Reading the company header file into the Key_ fields.
 */
using System;
using System.IO;
using Xunit;

namespace ImportPDF.Tests
{
    public class CompanyHeaderTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test writes and then deletes its own
        /// header file.
        /// </summary>
        private string sHeaderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

        public CompanyHeaderTests()
        {
            clsImportPDF.isUseForWeb = true;
            // The two D_2 cells give the tax code and the branch code. D_40 is empty and D_99 is
            // not read into any key.
            File.WriteAllText(sHeaderPath, "<Envelope><Cells>" +
                "<Cell CellID=\"D_2\" Value=\"0123456789\" /><Cell CellID=\"D_2\" Value=\"001\" />" +
                "<Cell CellID=\"D_4\" Value=\"Công ty A &amp; B\" /><Cell CellID=\"D_22\" Value=\"2024\" />" +
                "<Cell CellID=\"D_28\" Value=\"Chi cục Thuế\" /><Cell CellID=\"R_28\" Value=\"10107\" />" +
                "<Cell CellID=\"D_40\" Value=\"\" /><Cell CellID=\"D_99\" Value=\"bỏ qua\" />" +
                "</Cells></Envelope>");
        }

        public void Dispose()
        {
            File.Delete(sHeaderPath);
        }

        [Fact]
        public void ReadImformationCompany_FillsTheKeysAndDashesTheCompanyCode()
        {
            clsImportPDF oImport = new clsImportPDF();
            // The dashed code matches the two D_2 values joined by '-'. The key stays as written.
            oImport.Key_MADN = "0123456789-001";
            Assert.True(oImport.readImformationCompany(sHeaderPath));
            Assert.Equal("0123456789-001", oImport.Key_MADN);
            // The header's '&' is returned escaped as &amp;, not as the raw attribute text.
            Assert.Equal("Công ty A &amp; B", oImport.Key_TenDN);
            Assert.Equal("2024", oImport.Key_NamTC);
            Assert.Equal("Chi cục Thuế", oImport.Key_TenChiCuc);
            Assert.Equal("10107", oImport.Key_MaChiCuc);
            // An empty D_40 yields "0".
            Assert.Equal("0", oImport.Key_IsDaiLy);
        }

        [Fact]
        public void ReadImformationCompany_RefusesAnotherCompanyCode()
        {
            clsImportPDF oImport = new clsImportPDF();
            oImport.Key_MADN = "0123456789";
            Assert.False(oImport.readImformationCompany(sHeaderPath));
            // The message shows the header's code joined with no dash, and Key_MADN is left
            // unchanged.
            Assert.Equal("Mã doanh nghiệp trong tệp header không đúng: 0123456789001", oImport.errorText);
            Assert.Equal("0123456789", oImport.Key_MADN);
        }
    }
}
