using System.Collections.Generic;
using System.Xml.Serialization;
using TelneTo.Tally_XML.Model;

namespace TelneTo.Tally_XML.Master
{
    [XmlRoot(ElementName = "UNIT")]
    public class UNIT
    {
        [XmlAttribute(AttributeName = "NAME")]
        public string NAME { get; set; }

        [XmlAttribute(AttributeName = "RESERVEDNAME")]
        public string RESERVEDNAME { get; set; }

        /// <summary>
        /// The unit's name written again as a NAME element inside UNIT.
        /// </summary>
        [XmlElement(ElementName = "NAME")]
        public string _NAME { get; set; }

        [XmlElement(ElementName = "GUID")]
        public string GUID { get; set; }

        [XmlElement(ElementName = "GSTREPUOM")]
        public string GSTREPUOM { get; set; }

        [XmlElement(ElementName = "ISUPDATINGTARGETID")]
        public string ISUPDATINGTARGETID { get; set; }

        [XmlElement(ElementName = "ASORIGINAL")]
        public string ASORIGINAL { get; set; }

        [XmlElement(ElementName = "ISGSTEXCLUDED")]
        public string ISGSTEXCLUDED { get; set; }

        [XmlElement(ElementName = "ISSIMPLEUNIT")]
        public string ISSIMPLEUNIT { get; set; }

        [XmlElement(ElementName = "DECIMALPLACES")]
        public string DECIMALPLACES { get; set; }

        [XmlElement(ElementName = "REPORTINGUQCDETAILS.LIST")]
        public List<REPORTINGUQCDETAILSLIST> REPORTINGUQCDETAILSLIST { get; set; }
    }

    /// <summary>
    /// The name attributes and the GUID that a godown, group, stock group, stock category and stock item start with.
    /// </summary>
    public class MASTERRECORD
    {
        [XmlAttribute(AttributeName = "NAME")]
        public string NAME { get; set; }

        [XmlAttribute(AttributeName = "RESERVEDNAME")]
        public string RESERVEDNAME { get; set; }

        [XmlElement(ElementName = "GUID")]
        public string GUID { get; set; }
    }

    [XmlRoot(ElementName = "GODOWN")]
    public class GODOWN : MASTERRECORD
    {
        [XmlElement(ElementName = "LANGUAGENAME.LIST")]
        public List<LANGUAGENAMELIST> LANGUAGENAMELIST { get; set; }
    }

    [XmlRoot(ElementName = "GROUP")]
    public class GROUP : MASTERRECORD
    {
        [XmlElement(ElementName = "PARENT")]
        public string PARENT { get; set; }

        [XmlElement(ElementName = "LANGUAGENAME.LIST")]
        public List<LANGUAGENAMELIST> LANGUAGENAMELIST { get; set; }
    }

    [XmlRoot(ElementName = "LEDGER")]
    public class LEDGER
    {
        [XmlAttribute(AttributeName = "NAME")]
        public string NAME { get; set; }

        [XmlAttribute(AttributeName = "RESERVEDNAME")]
        public string RESERVEDNAME { get; set; }

        [XmlElement(ElementName = "ADDRESS.LIST")]
        public List<ADDRESSLIST> ADDRESSLIST { get; set; }

        [XmlElement(ElementName = "GUID")]
        public string GUID { get; set; }

        [XmlElement(ElementName = "PARENT")]
        public string PARENT { get; set; }

        [XmlElement(ElementName = "EMAIL")]
        public string EMAIL { get; set; }

        [XmlElement(ElementName = "INCOMETAXNUMBER")]
        public string INCOMETAXNUMBER { get; set; }

        [XmlElement(ElementName = "PARTYGSTIN")]
        public string PARTYGSTIN { get; set; }

        [XmlElement(ElementName = "IFSCODE")]
        public string IFSCODE { get; set; }

        [XmlElement(ElementName = "BANKDETAILS")]
        public string BANKDETAILS { get; set; }

        [XmlElement(ElementName = "BANKBRANCHNAME")]
        public string BANKBRANCHNAME { get; set; }

        [XmlElement(ElementName = "LEDGERPHONE")]
        public string LEDGERPHONE { get; set; }

        [XmlElement(ElementName = "LEDGERCONTACT")]
        public string LEDGERCONTACT { get; set; }

        [XmlElement(ElementName = "LEDGERMOBILE")]
        public string LEDGERMOBILE { get; set; }

        [XmlElement(ElementName = "TAXTYPE")]
        public string TAXTYPE { get; set; }

        [XmlElement(ElementName = "GSTDUTYHEAD")]
        public string GSTDUTYHEAD { get; set; }

        [XmlElement(ElementName = "GSTAPPLICABLE")]
        public string GSTAPPLICABLE { get; set; }

        [XmlElement(ElementName = "APPROPRIATEFOR")]
        public string APPROPRIATEFOR { get; set; }

        [XmlElement(ElementName = "GSTAPPROPRIATETO")]
        public string GSTAPPROPRIATETO { get; set; }

        [XmlElement(ElementName = "SERVICECATEGORY")]
        public string SERVICECATEGORY { get; set; }

        [XmlElement(ElementName = "EXCISEALLOCTYPE")]
        public string EXCISEALLOCTYPE { get; set; }

        [XmlElement(ElementName = "ISEXCISEAPPLICABLE")]
        public string ISEXCISEAPPLICABLE { get; set; }

        [XmlElement(ElementName = "COUNTRYNAME")]
        public string COUNTRYNAME { get; set; }

        [XmlElement(ElementName = "GSTTYPEOFSUPPLY")]
        public string GSTTYPEOFSUPPLY { get; set; }

