/*
 * Turns barcode text found in tax declaration PDFs into value lists and XML cell fragments, then
 * records an imported declaration in the in-memory XML database and asks the Excel builder to
 * produce its workbook. ReadPdfFile extracts raw page text, and ParseBacodeList and ParseBacodeStr
 * pull the TCT barcode blocks out of it. ChuanHoaChuoiValue inserts and computes formula columns,
 * and CreateCellsNode renders the rows as Cells elements. readImformationCompany fills the Key_
 * fields from a header file and must run after Key_MADN is set, because it checks the header's
 * company code against it. ImportExcelToXmlDatabase needs oXmlDatabase already loaded and reloads
 * it from sPathDatabase afterwards; the remaining helpers edit pipe-separated lists, reformat
 * numbers and spell amounts in Vietnamese words.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using BrileRa;
using BrileRa.XsdToXml;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using iTextSharp.text.pdf.parser;
using iTextSharp.text.pdf;

namespace ImportPDF
{
    public partial class clsImportPDF
    {
        public SortedList DanhMucThue_BVMT = new SortedList();
        /// <summary>
        /// Inserted between StartupPath and the company code when ImportExcelToXmlDatabase builds
        /// the Excel builder's database path, so it keeps its leading and trailing backslashes.
        /// </summary>
        public string DataFolderName = "\\Data\\";
        /// <summary>
        /// Copied into every database record created by ImportExcelToXmlDatabase.
        /// </summary>
        public static string Version = "21.0";
        /// <summary>
        /// Prefix removed from the PDF, HTM and XML paths before they are stored, so records hold
        /// paths relative to it; it is also the root of the Excel builder's database path.
        /// </summary>
        public string StartupPath = string.Empty;
        /// <summary>
        /// Full path of the PDF being imported; it is stored as filePath without StartupPath and,
        /// without sPathFolderPDF, as pdfName.
        /// </summary>
        public string sPDFPath = string.Empty;
        public string sHeaderPath = string.Empty;
        public string sPathFolderXML = "";
        public string sPathFolderPDF = "";
        /// <summary>
        /// File that oXmlDatabase is reloaded from at the end of ImportExcelToXmlDatabase.
        /// </summary>
        public string sPathDatabase = "";
        private string strHeaderDaiLyReplace = "$HEADER_DAILY$";
        private string strHeaderDaiLy800Replace = "$HEADER_DAILY_800$";
        private string strHeaderDaiLyTNDNReplace = "$HEADER_DAILY_TNDN$";
        private string strHeaderNTNNReplace = "$HEADER_NTNN$";
        /// <summary>
        /// When true, no message box is shown and errors are only returned or kept in errorText; it
        /// is static, so it applies to every instance and to the static helpers.
        /// </summary>
        public static bool isUseForWeb = false;
        #region key information
        /// <summary>
        /// Must be set by the caller before readImformationCompany, which compares it with the
        /// header's code and then rewrites it in the dashed form.
        /// </summary>
        public string Key_MADN = string.Empty;
        public string Key_TenDN = string.Empty;
        public string Key_DiaChi = string.Empty;
        public string Key_QuanHuyen = string.Empty;
        public string Key_TinhThanh = string.Empty;
        public string Key_DienThoai = string.Empty;
        public string Key_SoTK = string.Empty;
        public string Key_Fax = string.Empty;
        public string Key_Email = string.Empty;
        public string Key_Nghanh = string.Empty;
        public string Key_TKNH = string.Empty;
        public string Key_NamTC = string.Empty;
        public string Key_NguoiKy = string.Empty;
        public string Key_MaCuc = string.Empty;
        public string Key_TenCuc = string.Empty;
        public string Key_MaChiCuc = string.Empty;
        public string Key_TenChiCuc = string.Empty;
        public string Key_TenDVChuQuan = string.Empty;
        public string Key_MaDVChuQuan = string.Empty;
        public string Key_NguoiLienHe = string.Empty;
        public string Key_DienThoaiLienHe = string.Empty;
        public string Key_EmailLienHe = string.Empty;
        public string Key_IsDaiLy = string.Empty;
        public string Key_MADaiLy = string.Empty;
        public string Key_TenDaiLy = string.Empty;
        public string Key_DiaChiDaiLy = string.Empty;
        public string Key_QuanHuyenDaiLy = string.Empty;
        public string Key_TinhThanhDaiLy = string.Empty;
        public string Key_DienThoaiDaiLy = string.Empty;
        public string Key_EmailDaiLy = string.Empty;
        public string Key_HopDongDaLy = string.Empty;
        public string Key_NgayHDDaiLy = string.Empty;
        public string Key_FaxDaLy = string.Empty;
        public string Key_TenNVDaLy = string.Empty;
        public string Key_SoChungChiNV = string.Empty;

        /// <summary>
        /// Pipe-separated values that readImformationCompany extends with company and agent fields;
        /// it is not reset there, so each call appends another set.
        /// </summary>
        private string sFieldValueChungTK = "3.2.0";
        private string sFieldNameChungTK = "kyKKhaiTuThang|kyKKhaiDenThang|kieuKy|NNKD|soTKNganHang|tenNganHang|vbanUyQuyen|tongTienBangChu|tenTK|chucDanh|tthueNopNSNNBChu|kyKKhaiTuNgay|kyKKhaiDenNgay|htenNVienDLyThue|" +
            "chungChiHNghe|versionIHTKK|tIN|fullName|addr|dist|prov|tel|fax|email|mstDLyThue|tenDLyThue|addrDLyThue|distDLyThue|provDLyThue|telDLyThue|faxDLyThue|emailDLyThue|soHDongDLyThue|ngayKyHDDLyThue|" +
            "maTKhai|loaiTKhai|kyKKhai|maCQTNoiNop|dsachPLuc|soLan";

        #endregion

        /// <summary>
        /// In-memory database; it must already hold an Envelope/Database/totalFile node before
        /// ImportExcelToXmlDatabase, which derives the next record id from it.
        /// </summary>
        XmlDocument oXmlDatabase = new XmlDocument();
        DBNodeFile dbFile = new DBNodeFile();
        #region Functions
        /// <summary>
        ///  Doc thong tin header
        /// </summary>
        /// <param name="fileName">File dung de doc doi xung voi to khai</param>
        /// <returns>Neu co loi sẽ bao textError</returns>
        public bool readImformationCompany(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            string strTemp = "";
            doc.Load(fileName);
            string[] strKey;
            string sMST_Header = "";
            //Lay du lieu trong phan header
            XmlNodeList nodeList = doc.SelectNodes("Envelope/Cells/Cell");
            foreach (XmlNode node in nodeList)
            {
                // Each CellID is split on '_': the part after the first underscore is read as a
                // number that picks the Key_ field, and the part before it only matters for codes
                // 26 and 28. A CellID without an underscore or with a non-numeric second part
                // throws, and codes not listed are ignored.
                strKey = node.Attributes.GetNamedItem("CellID").Value.Split('_');
                // Values pass through XMLContentData, so '&', '<', '>' and quotes reach the Key_
                // fields as entities.
                strTemp = node.Attributes.GetNamedItem("Value").Value;// sua loi khong lay dong tiep theo
                strTemp = XMLContentData(strTemp);
                switch (Convert.ToInt16(strKey[1]))
                {
                    case 2:
                        // The code may span several cells with code 2; they are joined in document
                        // order, so '0123' and '456' give '0123456'.
                        sMST_Header = sMST_Header == "" ? strTemp : sMST_Header + strTemp;
                        break;
                    case 4:
                        Key_TenDN = strTemp;
                        break;
                    case 6:
                        Key_DiaChi = strTemp;
                        break;
                    case 8:
                        Key_QuanHuyen = strTemp;
                        break;
                    case 10:
                        Key_TinhThanh = strTemp;
                        break;
                    case 12:
                        Key_DienThoai = strTemp;
                        break;
                    case 14:
                        Key_Fax = strTemp;
                        break;
                    case 16:
                        Key_Email = strTemp;
                        break;
                    case 18:
                        Key_Nghanh = strTemp;
                        break;
                    case 20:
                        Key_SoTK = strTemp;
                        break;
                    case 22:
                        Key_NamTC = strTemp;
                        break;
                    case 24:
                        Key_NguoiKy = strTemp;
                        break;
                    case 26:
                        //Neu truong hop daily khai hai cuc thue
                        //Cuc thue muc 1:D, chi cuc muc 2:R
                        if (strKey[0] == "D")
                        {
                            Key_TenCuc = strTemp;
                        }
                        if (strKey[0] == "R")
                        {
                            Key_MaCuc = strTemp;
                        }
                        break;
                    case 28:
                        if (strKey[0] == "D")
                        {
                            Key_TenChiCuc = strTemp;
                        }
                        if (strKey[0] == "R")
                        {
                            Key_MaChiCuc = strTemp;
                        }
                        break;
                    case (30):
                        Key_TenDVChuQuan = strTemp;
                        break;
                    case (32):
                        Key_MaDVChuQuan = strTemp;
                        break;
                    case (34):
                        Key_NguoiLienHe = strTemp;
                        break;
                    case (36):
                        Key_DienThoaiLienHe = strTemp;
                        break;
                    case (38):
                        Key_EmailLienHe = strTemp;
                        break;
                    case (40):
                        // An empty flag is stored as "0", so Key_IsDaiLy is not left empty once a
                        // cell with code 40 is read.
                        if (strTemp == "")
                        {
                            strTemp = "0";
                        }
                        Key_IsDaiLy = strTemp;
                        break;
                    case (42):
                        Key_MADaiLy = strTemp;
                        break;
                    case (44):
                        Key_TenDaiLy = strTemp;
                        break;
                    case (46):
                        Key_DiaChiDaiLy = strTemp;
                        break;
                    case (48):
                        Key_QuanHuyenDaiLy = strTemp;
                        break;
                    case (50):
                        Key_TinhThanhDaiLy = strTemp;
                        break;
                    case (52):
                        Key_DienThoaiDaiLy = strTemp;
                        break;
                    case (54):
                        Key_FaxDaLy = strTemp;
                        break;
                    case (56):
                        Key_EmailDaiLy = strTemp;
                        break;
                    case (58):
                        Key_HopDongDaLy = strTemp;
                        break;
                    case (60):
                        Key_NgayHDDaiLy = strTemp;
                        break;
                    case (62):
                        Key_TenNVDaLy = strTemp;
                        break;
                    case (64):
                        Key_SoChungChiNV = strTemp;
                        break;
                }
            }
            // bo sung them cac tham so vao chuoi
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_MADN + "|" + Key_TenDN;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_DiaChi;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_QuanHuyen;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_TinhThanh;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_DienThoai;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_Fax;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_Email;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_MADaiLy;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_TenDaiLy;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_DiaChiDaiLy;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_QuanHuyenDaiLy;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_TinhThanhDaiLy;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_DienThoaiDaiLy;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_FaxDaLy;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_EmailDaiLy;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_HopDongDaLy;
            sFieldValueChungTK = sFieldValueChungTK + "|" + Key_NgayHDDaiLy;
            // Dashes are ignored on both sides, so '0123456789-001' and '0123456789001' match; on
            // a mismatch the Key_ fields have already been overwritten and sFieldValueChungTK
            // already extended.
            if (Key_MADN.Replace("-", "") != sMST_Header.Replace("-", ""))
            {
                errorText = "Mã doanh nghiệp trong tệp header không đúng: " + sMST_Header;
                if (!isUseForWeb)
                {
                    ETASIgn.TVANClientXmlDBUtility.MsgBox(errorText);
                }
                return false;
            }
            // Rebuilds the code from the header: more than ten characters get a dash after the
            // tenth, so '0123456789001' becomes '0123456789-001'; ten or fewer are kept as they
            // are.
            sMST_Header = sMST_Header.Replace("-", "").Trim();
            if (sMST_Header.Length > 10)
                Key_MADN = sMST_Header.Substring(0, 10) + "-" + sMST_Header.Substring(10);
            else
                Key_MADN = sMST_Header.Trim();
            return true;
        }

        /// <summary>
        /// Doc chuoi barcode tra ve danh sach gia tri
        /// </summary>
        /// <param name="strText">Chuoi dung de doc</param>
        /// <returns>Danh sach gia tri theo thu tu tu 1</returns>
        public Hashtable ParseBacodeList(string strText)
        {
            Hashtable barcodeList = new Hashtable();
            string tmpStr = "";
            string tempText;
            string tempValue;

            int lenName = 1;
            // First pass: every '<...>' segment loses spaces and line breaks and has soft hyphens
            // and underscores turned into '-', while text between segments is kept, so
            // '<TCT_BARCODE>' comes out as '<TCT-BARCODE>'. The text must not start with '<',
            // because a '<' at position 0 ends the loop at once and nothing is copied.
            int OpenIndex = strText.IndexOf("<", 0);
            int CloseIndex = strText.IndexOf(">", 0);
            while (OpenIndex > 0 & CloseIndex > 0)
            {
                tempText = strText.Substring(0, OpenIndex);
                strText = strText.Substring(OpenIndex, strText.Length - OpenIndex);
                CloseIndex = strText.IndexOf(">", 0);
                if (CloseIndex < 0)
                {
                    break;
                }
                tempValue = strText.Substring(0, strText.IndexOf(">", 0));
                while (tempValue.IndexOf("\r\n") >= 0) { tempValue = tempValue.Replace("\r\n", ""); }
                while (tempValue.IndexOf(" ") >= 0) { tempValue = tempValue.Replace(" ", ""); }
                while (tempValue.IndexOf("\n") >= 0) { tempValue = tempValue.Replace("\n", ""); }
                while (tempValue.IndexOf("­") >= 0) { tempValue = tempValue.Replace("­", "-"); } //Ki tu loi “- là “­” và không được “-”
                while (tempValue.IndexOf("_") >= 0) { tempValue = tempValue.Replace("_", "-"); }
                tmpStr = tmpStr + tempText + tempValue;
                // The '>' stays at the start of the remaining text and becomes the first character
                // of the next tempText; text after the last '>' is not copied. Trace:
                // 'x<TCT-BARCODE>a ~ b</TCT-BARCODE>' yields 'x<TCT-BARCODE>a ~ b</TCT-BARCODE'.
                strText = strText.Substring(strText.IndexOf(">", 0), strText.Length - (strText.IndexOf(">", 0)));
                OpenIndex = strText.IndexOf("<", 0);
            }
            strText = tmpStr;
            // Second pass: each block from '<TCT' up to the next '</TCT' becomes one entry keyed
            // 1, 2, 3 in order of appearance, which ParseBacodeStr relies on.
            int OpenIndexTCT = strText.IndexOf("<TCT", 0);
            CloseIndex = strText.IndexOf("</TCT", 0);
            while (OpenIndexTCT > 0 & CloseIndex > 0)
            {
                strText = strText.Substring(OpenIndexTCT, strText.Length - OpenIndexTCT);
                CloseIndex = strText.IndexOf(">", 0);
                if (CloseIndex < 0)
                {
                    break;
                }
                tempValue = strText.Substring(0, strText.IndexOf("</TCT", 0));
                // Removes the opening tag, including its soft-hyphen spelling; continuing the
                // trace, '<TCT-BARCODE>a ~ b' becomes 'a ~ b', then 'a~b' after the '~' trimming
                // below.
                tempValue = tempValue.Replace("<TCT-BARCODE>", "");
                tempValue = tempValue.Replace("<TCT­BARCODE>", "");
                tempValue = tempValue.Replace("</TCT-BARCODE>", "");
                while (tempValue.IndexOf("~ ") >= 0) { tempValue = tempValue.Replace("~ ", "~"); }
                while (tempValue.IndexOf(" ~") >= 0) { tempValue = tempValue.Replace(" ~", "~"); }
                while (tempValue.IndexOf("\r\n") >= 0) { tempValue = tempValue.Replace("\r\n", ""); }
                while (tempValue.IndexOf("\n") >= 0) { tempValue = tempValue.Replace("\n", ""); }
                // Entries are escaped with XMLData, which leaves '<' and '>' as they are.
                tempValue = XMLData(tempValue);
                barcodeList.Add(lenName, tempValue);
                // Moves to the closing tag so the next search for '<TCT-' starts after this block.
                strText = strText.Substring(strText.IndexOf("</TCT-", 0), strText.Length - strText.IndexOf("</TCT-", 0));
                OpenIndexTCT = strText.IndexOf("<TCT-", 0);
                lenName++;
            }
            return barcodeList;
        }

        /// <summary>
        /// Trims, then escapes '&amp;' first so the entities added afterwards are not escaped
        /// again; '&lt;' and '&gt;' are left alone, unlike XMLContentData.
        /// </summary>
        public string XMLData(string myValue)
        {
            string myNewValue = myValue.Trim();

            myNewValue = myNewValue.Replace("&", "&amp;");
            myNewValue = myNewValue.Replace("'", "&apos;");
            myNewValue = myNewValue.Replace("\"", "&quot;");
            return myNewValue;

        }
        /// <summary>
        /// Trims and escapes all five XML special characters, '&amp;' first so no entity is escaped
        /// twice.
        /// </summary>
        public string XMLContentData(string myValue)
        {
            string myNewValue = myValue.Trim();
            myNewValue = myNewValue.Replace("&", "&amp;");
            myNewValue = myNewValue.Replace(">", "&gt;");
            myNewValue = myNewValue.Replace("<", "&lt;");
            myNewValue = myNewValue.Replace("'", "&apos;");
            myNewValue = myNewValue.Replace("\"", "&quot;");
            return myNewValue;

        }
        /// <summary>
        /// Doc chuoi barcode tra ve chuoi gia tri da ghep
        /// </summary>
        /// <param name="strText">Chuoi du lieu barcode</param>
        /// <returns>Chuoi gia tri dang Unicode</returns>
        public string ParseBacodeStr(string strText)
        {
            Hashtable barcodeList = ParseBacodeList(strText);
            string strsample = "";
            //Chuyển tu mã Tcvn3 sang Unicode
            for (int i = 1; i <= barcodeList.Count; i++)
            {
                // Keys run from 1 to Count without gaps, so this loop visits every block in order;
                // blocks are joined with no separator before the conversion.
                strsample += (string)barcodeList[i];

            }
            return Converter.TCVN3ToUnicode(strsample);
        }

        public string ReadPdfFile(string Filename)
        {
            // The first reader only supplies the page count; each page is then read through a
            // fresh reader with SimpleTextExtractionStrategy, and page texts are joined with
            // nothing between them.
            PdfReader pdfReader = new PdfReader(Filename);
            System.Text.StringBuilder text_out = new System.Text.StringBuilder();
            int NumberOfPages = pdfReader.NumberOfPages;
            pdfReader.Close();
            for (int i = 1; i <= NumberOfPages; i++)
            {
                ITextExtractionStrategy strategy = new SimpleTextExtractionStrategy();
                PdfReader pdfPageReader = new PdfReader(Filename);
                try
                {
                    text_out.Append(PdfTextExtractor.GetTextFromPage(pdfPageReader, i, strategy));
                }
                finally
                {
                    pdfPageReader.Close();
                }
            }
            return text_out.ToString();
        }
        
        #region Chuan Hoa chuoi value

        /// <summary>
        /// Same as the five-argument overload with lamTron false, so computed values are not
        /// rounded.
        /// </summary>
        public void ChuanHoaChuoiValue(ref string[] arFieldValue, SortedList CotCanTinh, int soCot, SortedList listName)
        {
            ChuanHoaChuoiValue(ref arFieldValue, CotCanTinh, soCot, listName, false);
        }
        public void ChuanHoaChuoiValue(ref string[] arFieldValue, SortedList CotCanTinh, int soCot, SortedList listName, bool lamTron)
        {
            if (CotCanTinh == null) return;
            // CotCanTinh maps a column index to its formula, and arFieldValue holds only the input
            // columns, soCot minus CotCanTinh.Count per row; with no formulas or fewer values than
            // one row the array is left untouched.
            if (CotCanTinh.Count == 0 || arFieldValue.Length < (soCot - CotCanTinh.Count)) { }
            else
            {
                //so hang
                int soHang = arFieldValue.Length / (soCot - CotCanTinh.Count);

                //them cac gia tri 0 vao
                for (int i = 0; i < soHang; i++)
                {
                    // A "0" placeholder is inserted at each formula column, row by row and left to
                    // right, so later values shift right and row i ends up starting at i*soCot.
                    // Example: soCot 4, formula at column 3, values a to f: inserting at 3 and
                    // then 7 gives a,b,c,0,d,e,f,0.
                    for (int c = 0; c < soCot; c++)
                    {
                        if (CotCanTinh.ContainsKey(c))
                        {
                            ChenVaoChuoi(ref arFieldValue, i * soCot + c, "0");
                        }
                    }
                }

                // Formulas are evaluated per row in column order and written back in place, so a
                // formula may use '[n]' to read a column computed earlier in the same row.
                for (int i = 0; i < soHang; i++)
                {
                    for (int c = 0; c < soCot; c++)
                    {
                        if (CotCanTinh.ContainsKey(c))
                        {
                            string val = CotCanTinh[c].ToString();
                            string[] biencheck = val.Split('|');
                            // A three-part formula 'condition|then|else' picks its expression by
                            // evaluating the condition with the row's values; a comparison inside
                            // number() gives 1 when true. Example: '[1]>0|[1]|0' uses column 1
                            // when it is positive, otherwise 0.
                            if (biencheck.Length == 3)
                            {
                                val = biencheck[0];
                                MatchCollection indexColumn = Regex.Matches(val, @"\[\d+\]");
                                for (int convert = indexColumn.Count - 1; convert >= 0; convert--)
                                {
                                    string vari = indexColumn[convert].Value;
                                    val = val.Replace(vari, arFieldValue[(i * soCot) + int.Parse(vari.Replace("[", "").Replace("]", ""))]);
                                }
                                if (Evaluate(val) == 1)
                                {
                                    val = biencheck[1];
                                }
                                else
                                    val = biencheck[2];
                            }
                            // Each '[n]' is replaced by the text of column n of the current row,
                            // so '[1]*[2]' with 3 and 4 becomes '3*4' and evaluates to 12.
                            MatchCollection indexColumn1 = Regex.Matches(val, @"\[\d+\]");
                            for (int jj = indexColumn1.Count - 1; jj >= 0; jj--)
                            {
                                string vari = indexColumn1[jj].Value;
                                val = val.Replace(vari, arFieldValue[(i * soCot) + int.Parse(vari.Replace("[", "").Replace("]", ""))]);
                            }
                            // When listName is given, an expression equal to one of its keys takes
                            // the mapped value instead of being evaluated.
                            if (listName == null)
                                arFieldValue[i * soCot + c] = Evaluate(val).ToString();
                            else
                            {
                                if (listName.ContainsKey(val))
                                    arFieldValue[i * soCot + c] = listName[val].ToString();
                                else
                                    arFieldValue[i * soCot + c] = Evaluate(val).ToString();
                            }
                            // Text that is not a number evaluates to NaN, which is stored as an
                            // empty string.
                            if (arFieldValue[i * soCot + c] == "NaN")
                                arFieldValue[i * soCot + c] = "";
                            // Math.Round rounds halves to even here, so 2.5 becomes 2 and 3.5
                            // becomes 4.
                            if (lamTron)
                            {
                                double xx = 0;
                                if (double.TryParse(arFieldValue[i * soCot + c], out xx))
                                {
                                    arFieldValue[i * soCot + c] = Math.Round(xx).ToString();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds an array one longer with value at index and later items moved right; an index
        /// equal to the length appends at the end, and the caller's reference is replaced, hence
        /// ref.
        /// </summary>
        private void ChenVaoChuoi(ref string[] arFieldValue, int index, string value)
        {
            if (index < 0 || index > arFieldValue.Length + 1) return;
            string[] arTemp = new string[arFieldValue.Length + 1];
            for (int i = 0; i < index; i++)
            {
                arTemp[i] = arFieldValue[i];
            }
            arTemp[index] = value;
            for (int i = index + 1; i < arTemp.Length; i++)
            {
                arTemp[i] = arFieldValue[i - 1];
            }
            arFieldValue = arTemp;
        }
        /// <summary>
        /// Rewrites the arithmetic as XPath and evaluates it against an empty document: '+', '-'
        /// and '*' are spaced, '/' becomes div and '%' becomes mod, so '10/4' runs as 'number(10
        /// div 4)' and gives 2.5. Comparisons pass through and give 1 or 0, and a bare word is read
        /// as a path to nothing and gives NaN.
        /// </summary>
        public double Evaluate(string expression)
        {
            string stringXpath = string.Format("number({0})", new Regex(@"([\+\-\*])").
                                            Replace(expression, " ${1} ").
                                            Replace("/", " div ").
                                            Replace("%", " mod "));
            XPathDocument xDoc = new XPathDocument(
                                    new StringReader("<r/>")
                                );
            return (double)xDoc.CreateNavigator().Evaluate(stringXpath);
        }
        #endregion

        /// <summary>
        /// Tao doan XML cho mang Barcode voi so cot la soCot
        /// </summary>
        /// <param name="arBarCodeValue">Mang barcode</param>
        /// <param name="soCot">So cot</param>
        /// <param name="mangIndexCotTinhTong">Cac index can tinh tong</param>
        /// <param name="sType">Chuoi Type cong voi phan xu ly dau phay</param>
        /// <returns></returns>
        public string CreateCellsNode(string[] arBarCodeValue, int soCot, int[] mangIndexCotTinhTong, string sType)
        {
            string[] arType = sType.Split('|');
            string strCellsNodeReturned = "";
            // Only whole rows of soCot values are written; values left over after the last full
            // row are skipped.
            int soHang = arBarCodeValue.Length / soCot;
            SortedList totalValue = new SortedList();
            // Each index in mangIndexCotTinhTong starts a running total at 0; a repeated index
            // makes SortedList.Add throw.
            if (mangIndexCotTinhTong != null)
            {
                for (int i = 0; i < mangIndexCotTinhTong.Length; i++)
                {
                    totalValue.Add(mangIndexCotTinhTong[i], 0);
                }
            }
            for (int i = 0; i < soHang; i++)
            {
                strCellsNodeReturned += "<Cells>";
                for (int y = 0; y < soCot; y++)
                {
                    string value = XMLData(arBarCodeValue[i * soCot + y]);
                    // sType holds one '|' flag per column; columns flagged "1" are reformatted as
                    // numbers, and columns beyond the flags are written as they are.
                    if (arType.Length > y)
                        if (arType[y].Equals("1"))
                        {
                            value = RemoveSpaceInNumberExcel(value);
                        }
                    strCellsNodeReturned += "<Cell CellID = \"\" Value = \"" + value + "\" Total = \"0\" />";
                    if (totalValue.ContainsKey(y))
                    {
                        //Tinh phan tram
                        string temp = arBarCodeValue[i * soCot + y];
                        while (temp.IndexOf(" ") >= 0) { temp = temp.Replace(" ", ""); }
                        if (temp.Contains("%"))
                        {
                            temp = temp.Replace("%", "");
                            totalValue[y] = double.Parse(totalValue[y].ToString()) + (double.Parse(temp.Length == 0 ? "0" : temp) / 100);
                        }
                        else
                        {
                            totalValue[y] = double.Parse(totalValue[y].ToString()) + double.Parse(temp.Length == 0 ? "0" : temp);
                        }
                    }
                }
                strCellsNodeReturned += "</Cells>";
            }
            // One extra Cells row carries only the totals, in ascending column order, so it has
            // fewer cells than a data row unless every column is totalled.
            if (totalValue.Count > 0)
            {
                strCellsNodeReturned += "<Cells>";
                for (int i = 0; i < totalValue.Count; i++)
                {
                    strCellsNodeReturned += "<Cell CellID = \"\" Value = \"" + totalValue.GetByIndex(i).ToString() + "\" Total=\"0\" />";

                }
                strCellsNodeReturned += "</Cells>";
            }
            return strCellsNodeReturned;
        }
        /// <summary>
        /// Writes every row into a single Cells element with no totals row; values are escaped and
        /// formatted as in the other overload.
        /// </summary>
        public string CreateCellsNode(string[] arBarCodeValue, int soCot, string sType)
        {
            string[] arType = sType.Split('|');
            string strCellsNodeReturned = "";
            int soHang = arBarCodeValue.Length / soCot;
            strCellsNodeReturned += "<Cells>";
            for (int i = 0; i < soHang; i++)
            {
                for (int y = 0; y < soCot; y++)
                {
                    string value = XMLData(arBarCodeValue[i * soCot + y]);
                    if (arType.Length > y)
                        if (arType[y].Equals("1"))
                        {
                            value = RemoveSpaceInNumberExcel(value);
                        }
                    strCellsNodeReturned += "<Cell CellID = \"\" Value = \"" + value + "\" Total = \"0\" />";

                }
            }
            strCellsNodeReturned += "</Cells>";
            return strCellsNodeReturned;
        }
        public void ImportExcelToXmlDatabase(string xmlForExcel, string xmlPath, string pathHTM, string idParent, string kyKhai, string namKhai, string MST, string Name, string typePrint, string stypeKhai, string type, string ngayKy, string nguoiKy)
        {

            // "aa" gives addition C and any other value gives B.
            string addition = stypeKhai == "aa" ? "C" : "B";
            try
            {

                // The cell XML is parsed and saved to xmlPath before any record is built, so
                // malformed input throws without touching the database.
                XmlDocument oXmlFile = new XmlDocument();
                oXmlFile.LoadXml(xmlForExcel);
                oXmlFile.Save(xmlPath);

                // Works on a local DBNodeFile; the class field of the same name is not changed.
                DBNodeFile dbFile = new DBNodeFile();
                // The new id is totalFile plus one, for example 41 when totalFile is 40; a missing
                // node or non-numeric text throws.
                dbFile.id = (Convert.ToInt32(oXmlDatabase.SelectSingleNode("Envelope/Database/totalFile").InnerText) + 1).ToString();

                dbFile.idParent = idParent;

                dbFile.Ref = Guid.NewGuid().ToString();
                dbFile.sendType = "G10";
                dbFile.sendFunction = "0006";
                dbFile.toCode = Key_MaChiCuc;
                dbFile.toName = Key_TenChiCuc;
                dbFile.name = Name;
                dbFile.addition = addition;
                dbFile.type = type;

                // pdfName is sPDFPath without sPathFolderPDF, and the paths below lose the
                // StartupPath prefix, so with StartupPath 'C:\App' a PDF at 'C:\App\Data\x.pdf' is
                // stored as '\Data\x.pdf'.
                dbFile.pdfName = sPDFPath.Replace(sPathFolderPDF, "");
                dbFile.pdfPath = sPDFPath;
                dbFile.pathHTM = pathHTM;
                dbFile.xmlPath = xmlPath;
                dbFile.isSign = "0";
                // The creation time, in day/month/year form, is also stored as the declaration
                // date.
                dbFile.dateCreate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                dbFile.ngayKeKhai = dbFile.dateCreate;
                dbFile.status = "1";
                dbFile.statusText = "Đã in";
                dbFile.version = Version;
                dbFile.filePath = sPDFPath.Replace(StartupPath, "");
                dbFile.pathHTM = dbFile.pathHTM.Replace(StartupPath, "");
                dbFile.xmlPath = dbFile.xmlPath.Replace(StartupPath, "");
                dbFile.fileType = typePrint;
                dbFile.period = kyKhai;
                dbFile.year = namKhai;
                dbFile.isImport = "1";
                XmlNode nodeFile = createNodeFile(dbFile);

                // The record is added before CreateExcelFile, which is handed only dbFile.id and a
                // database path.
                AddNodeFileToDatabase(nodeFile, namKhai);
                //ImportExcel
                string errorTextReturned = "";
                CreateExcel.clsCreateExcel oCreate = new CreateExcel.clsCreateExcel();
                oCreate.ngayKy = ngayKy;
                oCreate.nguoiKy = nguoiKy;
                oCreate.StartupPath = StartupPath;
                oCreate.sKey_MADN = MST.Trim();
                oCreate.sKey_TENDN = Key_TenDN;
                oCreate.sKey_TENDL = Key_TenDaiLy;
                oCreate.sKey_MADL = Key_MADaiLy;
                // The Excel builder gets its own path from StartupPath, DataFolderName and the
                // trimmed MST, not sPathDatabase.
                oCreate.sPathDatabase = oCreate.StartupPath + DataFolderName + oCreate.sKey_MADN + "\\ManageDatabase.xml";
                errorText = oCreate.CreateExcelFile(dbFile.id, ref errorTextReturned);
                // A non-empty error removes the just-added record through RemoveFile and shows a
                // message only outside web use; no exception is raised for this case.
                if (errorText != "")
                {
                    if (!isUseForWeb)
                        ETASIgn.TVANClientXmlDBUtility.MsgBox(errorText);
                    RemoveFile(dbFile.id);
                }
                // Reloading from sPathDatabase refreshes the in-memory copy after the record and
                // Excel steps, and also runs when the Excel step returned an error.
                LoadDatabase();
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace after any failure, including one in the
                // save or the Excel step.
                throw;
            }
        }
        /// <summary>
        /// Finds the record whose ref child equals refValue and renames its xmlName, xmlPath,
        /// pathHTM, filePath and pdfName by inserting the lanKeKhai number, copying the files that
        /// exist. A missing or non-numeric lanKeKhai counts as 1 and no match changes nothing. Only
        /// the document in memory is edited, so the caller must save it, and any failure reaches
        /// the caller as a plain Exception carrying only the message.
        /// </summary>
        public static void SaoLuuToKhai(ref XmlDocument xmlContent, string refValue)
        {
            try
            {
                XmlNode nodeDatabase = xmlContent.SelectSingleNode("/Envelope/Database");
                XmlNode node = nodeDatabase.SelectSingleNode("/Envelope/Database/Years/File[ref ='" + refValue + "']");
                if (node != null)
                {
                    int lanKeKhai = 1;
                    if (node.SelectSingleNode("lanKeKhai") != null)
                    {
                        try
                        {
                            lanKeKhai = int.Parse(node.SelectSingleNode("lanKeKhai").InnerText);
                        }
                        catch
                        {
                            lanKeKhai = 1;
                        }
                    }
                    node.SelectSingleNode("xmlName").InnerText = ThayDoiDuongDan(node.SelectSingleNode("xmlName").InnerText, lanKeKhai, false);
                    node.SelectSingleNode("xmlPath").InnerText = ThayDoiDuongDan(node.SelectSingleNode("xmlPath").InnerText, lanKeKhai, true);
                    node.SelectSingleNode("pathHTM").InnerText = ThayDoiDuongDan(node.SelectSingleNode("pathHTM").InnerText, lanKeKhai, true);
                    node.SelectSingleNode("filePath").InnerText = ThayDoiDuongDan(node.SelectSingleNode("filePath").InnerText, lanKeKhai, true);
                    node.SelectSingleNode("pdfName").InnerText = ThayDoiDuongDan(node.SelectSingleNode("pdfName").InnerText, lanKeKhai, false);

                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Inserts index before every '.' in s, so '\Data\a.xml' with 2 becomes '\Data\a2.xml' and
        /// 'a.b.xml' becomes 'a2.b2.xml'. If StartupPath plus s names a file it is copied to the
        /// new name, overwriting, so s must be relative with a leading separator. On failure it
        /// shows a message outside web use and returns s unchanged, so SaoLuuToKhai keeps the
        /// stored path.
        /// </summary>
        public static string ThayDoiDuongDan(string s, int index, bool copy)
        {
            try
            {
                string newName = s.Replace(".", index.ToString() + ".");
                if (File.Exists(System.Windows.Forms.Application.StartupPath + s))//co khai báo bản sao lưu
                {
                    File.Copy(System.Windows.Forms.Application.StartupPath + s, System.Windows.Forms.Application.StartupPath + newName, true);
                }
                return newName;
            }
            catch (Exception)
            {
                if (!isUseForWeb)
                {
                    ETASIgn.TVANClientXmlDBUtility.MsgBox("Không sao lưu được tệp:" + s);
                }
                return s;
            }
        }
        /// <summary>
        /// Splits s and sType on '|' and cleans each value flagged "1" with RemoveSpaceInNumber, so
        /// '1 000|abc' with '1|0' gives '1000|abc'. A null or empty sType returns s unchanged,
        /// values without a flag are kept, and any exception yields an empty string.
        /// </summary>
        public static string RemoveSpaceInNumberList(string s, string sType)
        {
            if (sType == null) return s;
            if (sType.Length == 0) return s;
            string[] ar = s.Split('|');
            string[] arType = sType.Split('|');
            string sreturn = "";
            try
            {
                for (int i = 0; i < ar.Length; i++)
                {
                    string temp = ar[i];
                    if (i < arType.Length)
                        if (arType[i].Equals("1"))
                        {
                            temp = RemoveSpaceInNumber(ar[i]);
                        }
                    sreturn += temp + "|";
                }
                if (sreturn.Length > 0) sreturn = sreturn.Substring(0, sreturn.Length - 1);

            }
            catch (Exception)
            {
                sreturn = "";
            }
            return sreturn;
        }
        /// <summary>
        /// Same walk as RemoveSpaceInNumberList, but flagged values go through
        /// RemoveSpaceInNumberExcel.
        /// </summary>
        public static string RemoveSpaceInNumberListExcel(string s, string sType)
        {
            if (sType == null) return s;
            if (sType.Length == 0) return s;
            string[] ar = s.Split('|');
            string[] arType = sType.Split('|');
            string sreturn = "";
            try
            {
                for (int i = 0; i < ar.Length; i++)
                {
                    string temp = ar[i];
                    if (i < arType.Length)
                        if (arType[i].Equals("1"))
                        {
                            temp = RemoveSpaceInNumberExcel(ar[i]);
                        }
                    sreturn += temp + "|";
                }
                if (sreturn.Length > 0) sreturn = sreturn.Substring(0, sreturn.Length - 1);

            }
            catch (Exception)
            {
                sreturn = "";
            }
            return sreturn;
        }
        /// <summary>
        /// Removes spaces and, if the rest parses under the current culture, rewrites it through
        /// double.ToString; negatives go into parentheses by dropping the first character, so '-1
        /// 234' becomes '(1234)', and any zero becomes '0'. Blank text becomes '0', and other text
        /// is returned with its original spaces.
        /// </summary>
        public static string RemoveSpaceInNumberExcel(string s)
        {
            string original = s;
            while (s.IndexOf(" ") >= 0) { s = s.Replace(" ", ""); }
            double num;
            if (double.TryParse(s, out num))
            {
                string value = num.ToString();
                if (num < 0)
                    value = "(" + value.Substring(1) + ")";
                if (num == 0)
                    value = "0";
                return value;
            }
            else
            {
                if (original.Trim() == "") return "0";
                return original;
            }

        }
        /// <summary>
        /// Like RemoveSpaceInNumberExcel, but keeps the spaceless input text and turns '.' into
        /// ','; with '.' as the culture's decimal separator, '-1 234.50' becomes '(1234,50)' where
        /// the Excel form gives '(1234.5)'.
        /// </summary>
        public static string RemoveSpaceInNumber(string s)
        {
            string original = s;
            while (s.IndexOf(" ") >= 0) { s = s.Replace(" ", ""); }
            double num;
            if (double.TryParse(s, out num))
            {
                string value = s.Replace(".", ",");
                if (num < 0)
                    value = "(" + value.Substring(1) + ")";
                if (num == 0)
                    value = "0";
                return value;
            }
            else
            {
                if (original.Trim() == "") return "0";
                return original;
            }

        }
        /// <summary>
        /// Rebuilds the list with value inserted at index: 'a|b|c', 1 and 'x' give 'a|x|b|c', and
        /// index 3 appends to give 'a|b|c|x'. An index below 0 or beyond the item count throws
        /// inside the loop and the input is returned unchanged.
        /// </summary>
        public string InsertValue(string input, char splitChar, int index, string value)
        {
            try
            {
                string[] strIndexList = input.Split(splitChar);
                string returnInput = "";
                for (int i = 0; i < strIndexList.Length + 1; i++)
                {
                    if (i < index)
                        returnInput += strIndexList[i] + splitChar;
                    else if (i == index)
                        returnInput += value + splitChar;
                    else
                        returnInput += strIndexList[i - 1] + splitChar;
                }
                if (returnInput.Length > 0)
                    return returnInput.Substring(0, returnInput.Length - 1);
            }
            catch (Exception)
            {

                return input;
            }
            return input;
        }

        /// <summary>
        /// inputName and inputValue are parallel lists, and every position whose name equals
        /// nameValue gets newValue: names 'a|b|c', values '1|2|3', 'b' and '9' give '1|9|3'. Values
        /// past the last name are dropped, and fewer values than names returns inputValue
        /// unchanged.
        /// </summary>
        public string ReplaceValue(string inputName, string inputValue, char splitChar, string nameValue, string newValue)
        {
            try
            {
                string[] strIndexList = inputName.Split(splitChar);
                string[] strValueList = inputValue.Split(splitChar);
                string strreturn = "";
                for (int i = 0; i < strIndexList.Length; i++)
                {
                    if (strIndexList[i] == nameValue)
                    {
                        strValueList[i] = newValue;
                    }
                    if (strreturn == "")
                        strreturn += strValueList[i];
                    else
                        strreturn += splitChar + strValueList[i];
                }
                return strreturn;

            }
            catch (Exception)
            {

                return inputValue;
            }
        }
        /// <summary>
        /// Copies s without the item at index; an index outside 0 to Length-1 drops the last item
        /// instead, and an empty array throws because the new length is -1.
        /// </summary>
        public string[] RemoveItemFromArray(string[] s, int index)
        {
            string[] s_return = new string[s.Length - 1];
            int sp_index = 0;
            for (int i = 0; i < s_return.Length; i++)
            {
                if (i == index)
                    sp_index = 1;
                s_return[i] = s[i + sp_index];
            }
            return s_return;
        }
        #region doc so
        /// <summary>
        /// Digit words for 0 to 9, each with its leading space so words can be appended directly.
        /// </summary>
        private string[] ChuSo = new string[] { " không", " một", " hai", " ba", " bốn", " năm", " sáu", " bẩy", " tám", " chín" };
        /// <summary>
        /// Unit name for each three-digit group, indexed by its power of a thousand; index 0 has
        /// none.
        /// </summary>
        private string[] Tien = new string[] { "", " nghìn", " triệu", " tỷ", " nghìn tỷ", " triệu tỷ" };
        /// <summary>
        /// Splits the amount into six three-digit groups, reads from the highest non-zero group
        /// down with DocSo3ChuSo, adds the unit of each non-zero group, then appends strTail and
        /// capitalises the first letter. Example: 1005000 has groups 1, 5 and 0 and gives 'Một
        /// triệu năm nghìn' followed by strTail.
        /// </summary>
        public string DocTienBangChu(long SoTien, string strTail)
        {
            int lan, i;
            long so;
            string KetQua = "", tmp = "";
            int[] ViTri = new int[6];
            // Negative, zero and oversized amounts return early, so the groups below hold a
            // positive amount and KetQua is not empty when its last character is checked.
            if (SoTien < 0) return "Số tiền âm !";
            if (SoTien == 0) return "Không đồng !";
            if (SoTien > 0)
            {
                so = SoTien;
            }
            else
            {
                so = -SoTien;
            }
            if (SoTien > 8999999999999999) //8,999,999,999,999,999
            {
                return "";
            }

            // Each step divides by the next lower power of a thousand and keeps the remainder, so
            // 2003000000 gives ViTri[3]=2, ViTri[2]=3 and zeros elsewhere.
            ViTri[5] = (int)(so / 1000000000000000);//triệu tỷ
            so = so - ViTri[5] * 1000000000000000;

            ViTri[4] = (int)(so / 1000000000000);//nghìn tỷ
            so = so - ViTri[4] * 1000000000000;
            ViTri[3] = (int)(so / 1000000000);//tỷ
            so = so - ViTri[3] * 1000000000L;
            ViTri[2] = (int)(so / 1000000);//triệu
            ViTri[1] = (int)((so % 1000000) / 1000);//nghìn
            ViTri[0] = (int)(so % 1000);//đơn vị
            // lan is the highest non-zero group, so leading zero groups produce no words.
            if (ViTri[5] > 0)
            {
                lan = 5;
            }
            else if (ViTri[4] > 0)
            {
                lan = 4;
            }
            else if (ViTri[3] > 0)
            {
                lan = 3;
            }
            else if (ViTri[2] > 0)
            {
                lan = 2;
            }
            else if (ViTri[1] > 0)
            {
                lan = 1;
            }
            else
            {
                lan = 0;
            }
            for (i = lan; i >= 0; i--)
            {
                tmp = DocSo3ChuSo(ViTri[i]);
                KetQua += tmp;
                // Zero groups between others add nothing, and an inner group below 100 is read
                // without a hundreds word, so the thousands group 5 of 1005000 reads 'năm nghìn'.
                if (ViTri[i] != 0) KetQua += Tien[i];
            }
            if (KetQua.Substring(KetQua.Length - 1, 1) == ",") KetQua = KetQua.Substring(0, KetQua.Length - 1);//neu la chan qua
            KetQua = KetQua.Trim() + strTail;
            return KetQua.Substring(0, 1).ToUpper() + KetQua.Substring(1);//viet hoa chu dau tien
        }
        /// <summary>
        /// Đọc chữ số 3 chữ số
        /// </summary>
        /// <param name="baso">Ba chữ số</param>
        /// <returns></returns>
        private string DocSo3ChuSo(int baso)
        {
            // Reads one group: 215 gives ' hai trăm mười lăm', 105 gives ' một trăm linh năm', 21
            // gives ' hai mươi mốt' and 0 gives an empty string.
            int tram, chuc, donvi;
            string KetQua = "";
            tram = baso / 100;
            chuc = (baso % 100) / 10;
            donvi = baso % 10;
            if (tram == 0 && chuc == 0 && donvi == 0) return "";
            if (tram != 0)
            {
                KetQua += ChuSo[tram] + " trăm";
                // 'linh' links a hundreds digit to a units digit when the tens digit is 0.
                if ((chuc == 0) && (donvi != 0)) KetQua += " linh";
            }
            if ((chuc != 0) && (chuc != 1))
            {
                KetQua += ChuSo[chuc] + " mươi";
                if ((chuc == 0) && (donvi != 0)) KetQua += " linh";
            }
            if (chuc == 1) KetQua += " mười";
            switch (donvi)
            {
                // A units 1 reads 'mốt' after tens of 20 or more and 'một' otherwise, including
                // after 'mười'.
                case 1:
                    if ((chuc != 0) && (chuc != 1))
                    {
                        KetQua += " mốt";
                    }
                    else
                    {
                        KetQua += ChuSo[donvi];
                    }
                    break;
                // A units 5 reads 'năm' when the tens digit is 0 and 'lăm' after any tens word.
                case 5:
                    if (chuc == 0)
                    {
                        KetQua += ChuSo[donvi];
                    }
                    else
                    {
                        KetQua += " lăm";
                    }
                    break;
                default:
                    if (donvi != 0)
                    {
                        KetQua += ChuSo[donvi];
                    }
                    break;
            }
            return KetQua;
        }
        #endregion doc so

        #endregion Functions

    }
}
