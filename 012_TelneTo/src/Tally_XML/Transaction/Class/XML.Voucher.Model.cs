using System.Collections.Generic;
using System.Xml.Serialization;

namespace TelneTo.Tally_XML.Transaction.Class
{
    [XmlRoot(ElementName = "VOUCHER")]
    public class VOUCHER
    {
        [XmlAttribute(AttributeName = "REMOTEID")]
        public string REMOTEID { get; set; }

        [XmlAttribute(AttributeName = "VCHKEY")]
        public string VCHKEY { get; set; }

        [XmlAttribute(AttributeName = "VCHTYPE")]
        public string VCHTYPE { get; set; }

        [XmlAttribute(AttributeName = "ACTION")]
        public string ACTION { get; set; }

        [XmlAttribute(AttributeName = "OBJVIEW")]
        public string OBJVIEW { get; set; }

        [XmlElement(ElementName = "ADDRESS.LIST")]
        public List<ADDRESSLIST> ADDRESSLIST { get; set; }

        [XmlElement(ElementName = "DATE")]
        public string DATE { get; set; }

        [XmlElement(ElementName = "REFERENCEDATE")]
        public string REFERENCEDATE { get; set; }

        [XmlElement(ElementName = "GUID")]
        public string GUID { get; set; }

        [XmlElement(ElementName = "STATENAME")]
        public string STATENAME { get; set; }

        [XmlElement(ElementName = "GSTREGISTRATIONTYPE")]
        public string GSTREGISTRATIONTYPE { get; set; }

        [XmlElement(ElementName = "COUNTRYOFRESIDENCE")]
        public string COUNTRYOFRESIDENCE { get; set; }

        [XmlElement(ElementName = "PARTYGSTIN")]
        public string PARTYGSTIN { get; set; }

        [XmlElement(ElementName = "PLACEOFSUPPLY")]
        public string PLACEOFSUPPLY { get; set; }

        [XmlElement(ElementName = "NARRATION")]
        public string NARRATION { get; set; }

        [XmlElement(ElementName = "TAXADJUSTMENT")]
        public string TAXADJUSTMENT { get; set; }

        [XmlElement(ElementName = "GSTADDITIONALDETAILS")]
        public string GSTADDITIONALDETAILS { get; set; }

        [XmlElement(ElementName = "GSTNATUREOFRETURN")]
        public string GSTNATUREOFRETURN { get; set; }

        [XmlElement(ElementName = "VOUCHERTYPENAME")]
        public string VOUCHERTYPENAME { get; set; }

        [XmlElement(ElementName = "PARTYNAME")]
        public string PARTYNAME { get; set; }

        [XmlElement(ElementName = "PARTYLEDGERNAME")]
        public string PARTYLEDGERNAME { get; set; }

        [XmlElement(ElementName = "REFERENCE")]
        public string REFERENCE { get; set; }

        [XmlElement(ElementName = "VOUCHERNUMBER")]
        public string VOUCHERNUMBER { get; set; }

        [XmlElement(ElementName = "BASICBASEPARTYNAME")]
        public string BASICBASEPARTYNAME { get; set; }

        [XmlElement(ElementName = "BASICBUYERNAME")]
        public string BASICBUYERNAME { get; set; }

        [XmlElement(ElementName = "FBTPAYMENTTYPE")]
        public string FBTPAYMENTTYPE { get; set; }

        [XmlElement(ElementName = "PERSISTEDVIEW")]
        public string PERSISTEDVIEW { get; set; }

        [XmlElement(ElementName = "AUDITED")]
        public string AUDITED { get; set; }

        [XmlElement(ElementName = "ISINVOICE")]
        public string ISINVOICE { get; set; }

        [XmlElement(ElementName = "EFFECTIVEDATE")]
        public string EFFECTIVEDATE { get; set; }

        [XmlElement(ElementName = "ALLLEDGERENTRIES.LIST")]
        public List<ALLLEDGERENTRIESLIST> ALLLEDGERENTRIESLIST { get; set; }

