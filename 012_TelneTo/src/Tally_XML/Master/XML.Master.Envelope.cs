using System.Collections.Generic;
using System.Xml.Serialization;

namespace TelneTo.Tally_XML.Master
{
    [XmlRoot(ElementName = "HEADER")]
    public class HEADER
    {
        [XmlElement(ElementName = "TALLYREQUEST")]
        public string TALLYREQUEST { get; set; }
    }

    [XmlRoot(ElementName = "BODY")]
    public class BODY
    {
        [XmlElement(ElementName = "IMPORTDATA")]
        public IMPORTDATA IMPORTDATA { get; set; }
    }

    [XmlRoot(ElementName = "IMPORTDATA")]
    public class IMPORTDATA
    {
        [XmlElement(ElementName = "REQUESTDESC")]
        public REQUESTDESC REQUESTDESC { get; set; }

        [XmlElement(ElementName = "REQUESTDATA")]
        public REQUESTDATA REQUESTDATA { get; set; }
    }

    [XmlRoot(ElementName = "REQUESTDESC")]
    public class REQUESTDESC
    {
        [XmlElement(ElementName = "REPORTNAME")]
        public string REPORTNAME { get; set; }

        [XmlElement(ElementName = "STATICVARIABLES")]
        public STATICVARIABLES STATICVARIABLES { get; set; }
    }

    [XmlRoot(ElementName = "STATICVARIABLES")]
    public class STATICVARIABLES
    {
        [XmlElement(ElementName = "SVCURRENTCOMPANY")]
        public string SVCURRENTCOMPANY { get; set; }
    }

    /// <summary>
    /// Each message is written as its own TALLYMESSAGE element directly under REQUESTDATA.
    /// </summary>
    [XmlRoot(ElementName = "REQUESTDATA")]
    public class REQUESTDATA
    {
        [XmlElement(ElementName = "TALLYMESSAGE")]
        public List<TALLYMESSAGE> TALLYMESSAGE { get; set; }
    }
}