        [XmlElement(ElementName = "COUNTRYOFRESIDENCE")]
        public string COUNTRYOFRESIDENCE { get; set; }

        [XmlElement(ElementName = "GSTREGISTRATIONTYPE")]
        public string GSTREGISTRATIONTYPE { get; set; }

        [XmlElement(ElementName = "LEDSTATENAME")]
        public string LEDSTATENAME { get; set; }

        [XmlElement(ElementName = "PINCODE")]
        public string PINCODE { get; set; }

        [XmlElement(ElementName = "ISBILLWISEON")]
        public string ISBILLWISEON { get; set; }

        [XmlElement(ElementName = "OPENINGBALANCE")]
        public string OPENINGBALANCE { get; set; }

        [XmlElement(ElementName = "LANGUAGENAME.LIST")]
        public List<LANGUAGENAMELIST> LANGUAGENAMELIST { get; set; }

        [XmlElement(ElementName = "PAYMENTDETAILS.LIST")]
        public List<PAYMENTDETAILSLIST> PAYMENTDETAILSLIST { get; set; }

        [XmlElement(ElementName = "LEDGSTREGDETAILS.LIST")]
        public LEDGSTREGDETAILSLIST LEDGSTREGDETAILSLIST { get; set; }

        [XmlElement(ElementName = "LEDMAILINGDETAILS.LIST")]
        public LEDMAILINGDETAILSLIST LEDMAILINGDETAILSLIST { get; set; }

        [XmlElement(ElementName = "BILLALLOCATIONS.LIST")]
        public List<BILLALLOCATIONSLIST> BILLALLOCATIONSLIST { get; set; }
    }

    [XmlRoot(ElementName = "STOCKGROUP")]
    public class STOCKGROUP : MASTERRECORD
    {
        [XmlElement(ElementName = "COSTINGMETHOD")]
        public string COSTINGMETHOD { get; set; }

        [XmlElement(ElementName = "VALUATIONMETHOD")]
        public string VALUATIONMETHOD { get; set; }

        [XmlElement(ElementName = "ISBATCHWISEON")]
        public string ISBATCHWISEON { get; set; }

        [XmlElement(ElementName = "LANGUAGENAME.LIST")]
        public List<LANGUAGENAMELIST> LANGUAGENAMELIST { get; set; }
    }

    [XmlRoot(ElementName = "STOCKCATEGORY")]
    public class STOCKCATEGORY : MASTERRECORD
    {
        [XmlElement(ElementName = "PARENT")]
        public string PARENT { get; set; }

        [XmlElement(ElementName = "ISUPDATINGTARGETID")]
        public string ISUPDATINGTARGETID { get; set; }

        [XmlElement(ElementName = "ASORIGINAL")]
        public string ASORIGINAL { get; set; }

        [XmlElement(ElementName = "LANGUAGENAME.LIST")]
        public List<LANGUAGENAMELIST> LANGUAGENAMELIST { get; set; }
    }

    [XmlRoot(ElementName = "STOCKITEM")]
    public class STOCKITEM : MASTERRECORD
    {
        [XmlElement(ElementName = "PARENT")]
        public string PARENT { get; set; }

        [XmlElement(ElementName = "CATEGORY")]
        public string CATEGORY { get; set; }

        [XmlElement(ElementName = "GSTAPPLICABLE")]
        public string GSTAPPLICABLE { get; set; }

        [XmlElement(ElementName = "GSTTYPEOFSUPPLY")]
        public string GSTTYPEOFSUPPLY { get; set; }

        [XmlElement(ElementName = "COSTINGMETHOD")]
        public string COSTINGMETHOD { get; set; }

        [XmlElement(ElementName = "VALUATIONMETHOD")]
        public string VALUATIONMETHOD { get; set; }

        [XmlElement(ElementName = "BASEUNITS")]
        public string BASEUNITS { get; set; }

        [XmlElement(ElementName = "VATBASEUNIT")]
        public string VATBASEUNIT { get; set; }

        [XmlElement(ElementName = "ISBATCHWISEON")]
        public string ISBATCHWISEON { get; set; }

        [XmlElement(ElementName = "OPENINGBALANCE")]
        public string OPENINGBALANCE { get; set; }

        [XmlElement(ElementName = "OPENINGVALUE")]
        public decimal OPENINGVALUE { get; set; }

        [XmlElement(ElementName = "OPENINGRATE")]
        public string OPENINGRATE { get; set; }

        /// <summary>
        /// Opening value per unit, kept to work out each batch's opening value; not written.
        /// </summary>
        [XmlIgnore]
        public decimal Rate { get; set; }

        [XmlElement(ElementName = "GSTDETAILS.LIST")]
        public List<GSTDETAILSLIST> GSTDETAILSLIST { get; set; }

        [XmlElement(ElementName = "HSNDETAILS.LIST")]
        public List<HSNDETAILSLIST> HSNDETAILSLIST { get; set; }

        [XmlElement(ElementName = "LANGUAGENAME.LIST")]
        public List<LANGUAGENAMELIST> LANGUAGENAMELIST { get; set; }

        [XmlElement(ElementName = "BATCHALLOCATIONS.LIST")]
        public List<BATCHALLOCATIONSLIST> BATCHALLOCATIONSLIST { get; set; }
    }

    [XmlRoot(ElementName = "COMPANY")]
    public class COMPANY
    {
        [XmlElement(ElementName = "REMOTECMPINFO.LIST")]
        public REMOTECMPINFOLIST REMOTECMPINFOLIST { get; set; }
    }
}
