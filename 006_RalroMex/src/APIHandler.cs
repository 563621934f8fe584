using RestSharp;
using System.Collections.Generic;
using System.Net;

namespace RalroMex
{
    class APIHandler
    {
        string BaseUrl = "https://connect.gateway.example/";

        private Dictionary<Action, string> apiDictionary = new Dictionary<Action, string>();

        public APIHandler()
        {
            if (System.IO.File.Exists("ICICISANDBOX.txt"))
            {
                BaseUrl = System.IO.File.ReadAllText("ICICISANDBOX.txt");
            }

            apiDictionary.Add(Action.Registration, "api/Icici/Register");
            apiDictionary.Add(Action.RegistrationStatus, "api/Icici/RegisterStatus");
            apiDictionary.Add(Action.Deregistration, "api/Icici/DeRegister");
            apiDictionary.Add(Action.BalanceInquiry, "api/Icici/BalanceInquiry");
            apiDictionary.Add(Action.MobileFetch, "api/Icici/MobileFetch");
            apiDictionary.Add(Action.ValidateLinkedAccount, "api/Icici/ValidateLinkedAccount");
            apiDictionary.Add(Action.BankStatement, "api/Icici/BankStatement");
            apiDictionary.Add(Action.GenerateOTP, "api/Icici/GenerateOTP");
            apiDictionary.Add(Action.TransactionWithOTP, "api/Icici/Transaction");
            apiDictionary.Add(Action.TransactionInquiry, "api/Icici/TransactionInquiry");
            apiDictionary.Add(Action.TransactionWithToken, "api/Icici/TransactionWithToken");
        }

        public ApiResponse InvokeApi(Action action, string payload)
        {
            #region variables to use

            RestClient client = new RestClient(BaseUrl);

            #endregion

            RestRequest request = new RestRequest(apiDictionary[action], Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(payload);
            var result = client.Execute(request);

            return ProcessResultFromAPI(result);
        }

        private ApiResponse ProcessResultFromAPI(IRestResponse result)
        {
            if (result.StatusCode == 0 || !string.IsNullOrEmpty(result.ErrorMessage))
            {
                return new ApiResponse()
                {
                    IsError = true,
                    ResponseData = result.ErrorMessage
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
                        ResponseData = "BAD RESPONSE"
                    };
                }
            }
            else
            {
                return new ApiResponse()
                {
                    IsError = true,
                    ResponseData = result.Content
                };
            }
        }

    }
}
