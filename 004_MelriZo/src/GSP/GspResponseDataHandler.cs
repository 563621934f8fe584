/*
 * Turns a JSON reply from a GSP service into a ResultData, choosing the handler by reflection from
 * the request's ApiCode. ProcessData finds the public method whose name equals that code and calls
 * it with no arguments. Each handler reads the stored reply's Content, using the wrapper types
 * from Models.Response. There are three patterns. Some copy the typed result or message; some,
 * such as A0028, parse an untyped result a second time and gather info lines. A0018, A0026, A0027
 * and A0032 skip parsing and return the raw ResponseData as a success. A0033 and A0034 return the
 * whole parsed wrapper.
 */
using MelriZo.GSP.Models;
using MelriZo.GSP.Models.Response;
using Newtonsoft.Json;
using eInvoiceResponse = MelriZo.GSP.Syderio.Response.eInvoiceResponse;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MelriZo.GSP
{
    class GspResponseDataHandler
    {
        /// <summary>
        /// Request side of the call; only ApiRequestData.ApiCode is read, to pick the handler.
        /// </summary>
        ApiParameters objRequestData = null;
        /// <summary>
        /// Raw reply; handlers parse its Content, and the pass-through handlers return this object
        /// itself.
        /// </summary>
        ResponseData objResponseData = null;
        public GspResponseDataHandler(ApiParameters _objRequestData, ResponseData _objResponseData)
        {
            objRequestData = _objRequestData;
            objResponseData = _objResponseData;
        }
        /// <summary>
        /// Returns the matched handler's result, or a failure result when no public method carries
        /// the ApiCode's name.
        /// </summary>
        public ResultData ProcessData()
        {
            ResultData objResult = null;
            MethodInfo mInfo;
            // Case-sensitive lookup of public methods only; a null ApiCode makes GetMethod throw
            // ArgumentNullException.
            mInfo = this.GetType().GetMethod(objRequestData.ApiRequestData.ApiCode);
            if (mInfo != null)
            {
                // Handlers take no parameters, hence the null argument array; exceptions they
                // raise come out wrapped in TargetInvocationException.
                objResult = (ResultData)mInfo.Invoke(this, null);
            }
            else
            {
                // Returned for any code without a matching method, with Success false and no
                // object.
                objResult = new ResultData() { Success = false, ReturnMessage = "Response processing not implemented for this api", ReturnObject = null };
            }
            return objResult;
        }
        /// <summary>
        /// Content must deserialize to a non-null wrapper for the success check to work; on success
        /// the typed result is returned.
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
                objResultData.ReturnMessage = objResponse.message;
            }
            return objResultData;
        }

        /// <summary>
        /// Vehicle update: the reply has the same shape as the validity extension (A0006).
        /// </summary>
        public ResultData A0002()
        {
            // The A0006 wrapper gives the status fields plus a typed result, which is returned
            // unchanged on success.
            ResultData objResultData = new ResultData();
            A0006 objResponse;
            objResponse = JsonConvert.DeserializeObject<A0006>(objResponseData.Content);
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
        /// Does not parse Content: reports success and hands the whole ResponseData to the caller,
        /// who must interpret the raw reply.
        /// </summary>
        public ResultData A0018()
        {
            ResultData objResultData = new ResultData() { Success = true, ReturnMessage = "", ReturnObject = objResponseData };
            return objResultData;
        }
        /// <summary>
        /// Same pass-through as A0018: no parsing, and the raw ResponseData is returned as a
        /// success.
        /// </summary>
        public ResultData A0026()
        {
            ResultData objResultData = new ResultData() { Success = true, ReturnMessage = "", ReturnObject = objResponseData };
            return objResultData;
        }


        /// <summary>
        /// Same pass-through as A0018: the raw ResponseData is returned as a success.
        /// </summary>
        public ResultData A0027()
        {
            ResultData objResultData = new ResultData() { Success = true, ReturnMessage = "", ReturnObject = objResponseData };
            return objResultData;
        }
        /// <summary>
        /// Two-stage parse: the wrapper gives success, message and info, and the untyped result is
        /// read again as an e-invoice reply.
        /// </summary>
        public ResultData A0028()
        {
            ResultData objResultData = new ResultData();
            A0028 objResponse;

            objResponse = JsonConvert.DeserializeObject<A0028>(objResponseData.Content);
            if (objResponse.success)
            {
                objResultData.Success = true;
                // result is an object, so ToString gives back its JSON text, which is parsed into
                // the Syderio eInvoiceResponse named by the alias.
                objResultData.ReturnObject = JsonConvert.DeserializeObject<eInvoiceResponse>(objResponse.result.ToString());

                // Starts the message empty so the appends build on "" and a success without info
                // returns an empty message.
                objResultData.ReturnMessage = "";
                if (objResponse.info != null)//When Duplicate IRN generated, eInvoice is success but returns duplicate IRN info
                {
                    // One line per Desc detail; for example, ErrorCode 2150 with ErrorMessage
                    // "Duplicate IRN" appends "2150:Duplicate IRN" and a newline.
                    foreach (ErrorInfo infoItem in objResponse.info)
                    {
                        if (infoItem.Desc != null)
                        {
                            foreach (ErrorDetailInfo detailInfo in infoItem.Desc)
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
                // Only when the message holds the exact, case-sensitive text "2150 : Duplicate
                // IRN" and result has non-empty text is result parsed as a list of
                // AdqErrorInfo_2150. That list becomes ReturnObject while Success stays as on any
                // failure, so the caller gets both the message and the parsed details.
                if (!string.IsNullOrEmpty(objResponse.message) && objResponse.message.Contains("2150 : Duplicate IRN") && objResponse.result != null && !string.IsNullOrEmpty(objResponse.result.ToString()))
                    objResultData.ReturnObject = JsonConvert.DeserializeObject<List<Adaequare.Response.AdqErrorInfo_2150>>(objResponse.result.ToString());
                // Logs the raw result text when the reply carries one, otherwise the message.
                GlobalClass.WriteLog(objResponse.result == null ? objResponse.message : objResponse.result.ToString(), GlobalClass.LogType.Info);
            }
            return objResultData;
        }
        /// <summary>
        /// On success returns the typed result holding the Irn and CancelDate.
        /// </summary>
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
        /// Reuses the A0028 wrapper for its untyped result, then parses that result into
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
        /// Same pass-through as A0018: no parsing, and the raw ResponseData is returned as a
        /// success.
        /// </summary>
        public ResultData A0032()
        {
            ResultData objResultData = new ResultData() { Success = true, ReturnMessage = "", ReturnObject = objResponseData };
            return objResultData;
        }

        /// <summary>
        /// Unlike most handlers, returns the whole parsed wrapper rather than one result field, so
        /// the caller reads every field it has.
        /// </summary>
        public ResultData A0033()
        {
            ResultData objResultData = new ResultData();
            A0033 objResponse;

            objResponse = JsonConvert.DeserializeObject<A0033>(objResponseData.Content);
            if (objResponse.success)
            {
                objResultData.Success = true;
                objResultData.ReturnObject = objResponse;
            }
            else
            {
                objResultData.ReturnMessage = objResponse.message;
                // Only the message is logged here, since the wrapper is not read for a result
                // field.
                GlobalClass.WriteLog(objResponse.message, GlobalClass.LogType.Info);
            }
            return objResultData;
        }

        /// <summary>
        /// Same as A0033: the whole parsed wrapper is returned on success and only the message is
        /// logged on failure.
        /// </summary>
        public ResultData A0034()
        {
            ResultData objResultData = new ResultData();
            A0034 objResponse;

            objResponse = JsonConvert.DeserializeObject<A0034>(objResponseData.Content);
            if (objResponse.success)
            {
                objResultData.Success = true;
                objResultData.ReturnObject = objResponse;
            }
            else
            {
                objResultData.ReturnMessage = objResponse.message;
                GlobalClass.WriteLog(objResponse.message, GlobalClass.LogType.Info);
            }
            return objResultData;
        }

        /// <summary>
        /// Success path matches A0028, but a failed reply gets no duplicate-IRN parsing: only the
        /// message is returned, and the raw result or message is logged.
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
                    foreach (ErrorInfo infoItem in objResponse.info)
                    {
                        if (infoItem.Desc != null)
                        {
                            foreach (ErrorDetailInfo detailInfo in infoItem.Desc)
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
