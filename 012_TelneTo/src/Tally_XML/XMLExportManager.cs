/*
 * Serializes a master or voucher envelope to the given path, then rewrites the file to undo the
 * escaping of one character reference. Both methods log any exception and return false; true means
 * the file was written and post-processed.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace TelneTo.Tally_XML
{
    public class XMLExportManager
    {
        public bool XML_Export_Master(string exportFilePath, Master.ENVELOPE objmodel)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Master.ENVELOPE));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // An empty prefix and namespace pair stops XmlSerializer from adding the xsi and
                // xsd declarations to the root element.
                ns.Add("", "");

                TextWriter writer = new StreamWriter(exportFilePath);
                serializer.Serialize(writer, objmodel,ns);
                writer.Close();

                var myFile = File.ReadAllText(exportFilePath);
                // The serializer escapes the ampersand of a literal "&#4;" inside text; replacing
                // the escaped form turns it back into a character reference in the file.
                myFile = myFile.Replace("&amp;#4;", "&#4;");
                File.WriteAllText(exportFilePath, myFile);
                return true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }

        public bool XML_Export_Voucher(string exportFilePath, Transaction.ENVELOPE objmodel)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Transaction.ENVELOPE));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add("", "");

                TextWriter writer = new StreamWriter(exportFilePath);
                serializer.Serialize(writer, objmodel, ns);
                writer.Close();

                var myFile = File.ReadAllText(exportFilePath);
                // Same post-processing as the master export, applied to the voucher file.
                myFile = myFile.Replace("&amp;#4;", "&#4;");
                File.WriteAllText(exportFilePath, myFile);
                return true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }
    }
}