        [XmlElement(ElementName = "LEDGERENTRIES.LIST")]
        public List<LEDGERENTRIESLIST> LEDGERENTRIESLIST { get; set; }

        [XmlElement(ElementName = "INVENTORYENTRIES.LIST")]
        public List<INVENTORYENTRIESLIST> INVENTORYENTRIESLIST { get; set; }

        [XmlElement(ElementName = "INVENTORYENTRIESIN.LIST")]
        public List<INVENTORYENTRIESINLIST> INVENTORYENTRIESINLIST { get; set; }

        [XmlElement(ElementName = "INVENTORYENTRIESOUT.LIST")]
        public List<INVENTORYENTRIESOUTLIST> INVENTORYENTRIESOUTLIST { get; set; }
    }

    /// <summary>
    /// A ledger line of an accounting voucher (journal, receipt, payment, contra).
    /// </summary>
    [XmlRoot(ElementName = "ALLLEDGERENTRIES.LIST")]
    public class ALLLEDGERENTRIESLIST
    {
        [XmlElement(ElementName = "LEDGERNAME")]
        public string LEDGERNAME { get; set; }

        [XmlElement(ElementName = "ISDEEMEDPOSITIVE")]
        public string ISDEEMEDPOSITIVE { get; set; }

        [XmlElement(ElementName = "ISPARTYLEDGER")]
        public string ISPARTYLEDGER { get; set; }

        [XmlElement(ElementName = "ISLASTDEEMEDPOSITIVE")]
        public string ISLASTDEEMEDPOSITIVE { get; set; }

        [XmlElement(ElementName = "AMOUNT")]
        public decimal AMOUNT { get; set; }

        [XmlElement(ElementName = "BILLALLOCATIONS.LIST")]
        public List<BILLALLOCATIONSLIST> BILLALLOCATIONSLIST { get; set; }

        [XmlElement(ElementName = "BANKALLOCATIONS.LIST")]
        public List<BANKALLOCATIONSLIST> BANKALLOCATIONSLIST { get; set; }
    }

    /// <summary>
    /// A ledger line of an invoice (sales, purchase, returns, notes).
    /// </summary>
    [XmlRoot(ElementName = "LEDGERENTRIES.LIST")]
    public class LEDGERENTRIESLIST
    {
        [XmlElement(ElementName = "LEDGERNAME")]
        public string LEDGERNAME { get; set; }

        [XmlElement(ElementName = "ISDEEMEDPOSITIVE")]
        public string ISDEEMEDPOSITIVE { get; set; }

        [XmlElement(ElementName = "LEDGERFROMITEM")]
        public string LEDGERFROMITEM { get; set; }

        [XmlElement(ElementName = "ISPARTYLEDGER")]
        public string ISPARTYLEDGER { get; set; }

        [XmlElement(ElementName = "ISLASTDEEMEDPOSITIVE")]
        public string ISLASTDEEMEDPOSITIVE { get; set; }

        [XmlElement(ElementName = "AMOUNT")]
        public decimal AMOUNT { get; set; }

        [XmlElement(ElementName = "BILLALLOCATIONS.LIST")]
        public List<BILLALLOCATIONSLIST> BILLALLOCATIONSLIST { get; set; }
    }

    [XmlRoot(ElementName = "BILLALLOCATIONS.LIST")]
    public class BILLALLOCATIONSLIST
    {
        [XmlElement(ElementName = "NAME")]
        public string NAME { get; set; }

        [XmlElement(ElementName = "BILLCREDITPERIOD")]
        public BILLCREDITPERIOD BILLCREDITPERIOD { get; set; }

        [XmlElement(ElementName = "BILLTYPE")]
        public string BILLTYPE { get; set; }

        [XmlElement(ElementName = "TDSDEDUCTEEISSPECIALRATE")]
        public string TDSDEDUCTEEISSPECIALRATE { get; set; }

        [XmlElement(ElementName = "AMOUNT")]
        public string AMOUNT { get; set; }
    }

    [XmlRoot(ElementName = "BANKALLOCATIONS.LIST")]
    public class BANKALLOCATIONSLIST
    {
        [XmlElement(ElementName = "DATE")]
        public string DATE { get; set; }

