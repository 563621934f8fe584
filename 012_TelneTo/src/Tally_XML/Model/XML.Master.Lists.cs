using System.Collections.Generic;
using System.Xml.Serialization;

namespace TelneTo.Tally_XML.Model
{
    [XmlRoot(ElementName = "NAME.LIST")]
    public class NAMELIST
    {
        [XmlElement(ElementName = "NAME")]
        public string NAME { get; set; }

        [XmlAttribute(AttributeName = "TYPE")]
        public string TYPE { get; set; }
    }

    [XmlRoot(ElementName = "LANGUAGENAME.LIST")]
    public class LANGUAGENAMELIST
    {
        [XmlElement(ElementName = "NAME.LIST")]
        public List<NAMELIST> NAMELIST { get; set; }

        [XmlElement(ElementName = "LANGUAGEID")]
        public string LANGUAGEID { get; set; }
    }

    [XmlRoot(ElementName = "PAYMENTDETAILS.LIST")]
    public class PAYMENTDETAILSLIST
    {
        [XmlElement(ElementName = "IFSCODE")]
        public string IFSCODE { get; set; }

        [XmlElement(ElementName = "BANKNAME")]
        public string BANKNAME { get; set; }

        [XmlElement(ElementName = "ACCOUNTNUMBER")]
        public string ACCOUNTNUMBER { get; set; }

        [XmlElement(ElementName = "PAYMENTFAVOURING")]
        public string PAYMENTFAVOURING { get; set; }

        [XmlElement(ElementName = "TRANSACTIONNAME")]
        public string TRANSACTIONNAME { get; set; }

        [XmlElement(ElementName = "SETASDEFAULT")]
        public string SETASDEFAULT { get; set; }

        [XmlElement(ElementName = "DEFAULTTRANSACTIONTYPE")]
        public string DEFAULTTRANSACTIONTYPE { get; set; }
    }

    [XmlRoot(ElementName = "LEDGSTREGDETAILS.LIST")]
    public class LEDGSTREGDETAILSLIST
    {
        [XmlElement(ElementName = "APPLICABLEFROM")]
        public string APPLICABLEFROM { get; set; }

        [XmlElement(ElementName = "GSTREGISTRATIONTYPE")]
        public string GSTREGISTRATIONTYPE { get; set; }

        [XmlElement(ElementName = "PLACEOFSUPPLY")]
        public string PLACEOFSUPPLY { get; set; }

        [XmlElement(ElementName = "GSTIN")]
        public string GSTIN { get; set; }

        [XmlElement(ElementName = "ISOTHTERRITORYASSESSEE")]
        public string ISOTHTERRITORYASSESSEE { get; set; }

        [XmlElement(ElementName = "CONSIDERPURCHASEFOREXPORT")]
        public string CONSIDERPURCHASEFOREXPORT { get; set; }

        [XmlElement(ElementName = "ISTRANSPORTER")]
        public string ISTRANSPORTER { get; set; }

        [XmlElement(ElementName = "ISCOMMONPARTY")]
        public string ISCOMMONPARTY { get; set; }
    }

    [XmlRoot(ElementName = "LEDMAILINGDETAILS.LIST")]
    public class LEDMAILINGDETAILSLIST
    {
        [XmlElement(ElementName = "ADDRESS.LIST")]
        public List<ADDRESSLIST> ADDRESSLIST { get; set; }

        [XmlElement(ElementName = "APPLICABLEFROM")]
        public string APPLICABLEFROM { get; set; }

        [XmlElement(ElementName = "PINCODE")]
        public string PINCODE { get; set; }

        [XmlElement(ElementName = "MAILINGNAME")]
        public string MAILINGNAME { get; set; }

        [XmlElement(ElementName = "STATE")]
        public string STATE { get; set; }

        [XmlElement(ElementName = "COUNTRY")]
        public string COUNTRY { get; set; }
    }

    /// <summary>
    /// An opening bill of a bill-wise ledger.
    /// </summary>
    [XmlRoot(ElementName = "BILLALLOCATIONS.LIST")]
    public class BILLALLOCATIONSLIST
    {
        [XmlElement(ElementName = "BILLDATE")]
        public string BILLDATE { get; set; }

        [XmlElement(ElementName = "NAME")]
        public string NAME { get; set; }

        [XmlElement(ElementName = "BILLCREDITPERIOD")]
        public BILLCREDITPERIOD BILLCREDITPERIOD { get; set; }

        [XmlElement(ElementName = "ISADVANCE")]
        public string ISADVANCE { get; set; }

        [XmlElement(ElementName = "OPENINGBALANCE")]
        public string OPENINGBALANCE { get; set; }
    }

    [XmlRoot(ElementName = "RATEDETAILS.LIST")]
    public class RATEDETAILSLIST
    {
        [XmlElement(ElementName = "GSTRATEDUTYHEAD")]
        public string GSTRATEDUTYHEAD { get; set; }

        [XmlElement(ElementName = "GSTRATEVALUATIONTYPE")]
        public string GSTRATEVALUATIONTYPE { get; set; }

