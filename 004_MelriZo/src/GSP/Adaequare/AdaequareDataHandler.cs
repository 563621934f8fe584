/*
 * Turns a JSON reply from the Adaequare service into a ResultData, picking the parsing method by
 * reflection from the request's ApiCode. ProcessData looks up a public method on this class with
 * exactly that name and calls it with no arguments. Each handler reads the stored reply's Content
 * and copies the service's success flag and either its result or its message into the ResultData.
 * For A0028, A0030, A0031 and A0035 the result arrives untyped and is parsed a second time into
 * the target type. On a failed reply, these four also write the raw result or message to the log.
 */
using MelriZo.GSP.Adaequare.Response;
using MelriZo.GSP.Models;
using Newtonsoft.Json;
using eInvoiceResponse = MelriZo.GSP.Syderio.Response.eInvoiceResponse;
using System;
using System.Reflection;

namespace MelriZo.GSP.Adaequare
{
    class AdaequareDataHandler
    {
        /// <summary>
        /// Request side of the call; only ApiRequestData.ApiCode is read, to choose the handler
        /// method.
        /// </summary>
        ApiParameters objRequestData = null;
        /// <summary>
        /// Raw reply; every handler parses its Content as JSON, so it must be set before
        /// ProcessData runs.
        /// </summary>
        ResponseData objResponseData = null;
        public AdaequareDataHandler(ApiParameters _objRequestData, ResponseData _objResponseData)
        {
            objRequestData = _objRequestData;
            objResponseData = _objResponseData;
        }

        /// <summary>
        /// Returns whatever the matched handler builds, or a failure result when no method carries
        /// the ApiCode's name.
        /// </summary>
        public ResultData ProcessData()
        {
            ResultData objResult = null;
            MethodInfo mInfo;
            // The name match is case-sensitive and finds public methods only; a null ApiCode makes
            // GetMethod throw ArgumentNullException.
            mInfo = this.GetType().GetMethod(objRequestData.ApiRequestData.ApiCode);
            if (mInfo != null)
            {
                // The handlers take no parameters, hence the null argument array; an exception
                // inside a handler surfaces wrapped in a TargetInvocationException.
                objResult = (ResultData)mInfo.Invoke(this, null);
            }
            else
            {
                objResult = new ResultData() { Success = false, ReturnMessage = "Response processing not implemented for this api", ReturnObject = null };
            }
            return objResult;
        }
        /// <summary>
        /// Content must deserialize to a non-null object carrying success, message and result for
        /// the checks below to work.
        /// </summary>
        public ResultData A0001()
        {
            ResultData objResultData = new ResultData();

            A0001 objResponse;

            objResponse = JsonConvert.DeserializeObject<A0001>(objResponseData.Content);
            if (objResponse.success)
            {
                objResultData.Success = true;
                objResultData.ReturnObject = objResponse.result;
            }
            else
            {
                // On failure Success keeps the value a new ResultData starts with, and the
                // service's message is passed back unchanged.
                objResultData.ReturnMessage = objResponse.message;
            }
            return objResultData;
        }