        [XmlElement(ElementName = "INSTRUMENTDATE")]
        public string INSTRUMENTDATE { get; set; }

        [XmlElement(ElementName = "NAME")]
        public string NAME { get; set; }

        [XmlElement(ElementName = "TRANSACTIONTYPE")]
        public string TRANSACTIONTYPE { get; set; }

        [XmlElement(ElementName = "PAYMENTFAVOURING")]
        public string PAYMENTFAVOURING { get; set; }

        [XmlElement(ElementName = "CHEQUECROSSCOMMENT")]
        public string CHEQUECROSSCOMMENT { get; set; }

        [XmlElement(ElementName = "INSTRUMENTNUMBER")]
        public string INSTRUMENTNUMBER { get; set; }

        [XmlElement(ElementName = "STATUS")]
        public string STATUS { get; set; }

        [XmlElement(ElementName = "PAYMENTMODE")]
        public string PAYMENTMODE { get; set; }

        [XmlElement(ElementName = "BANKPARTYNAME")]
        public string BANKPARTYNAME { get; set; }

        [XmlElement(ElementName = "ISCONNECTEDPAYMENT")]
        public string ISCONNECTEDPAYMENT { get; set; }

        [XmlElement(ElementName = "ISSPLIT")]
        public string ISSPLIT { get; set; }

        [XmlElement(ElementName = "ISCONTRACTUSED")]
        public string ISCONTRACTUSED { get; set; }

        [XmlElement(ElementName = "ISACCEPTEDWITHWARNING")]
        public string ISACCEPTEDWITHWARNING { get; set; }

        [XmlElement(ElementName = "ISTRANSFORCED")]
        public string ISTRANSFORCED { get; set; }

        [XmlElement(ElementName = "AMOUNT")]
        public decimal AMOUNT { get; set; }
    }

    /// <summary>
    /// An item line of an invoice.
    /// </summary>
    [XmlRoot(ElementName = "INVENTORYENTRIES.LIST")]
    public class INVENTORYENTRIESLIST
    {
        [XmlElement(ElementName = "STOCKITEMNAME")]
        public string STOCKITEMNAME { get; set; }

        [XmlElement(ElementName = "GSTOVRDNTAXABILITY")]
        public string GSTOVRDNTAXABILITY { get; set; }

        [XmlElement(ElementName = "GSTSOURCETYPE")]
        public string GSTSOURCETYPE { get; set; }

        [XmlElement(ElementName = "GSTITEMSOURCE")]
        public string GSTITEMSOURCE { get; set; }

        [XmlElement(ElementName = "HSNSOURCETYPE")]
        public string HSNSOURCETYPE { get; set; }

        [XmlElement(ElementName = "HSNITEMSOURCE")]
        public string HSNITEMSOURCE { get; set; }

        [XmlElement(ElementName = "GSTRATEINFERAPPLICABILITY")]
        public string GSTRATEINFERAPPLICABILITY { get; set; }

        [XmlElement(ElementName = "GSTHSNNAME")]
        public string GSTHSNNAME { get; set; }

        [XmlElement(ElementName = "GSTHSNDESCRIPTION")]
        public string GSTHSNDESCRIPTION { get; set; }

        [XmlElement(ElementName = "GSTHSNINFERAPPLICABILITY")]
        public string GSTHSNINFERAPPLICABILITY { get; set; }

        [XmlElement(ElementName = "ISDEEMEDPOSITIVE")]
        public string ISDEEMEDPOSITIVE { get; set; }

        [XmlElement(ElementName = "ISLASTDEEMEDPOSITIVE")]
        public string ISLASTDEEMEDPOSITIVE { get; set; }

        [XmlElement(ElementName = "RATE")]
        public decimal RATE { get; set; }

        [XmlElement(ElementName = "AMOUNT")]
        public decimal AMOUNT { get; set; }

        [XmlElement(ElementName = "ACTUALQTY")]
        public decimal ACTUALQTY { get; set; }

        [XmlElement(ElementName = "BILLEDQTY")]
        public decimal BILLEDQTY { get; set; }