        [XmlElement(ElementName = "GSTRATE")]
        public string GSTRATE { get; set; }
    }

    [XmlRoot(ElementName = "STATEWISEDETAILS.LIST")]
    public class STATEWISEDETAILSLIST
    {
        [XmlElement(ElementName = "STATENAME")]
        public string STATENAME { get; set; }

        [XmlElement(ElementName = "RATEDETAILS.LIST")]
        public List<RATEDETAILSLIST> RATEDETAILSLIST { get; set; }
    }

    [XmlRoot(ElementName = "GSTDETAILS.LIST")]
    public class GSTDETAILSLIST
    {
        [XmlElement(ElementName = "APPLICABLEFROM")]
        public string APPLICABLEFROM { get; set; }

        [XmlElement(ElementName = "CALCULATIONTYPE")]
        public string CALCULATIONTYPE { get; set; }

        [XmlElement(ElementName = "HSNCODE")]
        public string HSNCODE { get; set; }

        [XmlElement(ElementName = "HSN")]
        public string HSN { get; set; }

        [XmlElement(ElementName = "TAXABILITY")]
        public string TAXABILITY { get; set; }

        [XmlElement(ElementName = "SRCOFGSTDETAILS")]
        public string SRCOFGSTDETAILS { get; set; }

        [XmlElement(ElementName = "STATEWISEDETAILS.LIST")]
        public List<STATEWISEDETAILSLIST> STATEWISEDETAILSLIST { get; set; }
    }

    [XmlRoot(ElementName = "HSNDETAILS.LIST")]
    public class HSNDETAILSLIST
    {
        [XmlElement(ElementName = "APPLICABLEFROM")]
        public string APPLICABLEFROM { get; set; }

        [XmlElement(ElementName = "HSNCODE")]
        public string HSNCODE { get; set; }

        [XmlElement(ElementName = "HSN")]
        public string HSN { get; set; }

        [XmlElement(ElementName = "SRCOFHSNDETAILS")]
        public string SRCOFHSNDETAILS { get; set; }
    }

    [XmlRoot(ElementName = "EXPIRYPERIOD")]
    public class EXPIRYPERIOD
    {
        [XmlAttribute(AttributeName = "P")]
        public string P { get; set; }

        [XmlAttribute(AttributeName = "JD")]
        public string JD { get; set; }

        [XmlAttribute(AttributeName = "INC")]
        public string INC { get; set; }

        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// An opening batch of a stock item in a godown.
    /// </summary>
    [XmlRoot(ElementName = "BATCHALLOCATIONS.LIST")]
    public class BATCHALLOCATIONSLIST
    {
        [XmlElement(ElementName = "MFDON")]
        public string MFDON { get; set; }

        [XmlElement(ElementName = "GODOWNNAME")]
        public string GODOWNNAME { get; set; }

        [XmlElement(ElementName = "BATCHNAME")]
        public string BATCHNAME { get; set; }

        [XmlElement(ElementName = "OPENINGBALANCE")]
        public string OPENINGBALANCE { get; set; }

        [XmlElement(ElementName = "OPENINGVALUE")]
        public decimal OPENINGVALUE { get; set; }

        [XmlElement(ElementName = "OPENINGRATE")]
        public string OPENINGRATE { get; set; }

        [XmlElement(ElementName = "EXPIRYPERIOD")]
        public EXPIRYPERIOD EXPIRYPERIOD { get; set; }
    }

    [XmlRoot(ElementName = "REPORTINGUQCDETAILS.LIST")]
    public class REPORTINGUQCDETAILSLIST
    {
        [XmlElement(ElementName = "APPLICABLEFROM")]
        public string APPLICABLEFROM { get; set; }

        [XmlElement(ElementName = "REPORTINGUQCNAME")]
        public string REPORTINGUQCNAME { get; set; }
    }

    [XmlRoot(ElementName = "REMOTECMPINFO.LIST")]
    public class REMOTECMPINFOLIST
    {
        [XmlAttribute(AttributeName = "MERGE")]
        public string MERGE { get; set; }

        [XmlElement(ElementName = "NAME")]
        public string NAME { get; set; }

        [XmlElement(ElementName = "REMOTECMPNAME")]
        public string REMOTECMPNAME { get; set; }

        [XmlElement(ElementName = "REMOTECMPSTATE")]
        public string REMOTECMPSTATE { get; set; }
    }
}

namespace TelneTo.Tally_XML
{
    // written in both the master and the voucher messages
    [XmlRoot(ElementName = "ADDRESS.LIST")]
    public class ADDRESSLIST
    {
        [XmlElement(ElementName = "ADDRESS")]
        public List<string> ADDRESS { get; set; }

        [XmlAttribute(AttributeName = "TYPE")]
        public string TYPE { get; set; }
    }

    [XmlRoot(ElementName = "BILLCREDITPERIOD")]
    public class BILLCREDITPERIOD
    {
        [XmlAttribute(AttributeName = "JD")]
        public string JD { get; set; }

        [XmlAttribute(AttributeName = "P")]
        public string P { get; set; }

        [XmlText]
        public string Text { get; set; }
    }
}
