/*
 * One declaration record of the XML database; clsImportPDF.createNodeFile writes each field as a
 * child element of the same name.
 */
namespace BrileRa.XsdToXml
{
    public class DBNodeFile
    {
        public string id;
        public string idParent;
        public string Ref;
        public string sendType;
        public string sendFunction;
        public string toCode;
        public string toName;
        public string name;
        public string addition;
        public string type;
        public string pdfName;
        public string pdfPath;
        public string pathHTM;
        public string xmlPath;
        public string xmlName;
        public string isSign;
        public string dateCreate;
        public string ngayKeKhai;
        public string status;
        public string statusText;
        public string version;
        public string filePath;
        public string fileType;
        public string period;
        public string year;
        public string isImport;
    }
}
