/*
 * Writes an eInvoiceA array to a file as indented JSON. It returns true on success, or logs any
 * exception and returns false.
 */
using System;
using BelneBex.Class;
using Newtonsoft.Json;
using System.IO;
using System.Collections.Generic;

namespace BelneBex.eInvoice
{
    class eInvoiceExportManager
    {
        public bool Json_Export(eInvoiceA[] eInv,string exportFilePath)
        {
            try
            {
                // The Ignore settings drop null properties and those equal to their DefaultValue,
                // so such fields are absent from the file. Values go through DoubleJsonConverter
                // where it applies.
                string json = JsonConvert.SerializeObject(eInv, Formatting.Indented,
                                            new JsonSerializerSettings
                                            {
                                                DefaultValueHandling = DefaultValueHandling.Ignore,
                                                NullValueHandling = NullValueHandling.Ignore,
                                                Converters = new List<JsonConverter>() { new DoubleJsonConverter() }
                                            });

                // A missing file is not an error, because the write below creates it.
                if (File.Exists(exportFilePath))
                {
                    File.Delete(exportFilePath);
                }

                File.WriteAllText(exportFilePath, json);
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
