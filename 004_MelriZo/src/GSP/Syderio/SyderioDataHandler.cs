/*
 * Turns a JSON reply from the Syderio service into a ResultData, choosing the handler by
 * reflection from the request's ApiCode, as the other GSP handlers do. Unlike them, the reply has
 * no success flag. Each handler decides success from fields of OutputResponse and builds the
 * message itself from the reply's error lists. It falls back to "Empty Response." when neither
 * success nor an error list can be read. A null Content is replaced by an empty string before
 * parsing.
 */
using MelriZo.GSP.Models;
using MelriZo.GSP.Syderio.Response;
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace MelriZo.GSP.Syderio
{
    /// <summary>
    /// State is the request and raw reply given to the constructor; ProcessData must run after both
    /// are set.
    /// </summary>
    class SyderioDataHandler
    {
        ApiParameters objRequestData = null;
        ResponseData objResponseData = null;
        public SyderioDataHandler(ApiParameters _objRequestData, ResponseData _objResponseData)
        {
            objRequestData = _objRequestData;
            objResponseData = _objResponseData;
        }
        public ResultData ProcessData()
        {
            ResultData objResult = null;
            MethodInfo mInfo;
            // Case-sensitive lookup of public methods only; a null ApiCode makes GetMethod throw
            // ArgumentNullException.
            mInfo = this.GetType().GetMethod(objRequestData.ApiRequestData.ApiCode);
            if (mInfo != null)
            {
                // Handlers take no arguments; exceptions they raise come out wrapped in
                // TargetInvocationException.
                objResult = (ResultData)mInfo.Invoke(this, null);
            }
            else
            {
                objResult = new ResultData() { Success = false, ReturnMessage = "Response processing not implemented for this api", ReturnObject = null };
            }
            return objResult;
        }
        /// <summary>
        /// Three outcomes: an accepted invoice, an error list, or the fallback message when the
        /// reply has neither.
        /// </summary>
        public ResultData A0028()
        {
            ResultData objResultData = new ResultData();
            A0028 objResponse;

            objResponse = JsonConvert.DeserializeObject<A0028>(objResponseData.Content ?? "");
            // Success needs a parsed reply with OutputResponse present and Status exactly "ACT",
            // compared case-sensitively.
            if (objResponse?.OutputResponse != null && objResponse.OutputResponse.Status == "ACT")
            {
                objResultData.Success = true;
                // The whole OutputResponse is returned, not a re-parsed part of it.
                objResultData.ReturnObject = objResponse.OutputResponse;
                objResultData.ReturnMessage = "";
                if (objResponse.OutputResponse.InfoDtls != null)//When Duplicate IRN generated, eInvoice is success but returns duplicate IRN info
                {
                    foreach (InfoDetails infoItem in objResponse.OutputResponse.InfoDtls)
                    {
                        // Null entries in the info list are skipped; each entry's Desc details add
                        // one line of the form "code:message".
                        if (infoItem != null)
                        {
                            foreach (ErrorDesc detailInfo in infoItem.Desc)
                            {
                                objResultData.ReturnMessage += detailInfo.ErrorCode + ":" + detailInfo.ErrorMessage + Environment.NewLine;
                            }
                        }
                    }
                }
            }
            else if (objResponse?.OutputResponse != null && objResponse.OutputResponse.ErrorDetails != null)
            {
                // Success stays as on any failure; each error adds a line, so two errors give two
                // "code:message" lines, each ending in a newline.
                foreach (ErrorDesc detailInfo in objResponse.OutputResponse.ErrorDetails)
                {
                    objResultData.ReturnMessage += detailInfo.ErrorCode + ":" + detailInfo.ErrorMessage + Environment.NewLine;
                }

                GlobalClass.WriteLog(objResponse.ToString(), GlobalClass.LogType.Info);
            }
            else
            {
                // Reached when the reply did not parse to an object or OutputResponse is missing.
                // It is also reached when OutputResponse is present but has neither status ACT nor
                // an error list.
                objResultData.ReturnMessage = "Empty Response.";
            }
            return objResultData;
        }
        /// <summary>
        /// Success is judged from the Irn alone; the cancel reply carries no status check here.
        /// </summary>
        public ResultData A0029()
        {
            ResultData objResultData = new ResultData();
            A0029 objResponse;

            objResponse = JsonConvert.DeserializeObject<A0029>(objResponseData.Content ?? "");
            // A present but null, empty or whitespace-only Irn does not count as success.
            if (objResponse?.OutputResponse != null && (!string.IsNullOrWhiteSpace(objResponse.OutputResponse.Irn)))
            {
                objResultData.Success = true;
                // Returns the whole cancel reply, so Status, DocNo and the error fields also reach
                // the caller.
                objResultData.ReturnObject = objResponse.OutputResponse;
            }
            else if (objResponse?.OutputResponse != null && objResponse.OutputResponse.ErrorDetails != null)
            {
                // Each error adds one "code:message" line ending in a newline; this handler does
                // not log.
                foreach (ErrorDesc detailInfo in objResponse.OutputResponse.ErrorDetails)
                {
                    objResultData.ReturnMessage += detailInfo.ErrorCode + ":" + detailInfo.ErrorMessage + Environment.NewLine;
                }
            }
            else
            {
                // Fallback for an unparsed reply, a missing OutputResponse, or one with neither an
                // Irn nor an error list.
                objResultData.ReturnMessage = "Empty Response.";
            }
            return objResultData;
        }
    }
}
