namespace RalroMex
{
    public class ApiResponse
    {
        public bool IsError { get; set; }
        public string ResponseData { get; set; } = "";
    }

    #region User Defined classes

    public class ResponseVerificationResult
    {
        public bool IsValidResponse { get; set; }
        public ApiResponse objApiResponse { get; set; }
    }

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
}