        [XmlElement(ElementName = "BATCHALLOCATIONS.LIST")]
        public List<BATCHALLOCATIONSLIST> BATCHALLOCATIONSLIST { get; set; }

        [XmlElement(ElementName = "ACCOUNTINGALLOCATIONS.LIST")]
        public List<ACCOUNTINGALLOCATIONSLIST> ACCOUNTINGALLOCATIONSLIST { get; set; }
    }

    /// <summary>
    /// An item coming in on a stock journal.
    /// </summary>
    [XmlRoot(ElementName = "INVENTORYENTRIESIN.LIST")]
    public class INVENTORYENTRIESINLIST
    {
        [XmlElement(ElementName = "STOCKITEMNAME")]
        public string STOCKITEMNAME { get; set; }

        [XmlElement(ElementName = "ISDEEMEDPOSITIVE")]
        public string ISDEEMEDPOSITIVE { get; set; }

        [XmlElement(ElementName = "ISLASTDEEMEDPOSITIVE")]
        public string ISLASTDEEMEDPOSITIVE { get; set; }

        [XmlElement(ElementName = "RATE")]
        public decimal RATE { get; set; }

        [XmlElement(ElementName = "AMOUNT")]
        public decimal AMOUNT { get; set; }

        [XmlElement(ElementName = "ACTUALQTY")]
        public decimal ACTUALQTY { get; set; }

        [XmlElement(ElementName = "BILLEDQTY")]
        public decimal BILLEDQTY { get; set; }

        [XmlElement(ElementName = "BATCHALLOCATIONS.LIST")]
        public List<BATCHALLOCATIONSLIST> BATCHALLOCATIONSLIST { get; set; }
    }

    /// <summary>
    /// An item going out on a stock journal: the fields of one coming in.
    /// </summary>
    [XmlRoot(ElementName = "INVENTORYENTRIESOUT.LIST")]
    public class INVENTORYENTRIESOUTLIST : INVENTORYENTRIESINLIST
    {
    }

    [XmlRoot(ElementName = "BATCHALLOCATIONS.LIST")]
    public class BATCHALLOCATIONSLIST
    {
        [XmlElement(ElementName = "MFDON")]
        public string MFDON { get; set; }

        [XmlElement(ElementName = "GODOWNNAME")]
        public string GODOWNNAME { get; set; }

        [XmlElement(ElementName = "BATCHNAME")]
        public string BATCHNAME { get; set; }

        [XmlElement(ElementName = "AMOUNT")]
        public decimal AMOUNT { get; set; }

        [XmlElement(ElementName = "ACTUALQTY")]
        public decimal ACTUALQTY { get; set; }

        [XmlElement(ElementName = "BILLEDQTY")]
        public decimal BILLEDQTY { get; set; }
    }

    /// <summary>
    /// The sales or purchase ledger an invoice item is posted to.
    /// </summary>
    [XmlRoot(ElementName = "ACCOUNTINGALLOCATIONS.LIST")]
    public class ACCOUNTINGALLOCATIONSLIST
    {
        [XmlElement(ElementName = "LEDGERNAME")]
        public string LEDGERNAME { get; set; }

        [XmlElement(ElementName = "GSTOVRDNNATURE")]
        public string GSTOVRDNNATURE { get; set; }

        [XmlElement(ElementName = "GSTOVRDNTAXABILITY")]
        public string GSTOVRDNTAXABILITY { get; set; }

        [XmlElement(ElementName = "ISDEEMEDPOSITIVE")]
        public string ISDEEMEDPOSITIVE { get; set; }

        [XmlElement(ElementName = "LEDGERFROMITEM")]
        public string LEDGERFROMITEM { get; set; }

        [XmlElement(ElementName = "ISPARTYLEDGER")]
        public string ISPARTYLEDGER { get; set; }

        [XmlElement(ElementName = "ISLASTDEEMEDPOSITIVE")]
        public string ISLASTDEEMEDPOSITIVE { get; set; }

        [XmlElement(ElementName = "AMOUNT")]
        public decimal AMOUNT { get; set; }
    }
}
