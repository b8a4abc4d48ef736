/*
 * The Excel builder: writes the workbook of an imported declaration beside its cell XML, with the
 * company, agent and signing rows first and then one row for each Cells element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace CreateExcel
{
    public class clsCreateExcel
    {
        public string ngayKy = string.Empty;
        public string nguoiKy = string.Empty;
        public string StartupPath = string.Empty;
        public string sKey_MADN = string.Empty;
        public string sKey_TENDN = string.Empty;
        public string sKey_TENDL = string.Empty;
        public string sKey_MADL = string.Empty;
        /// <summary>
        /// Database holding the record whose xmlPath, below StartupPath, names the cell XML.
        /// </summary>
        public string sPathDatabase = "";

        /// <summary>
        /// Tao tep Excel cho to khai co ma id
        /// </summary>
        /// <returns>Chuoi rong neu thanh cong, nguoc lai la loi (cung ghi vao errorText)</returns>
        public string CreateExcelFile(string id, ref string errorText)
        {
            errorText = "";
            XmlNode nodeFile = null;
            if (File.Exists(sPathDatabase))
            {
                XmlDocument oXmlDatabase = new XmlDocument();
                oXmlDatabase.LoadXml(File.ReadAllText(sPathDatabase));
                nodeFile = oXmlDatabase.SelectSingleNode("Envelope/Database/Years/File[id='" + id + "']");
            }
            if (nodeFile == null)
            {
                errorText = "Không tìm thấy tờ khai " + id + " trong tệp dữ liệu: " + sPathDatabase;
                return errorText;
            }
            string xmlPath = StartupPath + nodeFile.SelectSingleNode("xmlPath").InnerText;
            if (!File.Exists(xmlPath))
            {
                errorText = "Không tìm thấy tệp dữ liệu tờ khai: " + xmlPath;
                return errorText;
            }
            try
            {
                XmlDocument oXmlFile = new XmlDocument();
                oXmlFile.LoadXml(File.ReadAllText(xmlPath));
                using (SpreadsheetDocument document = SpreadsheetDocument.Create(Path.ChangeExtension(xmlPath, ".xlsx"), DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart workbookPart = document.AddWorkbookPart();
                    workbookPart.Workbook = new Workbook();
                    WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    SheetData sheetData = new SheetData();
                    worksheetPart.Worksheet = new Worksheet(sheetData);
                    workbookPart.Workbook.AppendChild(new Sheets()).AppendChild(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "ToKhai" });
                    ThemDong(sheetData, "Mã số thuế", sKey_MADN, "Tên người nộp thuế", sKey_TENDN);
                    ThemDong(sheetData, "Mã đại lý", sKey_MADL, "Tên đại lý", sKey_TENDL);
                    ThemDong(sheetData, "Ngày ký", ngayKy, "Người ký", nguoiKy);
                    foreach (XmlNode nodeCells in oXmlFile.SelectNodes("//Cells"))
                    {
                        List<string> values = new List<string>();
                        foreach (XmlNode nodeCell in nodeCells.SelectNodes("Cell"))
                        {
                            values.Add(nodeCell.Attributes.GetNamedItem("Value").Value);
                        }
                        ThemDong(sheetData, values.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                errorText = "Không tạo được tệp Excel: " + ex.Message;
            }
            return errorText;
        }

        /// <summary>
        /// Adds a row with each value as text in its own cell.
        /// </summary>
        private void ThemDong(SheetData sheetData, params string[] values)
        {
            Row row = sheetData.AppendChild(new Row());
            foreach (string value in values)
            {
                row.AppendChild(new Cell { DataType = CellValues.InlineString, InlineString = new InlineString(new Text(value)) });
            }
        }
    }
}
