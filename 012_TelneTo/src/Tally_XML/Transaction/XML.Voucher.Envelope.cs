using System.Collections.Generic;
using System.Xml.Serialization;
using TelneTo.Tally_XML.Transaction.Class;

namespace TelneTo.Tally_XML.Transaction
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
    /// Each message is written as its own TALLYMESSAGE element directly under REQUESTDATA; the
    /// null entries Voucher adds for voucher types it does not export are left out.
    /// </summary>
    [XmlRoot(ElementName = "REQUESTDATA")]
    public class REQUESTDATA
    {
        [XmlElement(ElementName = "TALLYMESSAGE")]
        public List<TALLYMESSAGE> TALLYMESSAGE { get; set; }
    }

    /// <summary>
    /// One voucher per message.
    /// </summary>
    [XmlRoot(ElementName = "TALLYMESSAGE")]
    public class TALLYMESSAGE
    {
        [XmlElement(ElementName = "VOUCHER")]
        public VOUCHER VOUCHER { get; set; }

        /// <summary>
        /// Because the namespace is the xmlns namespace, this serializes as an xmlns:UDF
        /// declaration on the element.
        /// </summary>
        [XmlAttribute(AttributeName = "UDF", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string UDF { get; set; }
    }
}
