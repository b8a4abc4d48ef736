/*
 * Importing a declaration into the XML database with its workbook, and backing a
 * record up. Paths keep their backslashes, so each file lies flat in the folder above StartupPath.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace ImportPDF.Tests
{
    public class ImportDatabaseTests : IDisposable
    {
        /// <summary>
        /// Each instance gets its own temporary folder and a random ten-digit code starting with
        /// "01". Files created beside the shared application folder therefore do not collide
        /// between tests.
        /// </summary>
        private string sTempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private string sCode = "01" + new Random().Next(10000000, 99999999);

        public ImportDatabaseTests()
        {
            clsImportPDF.isUseForWeb = true;
            Directory.CreateDirectory(sTempFolder);
        }

        public void Dispose()
        {
            // Besides the temporary folder, this deletes the files left beside the application
            // folder whose names start with the folder name, "\Data\" and this instance's code.
            Directory.Delete(sTempFolder, true);
            string sAppFolder = System.Windows.Forms.Application.StartupPath;
            foreach (string sFile in Directory.GetFiles(Path.GetDirectoryName(sAppFolder), Path.GetFileName(sAppFolder) + "\\Data\\" + sCode + "*"))
                File.Delete(sFile);
        }

        /// <summary>
        /// The PDF, cell XML and database all live in the company folder below the given
        /// StartupPath. LoadDatabase writes the empty database there before the first import.
        /// </summary>
        private clsImportPDF LoadImport(string sStartupPath)
        {
            clsImportPDF oImport = new clsImportPDF();
            oImport.StartupPath = sStartupPath;
            oImport.Key_TenDN = "Công ty A";
            oImport.sPathFolderPDF = sStartupPath + oImport.DataFolderName + sCode + "\\";
            oImport.sPDFPath = oImport.sPathFolderPDF + "tk.pdf";
            oImport.sPathDatabase = oImport.sPathFolderPDF + "ManageDatabase.xml";
            oImport.LoadDatabase();
            return oImport;
        }

        private void Import(clsImportPDF oImport, string MST)
        {
            // The Cells XML stands for a parsed barcode. The "2024" argument chooses the Years
            // element, and MST must equal sCode for the workbook builder to find the record.
            oImport.ImportExcelToXmlDatabase("<Envelope><Cells><Cell CellID=\"\" Value=\"12\" Total=\"0\" /><Cell CellID=\"\" Value=\"a &amp; b\" Total=\"0\" /></Cells></Envelope>",
                oImport.sPathFolderPDF + "tk.xml", oImport.sPathFolderPDF + "tk.htm", "", "01/2024", "2024", MST, "Tờ khai", "", "", "", "18/12/2026", "Nguyễn Văn An");
        }

        private XmlDocument ReadDatabase(clsImportPDF oImport)
        {
            // The database is read back from disk as text, so the assertions see what was saved,
            // not oImport's in-memory copy.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(File.ReadAllText(oImport.sPathDatabase));
            return doc;
        }

        [Fact]
        public void ImportExcelToXmlDatabase_AddsRecordsAndMakesTheWorkbook()
        {
            clsImportPDF oImport = LoadImport(sTempFolder + "/app");
            // Two imports into the same folder give ids 1 and 2 and raise totalFile to 2.
            Import(oImport, sCode);
            Import(oImport, sCode);
            Assert.Equal("", oImport.errorText);

            XmlDocument doc = ReadDatabase(oImport);
            Assert.Equal("2", doc.SelectSingleNode("Envelope/Database/totalFile").InnerText);
            Assert.Equal(new[] { "1", "2" }, doc.SelectNodes("Envelope/Database/Years[@year='2024']/File/id").Cast<XmlNode>().Select(n => n.InnerText));
            XmlNode nodeFile = doc.SelectSingleNode("Envelope/Database/Years/File[id='2']");
            // Stored paths are relative to StartupPath. clsCreateExcel prepends StartupPath again
            // when it opens xmlPath.
            Assert.Equal("\\Data\\" + sCode + "\\tk.xml", nodeFile.SelectSingleNode("xmlPath").InnerText);
            Assert.Equal("\\Data\\" + sCode + "\\tk.pdf", nodeFile.SelectSingleNode("filePath").InnerText);
            Assert.Equal("tk.pdf", nodeFile.SelectSingleNode("pdfName").InnerText);
            // The ref value is only checked for being filled in.
            Assert.NotEqual("", nodeFile.SelectSingleNode("ref").InnerText);

            using (SpreadsheetDocument document = SpreadsheetDocument.Open(oImport.sPathFolderPDF + "tk.xlsx", false))
            {
                // The workbook begins with company, agent, and signing date and signer rows. The
                // fourth row holds the Cell values, with "&amp;" read back as "&".
                string[][] rows = document.WorkbookPart.WorksheetParts.First().Worksheet.Descendants<Row>()
                    .Select(r => r.Elements<Cell>().Select(c => c.InnerText).ToArray()).ToArray();
                Assert.Equal(new[] { "Mã số thuế", sCode, "Tên người nộp thuế", "Công ty A" }, rows[0]);
                Assert.Equal(new[] { "Ngày ký", "18/12/2026", "Người ký", "Nguyễn Văn An" }, rows[2]);
                Assert.Equal(new[] { "12", "a & b" }, rows[3]);
            }
        }

        [Fact]
        public void ImportExcelToXmlDatabase_RemovesTheRecordWhenTheBuilderFails()
        {
            clsImportPDF oImport = LoadImport(sTempFolder + "/app");
            // The wrong MST makes the builder miss record 1. The import then removes the record
            // and brings totalFile back to 0.
            Import(oImport, "0999999999");
            Assert.StartsWith("Không tìm thấy tờ khai 1 trong tệp dữ liệu", oImport.errorText);
            XmlDocument doc = ReadDatabase(oImport);
            Assert.Equal("0", doc.SelectSingleNode("Envelope/Database/totalFile").InnerText);
            Assert.Null(doc.SelectSingleNode("//File"));
        }

        [Fact]
        public void SaoLuuToKhai_RenamesTheRecordPathsAndCopiesTheFiles()
        {
            // SaoLuuToKhai is static and takes only the document and a ref, so this record is
            // imported under the application folder itself.
            string sAppFolder = System.Windows.Forms.Application.StartupPath;
            clsImportPDF oImport = LoadImport(sAppFolder);
            // The PDF is given known content so the copy can be compared.
            File.WriteAllText(oImport.sPDFPath, "%PDF");
            Import(oImport, sCode);
            XmlDocument doc = ReadDatabase(oImport);
            XmlNode nodeFile = doc.SelectSingleNode("Envelope/Database/Years/File");
            // lanKeKhai is added only to the in-memory document. Its value 2 becomes the suffix of
            // the backed-up names, so tk becomes tk2.
            nodeFile.AppendChild(doc.CreateElement("lanKeKhai")).InnerText = "2";

            // Every path in the record is renamed with the suffix, but only files that exist are
            // copied: tk2.xml and tk2.pdf appear, tk2.htm does not.
            clsImportPDF.SaoLuuToKhai(ref doc, nodeFile.SelectSingleNode("ref").InnerText);
            Assert.Equal("\\Data\\" + sCode + "\\tk2.xml", nodeFile.SelectSingleNode("xmlPath").InnerText);
            Assert.Equal("\\Data\\" + sCode + "\\tk2.htm", nodeFile.SelectSingleNode("pathHTM").InnerText);
            Assert.Equal("\\Data\\" + sCode + "\\tk2.pdf", nodeFile.SelectSingleNode("filePath").InnerText);
            Assert.Equal("tk2.pdf", nodeFile.SelectSingleNode("pdfName").InnerText);
            Assert.True(File.Exists(oImport.sPathFolderPDF + "tk2.xml"));
            Assert.Equal("%PDF", File.ReadAllText(oImport.sPathFolderPDF + "tk2.pdf"));
            Assert.False(File.Exists(oImport.sPathFolderPDF + "tk2.htm"));
        }
    }
}
