using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
namespace AxMRDLLST91.MSync
{
    public class DSyncRegistration
    {
        public bool IsSync_SoftwareSetup { get; set; }
        public Int32 NodeID { get; set; }
        public string CustomerID { get; set; }
        public string User_Name { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Password { get; set; }
        public Int32 SyncInterval { get; set; }
        public string SyncServer { get; set; }
        public List<DSyncCompanyRegistration> DSyncCompanies { get; set; }
    }
    public class SyncConfigHandler
    {
        XmlSerializerNamespaces xmlnspace = new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty, string.Empty) });

        public DSyncRegistration dsyncSetup;

        #region INSTANTIATION
        public SyncConfigHandler()
        {
        }
        #endregion
        

        #region METHODS
        public DSyncRegistration GetDSConfiguration(string configPath)
        {            
            DSyncRegistration config = null;
            if (File.Exists(Path.Combine(configPath, "Dsync.config")))
            {
                Utility.WFA_DecryptFile(Path.Combine(configPath, "Dsync.config"), Path.Combine(configPath, "dsynctmp.config"), GlobalClass.EncryKey);

                XmlSerializer xml = new XmlSerializer(typeof(DSyncRegistration));
                using (MemoryStream memStream = new MemoryStream(File.ReadAllBytes(Path.Combine(configPath, "dsynctmp.config"))))
                {
                    using (XmlTextReader xtReader = new XmlTextReader(memStream))
                    {
                        xtReader.XmlResolver = null;
                        config = (DSyncRegistration)xml.Deserialize(xtReader);
                    }
                }
                xml = null;

                if (File.Exists(Path.Combine(configPath, "dsynctmp.config")))
                {
                    File.Delete(Path.Combine(configPath, "dsynctmp.config"));
                }
            }

            return config;
        }
        #endregion
    }
}
