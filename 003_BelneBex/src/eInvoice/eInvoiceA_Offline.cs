/*
 * Defines the JSON shape of an e-invoice record, read and written with Newtonsoft.Json. The record
 * nests an e-way bill block of type Ewbdtls_Offline, whose attributes decide which empty or zero
 * values still appear in the output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace BelneBex.eInvoice
{
    public class eInvoiceA_Offline
    {
        public string Irn { get; set; }
        public Trandtls TranDtls { get; set; }
        public Docdtls DocDtls { get; set; }
        public Sellerdtls SellerDtls { get; set; }
        public Buyerdtls BuyerDtls { get; set; }
        public Dispdtls DispDtls { get; set; }
        public Shipdtls ShipDtls { get; set; }
        public Valdtls ValDtls { get; set; }
        public Expdtls ExpDtls { get; set; }

        public Ewbdtls_Offline EwbDtls { get; set; }

        public Itemlist[] ItemList { get; set; }
        public Refdtls RefDtls { get; set; }
        public List<AddlDocdtls> AddlDocDtls { get; set; }
        /// <summary>
        /// Version is "1.1" unless the caller or deserialized JSON sets it.
        /// </summary>
        public string Version { get; set; } = "1.1";
    }

    public class Ewbdtls_Offline
    {
        /// <summary>
        /// Under DefaultValueHandling.Ignore, an empty TransId counts as the default and is left
        /// out of the JSON.
        /// </summary>
        [DefaultValue("")]
        public string TransId { get; set; }
        public string TransName { get; set; }
        public string TransMode { get; set; }

        /// <summary>
        /// Include makes Distance appear in the JSON even when it is 0, whatever the serializer's
        /// default handling.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Distance { get; set; }

        [DefaultValue("")]
        public string TransDocNo { get; set; }
        public string TransDocDt { get; set; }

        [DefaultValue("")]
        public string VehNo { get; set; }

        public string VehType { get; set; }
    }
}