        public ResultData A0004()
        {
            ResultData objResultData = new ResultData();
            A0004 objResponse;
            objResponse = JsonConvert.DeserializeObject<A0004>(objResponseData.Content);
            if (objResponse.success)
            {
                objResultData.Success = true;
                objResultData.ReturnObject = objResponse.result;
            }
            else
            {
                objResultData.ReturnMessage = objResponse.message;
            }
            return objResultData;
        }
        public ResultData A0009()
        {
            ResultData objResultData = new ResultData();
            A0009 objResponse;
            objResponse = JsonConvert.DeserializeObject<A0009>(objResponseData.Content);
            if (objResponse.success)
            {
                objResultData.Success = true;
                objResultData.ReturnObject = objResponse.result;
            }
            else
            {
                objResultData.ReturnMessage = objResponse.message;
            }
            return objResultData;
        }
        /// <summary>
        /// Two-stage parse: the outer wrapper gives success, message and info, and the untyped
        /// result is parsed again as an e-invoice reply.
        /// </summary>
        public ResultData A0028()
        {
            ResultData objResultData = new ResultData();
            A0028 objResponse;

            objResponse = JsonConvert.DeserializeObject<A0028>(objResponseData.Content);
            if (objResponse.success)
            {
                objResultData.Success = true;
                // result is held as an object, so ToString gives back its JSON text, which is
                // parsed into eInvoiceResponse, the Syderio type brought in by the alias.
                objResultData.ReturnObject = JsonConvert.DeserializeObject<eInvoiceResponse>(objResponse.result.ToString());
                // Starts the message empty so the appends below build on "" and a success without
                // info returns an empty message.
                objResultData.ReturnMessage = "";
                if (objResponse.info != null)//When Duplicate IRN generated, eInvoice is success but returns duplicate IRN info
                {
                    // Each info entry's Desc list adds one line per detail; for example, one
                    // detail with ErrorCode 2150 and ErrorMessage "Duplicate IRN" yields
                    // "2150:Duplicate IRN" plus a newline.
                    foreach (AdqErrorInfo infoItem in objResponse.info)
                    {
                        if (infoItem.Desc != null)
                        {
                            foreach (AdqErrorDetailInfo detailInfo in infoItem.Desc)
                            {
                                objResultData.ReturnMessage += detailInfo.ErrorCode + ":" + detailInfo.ErrorMessage + Environment.NewLine;
                            }
                        }
                    }
                }
            }
            else
            {
                objResultData.ReturnMessage = objResponse.message;
                // Logs the raw result text when the reply carries one, otherwise the message.
                GlobalClass.WriteLog(objResponse.result == null ? objResponse.message : objResponse.result.ToString(), GlobalClass.LogType.Info);
            }
            return objResultData;
        }
        public ResultData A0029()
        {
            ResultData objResultData = new ResultData();
            A0029 objResponse;
            objResponse = JsonConvert.DeserializeObject<A0029>(objResponseData.Content);
            if (objResponse.success)
            {
                objResultData.Success = true;
                objResultData.ReturnObject = objResponse.result;
            }
            else
            {
                objResultData.ReturnMessage = objResponse.message;
            }
            return objResultData;
        }

        /// <summary>
        /// Reuses the A0028 wrapper because its result is untyped, then parses that result into
        /// eWayBillResponse.
        /// </summary>
        public ResultData A0030()
        {
            ResultData objResultData = new ResultData();
            A0028 objResponse;
            objResponse = JsonConvert.DeserializeObject<A0028>(objResponseData.Content);
            if (objResponse.success)
            {
                objResultData.Success = true;
                objResultData.ReturnObject = JsonConvert.DeserializeObject<eWayBillResponse>(objResponse.result.ToString());
            }
            else
            {
                objResultData.ReturnMessage = objResponse.message;
                GlobalClass.WriteLog(objResponse.result == null ? objResponse.message : objResponse.result.ToString(), GlobalClass.LogType.Info);
            }
            return objResultData;
        }
        /// <summary>
        /// Same two-stage parse as A0030, with the result read as eWayBillCancelResponse.
        /// </summary>
        public ResultData A0031()
        {
            ResultData objResultData = new ResultData();
            A0028 objResponse;
            objResponse = JsonConvert.DeserializeObject<A0028>(objResponseData.Content);
            if (objResponse.success)
            {
                objResultData.Success = true;
                objResultData.ReturnObject = JsonConvert.DeserializeObject<eWayBillCancelResponse>(objResponse.result.ToString());
            }
            else
            {
                objResultData.ReturnMessage = objResponse.message;
                GlobalClass.WriteLog(objResponse.result == null ? objResponse.message : objResponse.result.ToString(), GlobalClass.LogType.Info);
            }
            return objResultData;
        }
        /// <summary>
        /// Handled exactly as A0028: e-invoice result plus any info lines gathered into
        /// ReturnMessage.
        /// </summary>
        public ResultData A0035()
        {
            ResultData objResultData = new ResultData();
            A0028 objResponse;
            objResponse = JsonConvert.DeserializeObject<A0028>(objResponseData.Content);
            if (objResponse.success)
            {
                objResultData.Success = true;
                objResultData.ReturnObject = JsonConvert.DeserializeObject<eInvoiceResponse>(objResponse.result.ToString());
                objResultData.ReturnMessage = "";
                if (objResponse.info != null)//When Duplicate IRN generated, eInvoice is success but returns duplicate IRN info
                {
                    foreach (AdqErrorInfo infoItem in objResponse.info)
                    {
                        if (infoItem.Desc != null)
                        {
                            foreach (AdqErrorDetailInfo detailInfo in infoItem.Desc)
                            {
                                objResultData.ReturnMessage += detailInfo.ErrorCode + ":" + detailInfo.ErrorMessage + Environment.NewLine;
                            }
                        }
                    }
                }
            }
            else
            {
                objResultData.ReturnMessage = objResponse.message;
                GlobalClass.WriteLog(objResponse.result == null ? objResponse.message : objResponse.result.ToString(), GlobalClass.LogType.Info);
            }
            return objResultData;
        }
    }
}
