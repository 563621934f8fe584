using RestSharp;
using System.Net;

namespace RalroMex
{
    class APIHandler_CIB
    {
        string BaseUrl = "https://corporate.gateway.example/";

        public APIHandler_CIB()
        {
            if (System.IO.File.Exists("CIBSANDBOX.txt"))
            {
                BaseUrl = System.IO.File.ReadAllText("CIBSANDBOX.txt");
            }
        }

        public ApiResponse InvokeApi(string payload)
        {
            #region variables to use

            RestClient client = new RestClient(BaseUrl);

            #endregion

            RestRequest request = new RestRequest("Api/CIB/ExecuteRequest", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(payload);
            var result = client.Execute(request);

            return ProcessResultFromAPI(result);
        }

        #region verification

        public class ResponseVerificator
        {
            public static ResponseVerificationResult VerifyResponse(string encryptedJsonPayload)
            {
                ResponseVerificationResult objResult = new ResponseVerificationResult();
                if (!string.IsNullOrEmpty(encryptedJsonPayload))
                {
                    string jsonPayload;

                    jsonPayload = EncryptionHandler.Decrypt(encryptedJsonPayload.Trim('"'), GlobalClass.jsonEncryptionKey);

                    if (!(string.IsNullOrEmpty(jsonPayload)) && jsonPayload.StartsWith(GlobalClass.prefix))
                    {
                        jsonPayload = jsonPayload.Replace(GlobalClass.prefix, "");
                        objResult.IsValidResponse = true;
                        objResult.objApiResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse>(jsonPayload);
                    }
                }

                return objResult;
            }
        }

        #endregion

        private ApiResponse ProcessResultFromAPI(IRestResponse result)
        {
            if (result.StatusCode == 0 || !string.IsNullOrEmpty(result.ErrorMessage))
            {
                return new ApiResponse()
                {
                    IsError = true,
                    ResponseData = string.Format("RESPONSE=FAILURE~C~DATA={0}", result.ErrorMessage)
                };
            }

            if (result.StatusCode == HttpStatusCode.OK)
            {
                var verificationResult = ResponseVerificator.VerifyResponse(result.Content);
                if (verificationResult.IsValidResponse)
                {
                    return verificationResult.objApiResponse;
                }
                else
                {
                    return new ApiResponse()
                    {
                        IsError = true,
                        ResponseData = "RESPONSE=FAILURE~C~DATA=BAD RESPONSE"
                    };
                }
            }
            else
            {
                return new ApiResponse()
                {
                    IsError = true,
                    ResponseData = string.Format("RESPONSE=FAILURE~C~DATA={0}", result.Content)
                };
            }
        }

    }
}
