/*
 * Offers three export entry points, and each returns a Model_Response instead of throwing.
 * ExportEWayBill validates the paths and the model, binary-serializes the request into a temp file
 * and passes it to ExportHelper.exe in a child process. ExportEWayBill_Helper does an e-way bill
 * export in-process through EWayBillHandler. ExporteInvoice writes the invoices as indented JSON
 * straight to the export file. All three use the startup folder and export path fixed by the
 * constructor, and validation reports its failures through the static GlobalClass._lastError.
 */
using BelneBex.EWAYBILL;
using BelneBex.eInvoice;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BelneBex
{
    public class MR_BrivoNia
    {
        private string SourceTemplateFilePath { get; set; }
        private string ExportFullFilePath { get; set; }

        /// <param name="startupPath">Mandatory start up path of dll to access templates folder.</param>
        /// <param name="exportFullFileName">Mandatory full path on windows or unix File System. e.g c:\MyReports\abc.json</param>
        public MR_BrivoNia(string startupPath, string exportFullFileName)
        {
            // LogFilePath is set on GlobalClass itself, so it is shared by all instances: creating
            // another instance with a different startup path changes where logging goes for every
            // instance.
            GlobalClass.LogFilePath = Path.Combine(startupPath, "GSTR_Log.log");
            SourceTemplateFilePath = startupPath;
            ExportFullFilePath = exportFullFileName;
        }

        /// <summary>
        /// On success it returns IsError false with an empty message. If validation fails, it
        /// copies _lastError; any exception that reaches this level is logged and its message is
        /// returned.
        /// </summary>
        public Model_Response ExportEWayBill(Model_Export_EWayBill model)
        {
            Model_Response objResponse = new Model_Response();
            try
            {
                if (ValidateParameter(model))
                {
                    objResponse = InvokeExportHelper(model);
                }
                else
                {
                    objResponse.IsError = true;
                    objResponse.ErrorMessage = GlobalClass._lastError;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                objResponse.IsError = true;
                objResponse.ErrorMessage = ex.Message;
            }

            return objResponse;
        }

        public Model_Response ExportEWayBill_Helper(Model_Export_EWayBill model)
        {
            // Starts as false, so any path that does not reach a true ExportData result, including
            // a failed validation or an exception, ends in an error response.
            bool isExport = false;
            Model_Response objResponse = new Model_Response();
            try
            {
                if (ValidateParameter(model))
                {
                    // The handler is built with an empty string argument and is pointed at the
                    // EWAYBILL.Zip template in the startup folder.
                    var obj = new EWayBillHandler(string.Empty)
                    {
                        MainGSTIN_or_TransporterId = model.Gstin,
                        IsTaxPayer = model.IsTaxPayer,
                        LegalName = model.LegalName,
                        Address = model.Address,
                        Place = model.Place,
                        State = model.State,
                        PinCode = model.Pincode,
                        TemplateFilePath = Path.Combine(SourceTemplateFilePath, "EWAYBILL.Zip")
                    };

                    // The ExportType enum is passed on as its integer value.
                    isExport = obj.ExportData(model.BillData, ExportFullFilePath, (int)model.TypeOfExport);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            if (!isExport)
            {
                objResponse.IsError = true;
                // ValidateParameter cleared _lastError, so after validation passes this message is
                // whatever was set after that point, and it stays empty if nothing set it.
                objResponse.ErrorMessage = GlobalClass._lastError;
            }

            return objResponse;
        }

        public Model_Response ExporteInvoice(eInvoiceA[] model)
        {
            Model_Response objResponse = new Model_Response();
            try
            {
                if (ValidateParameter(model))
                {
                    //Serializing Class
                    string strJSON = Newtonsoft.Json.JsonConvert.SerializeObject(model, Newtonsoft.Json.Formatting.Indented,
                        new Newtonsoft.Json.JsonSerializerSettings()
                        {
                            DefaultValueHandling = DefaultValueHandling.Ignore,
                            NullValueHandling = NullValueHandling.Ignore,
                            Converters = new List<JsonConverter>() { new DoubleJsonConverter() }
                        });

                    if (File.Exists(ExportFullFilePath))
                        File.Delete(ExportFullFilePath);

                    // A successful write returns at once with IsError false. Unlike the e-way bill
                    // paths, exceptions here are returned in the response without being logged.
                    File.WriteAllText(ExportFullFilePath, strJSON);

                    return objResponse;
                }
                else
                {
                    objResponse.IsError = true;
                    objResponse.ErrorMessage = GlobalClass._lastError;
                }
            }
            catch (Exception ex)
            {
                objResponse.IsError = true;
                objResponse.ErrorMessage = ex.Message;
            }

            return objResponse;
        }

        #region Helper 

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure: startup folder, then
        /// export folder, then model. For example, an export name of "abc.json" with no folder
        /// gives an empty directory name, which fails the second check even when the model is null.
        /// </summary>
        private bool ValidateParameter(object model)
        {
            GlobalClass._lastError = "";
            if (!Directory.Exists(SourceTemplateFilePath))
            {
                GlobalClass._lastError = "Startup folder path does not exist.";
                return false;
            }

            if (!Directory.Exists(Path.GetDirectoryName(ExportFullFilePath)))
            {
                GlobalClass._lastError = "Export folder path does not exist.";
                return false;
            }

            if (model == null)
            {
                GlobalClass._lastError = "Paramaeter model is not provided.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the export out of process. The model is wrapped with both paths and written with
        /// BinaryFormatter to a new temp file, and the quoted temp path becomes the only argument
        /// to ExportHelper.exe in the startup folder. ExportModule is never set, so it keeps its
        /// default. Everything reachable from ParameterModel must be serializable; otherwise
        /// Serialize throws, and the exception is logged and returned.
        /// </summary>
        private Model_Response InvokeExportHelper(object objModel)
        {
            ExportHelperModel objExportModel = new ExportHelperModel();
            Model_Response objResponse = new Model_Response();
            try
            {
                objExportModel.ExportFullFilePath = ExportFullFilePath;
                objExportModel.SourceTemplateFilePath = SourceTemplateFilePath;
                objExportModel.ParameterModel = objModel;

                // GetTempFileName creates an empty file with a unique name; FileMode.Create then
                // overwrites it.
                string strFilePath = Path.GetTempFileName();
                using (Stream stream = File.Open(strFilePath, FileMode.Create))
                {
                    BinaryFormatter bformatter = new BinaryFormatter();
                    bformatter.Serialize(stream, objExportModel);
                }

                ProcessStartInfo startInfo = new ProcessStartInfo()
                {
                    Arguments = "\"" + strFilePath + "\"",
                    FileName = Path.Combine(SourceTemplateFilePath, "ExportHelper.exe"),
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                };

                using (var proc = Process.Start(startInfo))
                {
                    try
                    {
                        // Stderr is read asynchronously so the child cannot block on a full error
                        // pipe while stdout is read to the end. No handler is attached, so that
                        // output is discarded.
                        proc.BeginErrorReadLine();
                        var stdOutput = proc.StandardOutput.ReadToEnd();
                        proc.WaitForExit();

                        // Success needs both an empty stdout and exit code 1. For example, exit
                        // code 0 with no output gives IsError true and an empty message, while
                        // exit code 1 with any output returns that output as the message.
                        if (!string.IsNullOrEmpty(stdOutput) || proc.ExitCode != 1)
                        {
                            objResponse.IsError = true;
                            objResponse.ErrorMessage = stdOutput;
                        }
                    }
                    finally
                    {
                        if (proc != null)
                        {
                            proc.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.IsError = true;
                objResponse.ErrorMessage = ex.Message;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return objResponse;
        }

        #endregion
    }

    /// <summary>
    /// A new instance means success: IsError is false and ErrorMessage is empty.
    /// </summary>
    public class Model_Response
    {
        public string ErrorMessage { get; set; } = string.Empty;

        public bool IsError { get; set; } = false;
    }

    /// <summary>
    /// Serializable so that an instance can travel as ParameterModel through the BinaryFormatter
    /// temp file.
    /// </summary>
    [Serializable]
    public class Model_Export_EWayBill
    {
        public string Gstin { get; set; }
        public string LegalName { get; set; }
        public string Address { get; set; }
        public string Place { get; set; }
        public string State { get; set; }
        public string Pincode { get; set; }
        public DataTable BillData { get; set; }
        public bool IsTaxPayer { get; set; }
        public ExportType TypeOfExport { get; set; }
    }

    /// <summary>
    /// The root object that is serialized into the temp file read by ExportHelper.exe.
    /// </summary>
    [Serializable]
    public class ExportHelperModel
    {
        public string SourceTemplateFilePath { get; set; }
        public string ExportFullFilePath { get; set; }
        public ExportModule ExportModule { get; set; }
        public object ParameterModel { get; set; }
    }
}
