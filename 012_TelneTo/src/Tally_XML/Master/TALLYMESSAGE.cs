/*
 * Maps a TALLYMESSAGE XML element for XmlSerializer, with one child property per master kind such
 * as unit, ledger, stock item or company. On deserialization only the children present are set and
 * the others stay null.
 */
using System.Xml.Serialization;

namespace TelneTo.Tally_XML.Master
{
    [XmlRoot(ElementName = "TALLYMESSAGE")]
    public class TALLYMESSAGE
    {
        [XmlElement(ElementName = "UNIT")]
        public UNIT UNIT { get; set; }

        [XmlElement(ElementName = "GROUP")]
        public GROUP GROUP { get; set; }

        [XmlElement(ElementName = "LEDGER")]
        public LEDGER LEDGER { get; set; }

        [XmlElement(ElementName = "STOCKCATEGORY")]
        public STOCKCATEGORY STOCKCATEGORY { get; set; }

        [XmlElement(ElementName = "STOCKGROUP")]
        public STOCKGROUP STOCKGROUP { get; set; }

        [XmlElement(ElementName = "STOCKITEM")]
        public STOCKITEM STOCKITEM { get; set; }

        [XmlElement(ElementName = "GODOWN")]
        public GODOWN GODOWN { get; set; }

        [XmlElement(ElementName = "COMPANY")]
        public COMPANY COMPANY { get; set; }

        /// <summary>
        /// UDF is read and written as an attribute in the given namespace, not as a child element.
        /// </summary>
        [XmlAttribute(AttributeName = "UDF", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string UDF { get; set; }
    }
}
