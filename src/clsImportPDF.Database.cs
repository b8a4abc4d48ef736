/*
 * The XML database part of clsImportPDF: loads the database file at sPathDatabase and adds or
 * removes the records that ImportExcelToXmlDatabase makes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using BrileRa.XsdToXml;

namespace ImportPDF
{
    public partial class clsImportPDF
    {
        /// <summary>
        /// Reason of the last failure of readImformationCompany or ImportExcelToXmlDatabase.
        /// </summary>
        public string errorText = string.Empty;

        /// <summary>
        /// Loads oXmlDatabase from sPathDatabase; a database that does not exist yet is first
        /// written there empty. The file is read as text because XmlDocument.Load(string) turns
        /// the backslashes of a path into separators under Mono.
        /// </summary>
        public void LoadDatabase()
        {
            if (!File.Exists(sPathDatabase))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(sPathDatabase));
                File.WriteAllText(sPathDatabase, "<Envelope><Database><totalFile>0</totalFile></Database></Envelope>");
            }
            oXmlDatabase.LoadXml(File.ReadAllText(sPathDatabase));
        }

        /// <summary>
        /// Builds a File element with a child named as each field of the record, Ref as ref.
        /// </summary>
        private XmlNode createNodeFile(DBNodeFile dbFile)
        {
            XmlElement nodeFile = oXmlDatabase.CreateElement("File");
            foreach (FieldInfo field in typeof(DBNodeFile).GetFields())
            {
                XmlElement node = oXmlDatabase.CreateElement(field.Name == "Ref" ? "ref" : field.Name);
                string sValue = (string)field.GetValue(dbFile);
                if (!string.IsNullOrEmpty(sValue))
                    node.InnerText = sValue;
                nodeFile.AppendChild(node);
            }
            return nodeFile;
        }

        /// <summary>
        /// Appends the record to the Years element of namKhai, adds one to totalFile and saves.
        /// </summary>
        private void AddNodeFileToDatabase(XmlNode nodeFile, string namKhai)
        {
            XmlNode nodeDatabase = oXmlDatabase.SelectSingleNode("Envelope/Database");
            XmlNode nodeYears = nodeDatabase.SelectSingleNode("Years[@year='" + namKhai + "']");
            if (nodeYears == null)
            {
                XmlElement elementYears = oXmlDatabase.CreateElement("Years");
                elementYears.SetAttribute("year", namKhai);
                nodeYears = nodeDatabase.AppendChild(elementYears);
            }
            nodeYears.AppendChild(nodeFile);
            XmlNode nodeTotal = nodeDatabase.SelectSingleNode("totalFile");
            nodeTotal.InnerText = (Convert.ToInt32(nodeTotal.InnerText) + 1).ToString();
            oXmlDatabase.Save(sPathDatabase);
        }

        /// <summary>
        /// Removes the record with that id, takes one from totalFile and saves.
        /// </summary>
        private void RemoveFile(string id)
        {
            XmlNode nodeFile = oXmlDatabase.SelectSingleNode("Envelope/Database/Years/File[id='" + id + "']");
            if (nodeFile == null) return;
            nodeFile.ParentNode.RemoveChild(nodeFile);
            XmlNode nodeTotal = oXmlDatabase.SelectSingleNode("Envelope/Database/totalFile");
            nodeTotal.InnerText = (Convert.ToInt32(nodeTotal.InnerText) - 1).ToString();
            oXmlDatabase.Save(sPathDatabase);
        }
    }
}
