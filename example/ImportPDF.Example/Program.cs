/*
 * Example calling program: imports one declaration PDF as the tax program does, from its barcode
 * text to the record in the XML database and the workbook beside its cell XML.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ImportPDF.Example
{
    public class Program
    {
        public static int Main(string[] args)
        {
            // Four arguments are required: the PDF, the company header XML, the company code and
            // the column count; any further arguments are formula columns.
            if (args.Length < 4)
            {
                Console.WriteLine("Cách dùng: ImportPDF.Example.exe <declaration.pdf> <header.xml> <company code> <columns> [column=formula ...]");
                return 1;
            }
            clsImportPDF oImport = new clsImportPDF();
            // The data folder is built from StartupPath, DataFolderName and the company code.
            // ManageDatabase.xml and the imported declaration's XML, HTM and workbook all go
            // there.
            oImport.StartupPath = Application.StartupPath;
            oImport.Key_MADN = args[2];
            oImport.sPDFPath = Path.GetFullPath(args[0]);
            // The trailing separator lets file names be appended directly to sPathFolderPDF.
            oImport.sPathFolderPDF = Path.GetDirectoryName(oImport.sPDFPath) + Path.DirectorySeparatorChar;
            string sPathFolderData = oImport.StartupPath + oImport.DataFolderName + args[2] + "\\";
            oImport.sPathDatabase = sPathFolderData + "ManageDatabase.xml";
            // LoadDatabase writes an empty database first if the file is missing, so a first
            // import for a company code starts from totalFile 0.
            oImport.LoadDatabase();
            // Key_MADN must be set before this call: readImformationCompany returns false and
            // fills errorText when the header's joined company code differs from it.
            if (!oImport.readImformationCompany(args[1]))
            {
                Console.WriteLine(oImport.errorText);
                return 1;
            }

            // Cac cot co cong thuc, vi du 4=[2]*[3]
            int soCot = int.Parse(args[3]);
            // The keys are column indexes in the widened row and the values are formulas.
            // SortedList keeps the keys ascending and throws on a repeated column.
            SortedList CotCanTinh = new SortedList();
            for (int i = 4; i < args.Length; i++)
            {
                // Splitting into at most two parts keeps any later '=' inside the formula. For
                // example, "4=[2]*[3]" gives key 4 and formula "[2]*[3]". An argument with no '='
                // throws at the next line.
                string[] arFormula = args[i].Split(new char[] { '=' }, 2);
                CotCanTinh.Add(int.Parse(arFormula[0]), arFormula[1]);
            }
            // The barcode text between the TCT-BARCODE tags, already turned into Unicode, is split
            // on '~' into one flat list of values, row after row.
            string[] arValue = oImport.ParseBacodeStr(oImport.ReadPdfFile(oImport.sPDFPath)).Split('~');
            // Each row of soCot minus the formula-column count values is widened to soCot, and
            // each formula column is computed. A null listName means no names are mapped.
            oImport.ChuanHoaChuoiValue(ref arValue, CotCanTinh, soCot, null);
            // The formula columns are also the summed columns: CreateCellsNode appends a totals
            // row for them. The "1" flags turn on number cleaning for every column.
            string sCells = oImport.CreateCellsNode(arValue, soCot, CotCanTinh.Keys.Cast<int>().ToArray(), string.Join("|", Enumerable.Repeat("1", soCot)));

            string sName = Path.GetFileNameWithoutExtension(oImport.sPDFPath);
            string xmlPath = sPathFolderData + sName + ".xml";
            // The code passed as MST must name the same data folder. With another code the
            // workbook builder cannot find the new record, and the record is removed again.
            oImport.ImportExcelToXmlDatabase("<Envelope>" + sCells + "</Envelope>", xmlPath, sPathFolderData + sName + ".htm", "", "", oImport.Key_NamTC, args[2], sName, "", "", "", DateTime.Today.ToString("dd/MM/yyyy"), oImport.Key_NguoiKy);
            if (oImport.errorText != "")
            {
                Console.WriteLine(oImport.errorText);
                return 1;
            }
            Console.WriteLine("XML: " + xmlPath);
            // The workbook is written beside the cell XML under the same name, with the .xlsx
            // extension.
            Console.WriteLine("Excel: " + Path.ChangeExtension(xmlPath, ".xlsx"));
            Console.WriteLine("Database: " + oImport.sPathDatabase);
            return 0;
        }
    }
}
