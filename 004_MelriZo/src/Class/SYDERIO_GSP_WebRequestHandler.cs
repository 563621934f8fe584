/*
 * Runs a taxpayer session against the GSP REST endpoints with RestSharp. GenerateOTPRequest comes
 * first, then GenerateToken with the OTP received, which stores the decrypted session key and the
 * auth token; TokenReFresh replaces both later. The save, submit, file and search calls read those
 * shared values, so they only work after a successful GenerateToken. Outgoing payloads are UTF-8,
 * Base64-encoded and encrypted with the session key. A successful response carries rek, which is
 * decrypted with the session key and then used to decrypt and HMAC-check the data. Except in
 * GSTN_Search, failures are logged and come back as false or an empty string.
 */
using System;
using System.Text;
using MelriZo.Class;
using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelriZo.Syderio_GSTR1;

namespace MelriZo.Class
{
    /// <summary>
    /// Calls the provider's taxpayer API: OTP request, token issue and refresh, and the save,
    /// submit and file steps for a return. The session key and auth token are kept in static fields
    /// of SYDERIO_GSP_WebResponse, so every instance shares one session.
    /// </summary>
    class SYDERIO_GSP_WebRequestHandler
    {
        /// <summary>
        /// Shared by all instances, made once per run. OTP and token requests encrypt it with the
        /// public key; the refresh request encrypts it with the session key.
        /// </summary>
        public static Byte[] GSP_AppKeyBytes = EncryptionUtils.GenerateAppKey();
        /// <summary>
        /// Per-instance request settings, copied from the parameter object in the constructor and
        /// sent as headers on later calls.
        /// </summary>
        string m_GSP_SubscriptionKey;
        string m_GSP_ClientId;
        string m_GSP_Client_Secret;
        string m_GSP_StateCode;
        string m_GSP_ret_period;
        string m_GSP_GSTIN;

        /// <summary>
        /// Base address for every request; each endpoint path below is appended to it.
        /// </summary>
        string m_SYDERIO_GSP_BASE_URL = GlobalClass.SyderioBaseUrl() + "/sa/gsp";

        /// <summary>
        /// Fixed values: txn and ip-usr go out as headers on authentication and return calls, and
        /// the user name goes in the authentication bodies and the return headers.
        /// </summary>
        string m_GSP_txn = "returns";
        string m_GSP_UserIP = "203.0.113.10";
        string m_GSP_UserName = "demo.tn.2";


        public SYDERIO_GSP_WebRequestHandler(SYDERIO_GSP_Params_G1 objParams)
        {            
            m_GSP_SubscriptionKey = objParams.SubscriptionKey;
            m_GSP_ClientId = objParams.ClientId;
            m_GSP_Client_Secret = objParams.ClientSecret;
            m_GSP_StateCode = objParams.StateCode;
            // Uses m_GSP_ret_period when it is set and falls back to FinancialPeriod only when it
            // is null; an empty string is kept as it is.
            m_GSP_ret_period = objParams.m_GSP_ret_period ?? objParams.FinancialPeriod;
            m_GSP_GSTIN = objParams.Gstin;
        }
        /// <summary>
        /// Asks the server to send an OTP. The app key is encrypted with the public key so the
        /// later token call can refer to the same key. Returns true only when status_cd is "1"; any
        /// exception during the call is logged and yields false.
        /// </summary>
        public bool GenerateOTPRequest()
        {
            bool isOTPRequest = false;
            try
            {
                // Each call builds a new client, so nothing about the connection is kept between
                // requests.
                RestClient objRestClient = new RestClient(m_SYDERIO_GSP_BASE_URL);
                RestRequest request = new RestRequest("/taxpayerapi/v1.0/authenticate", Method.POST);
                request.RequestFormat = DataFormat.Json;

                request.AddBody(new
                {
                    action = "OTPREQUEST",
                    app_key = EncryptionUtils.EncryptTextWithPublicKey(GSP_AppKeyBytes),
                    username = m_GSP_UserName
                });
                
                // Authentication calls send the client credentials, state code and user IP, but no
                // auth token, GSTIN or period; those are added only on the return calls.
                request.AddHeader("Ocp-Apim-Subscription-Key", m_GSP_SubscriptionKey);
                request.AddHeader("clientid", m_GSP_ClientId);
                request.AddHeader("client-secret", m_GSP_Client_Secret);
                request.AddHeader("state-cd", m_GSP_StateCode);
                request.AddHeader("txn", m_GSP_txn);
                request.AddHeader("ip-usr", m_GSP_UserIP);
                request.AddHeader("Content-Type", "application/json");

                IRestResponse<GSP_respAuth> Res = objRestClient.Execute<GSP_respAuth>(request);

                if (Res.Data.status_cd == "1")
                {
                    isOTPRequest = true;
                    GlobalClass.WriteLog("OTP Sent Successfully", GlobalClass.LogType.Info);
                }
                else
                {
                    isOTPRequest = false;
                    GlobalClass.WriteLog("OTP Receive Problem", GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return isOTPRequest;
        }

        /// <summary>
        /// Exchanges the OTP for a session. It returns false without sending anything when OTP is
        /// null or empty. On success the returned sek is decrypted with the same app key that
        /// encrypted the OTP.
        /// </summary>
        public bool GenerateToken(string OTP)
        {
            bool isTokenGenerate = false;
            try
            {
                if (string.IsNullOrEmpty(OTP))
                {
                    return isTokenGenerate;
                }

                RestClient objRestClient = new RestClient(m_SYDERIO_GSP_BASE_URL);
                RestRequest request = new RestRequest("/taxpayerapi/v1.0/authenticate", Method.POST);
                request.RequestFormat = DataFormat.Json;

                request.AddBody(new
                {
                    action = "AUTHTOKEN",
                    username = m_GSP_UserName,
                    app_key = EncryptionUtils.EncryptTextWithPublicKey(GSP_AppKeyBytes),
                    otp = EncryptionUtils.Encrypt(OTP, GSP_AppKeyBytes)
                });
                
                request.AddHeader("Ocp-Apim-Subscription-Key", m_GSP_SubscriptionKey);
                request.AddHeader("clientid", m_GSP_ClientId);
                request.AddHeader("client-secret", m_GSP_Client_Secret);
                request.AddHeader("state-cd", m_GSP_StateCode);
                request.AddHeader("txn", m_GSP_txn);
                request.AddHeader("ip-usr", m_GSP_UserIP);
                request.AddHeader("Content-Type", "application/json");
                IRestResponse<GSP_respAuth> Res = objRestClient.Execute<GSP_respAuth>(request);

                if (Res.Data.status_cd == "1")
                {
                    // DecipherBytes becomes the key that every later encrypt, decrypt and HMAC
                    // call uses, and Decipher holds the same bytes as UTF-8 text.
                    SYDERIO_GSP_WebResponse.DecipherBytes = EncryptionUtils.Decrypt(Res.Data.sek, GSP_AppKeyBytes);
                    SYDERIO_GSP_WebResponse.Decipher = System.Text.Encoding.UTF8.GetString((SYDERIO_GSP_WebResponse.DecipherBytes));
                    // This runs after the decrypt, so an exception there leaves both the old key
                    // and the old token in place.
                    SYDERIO_GSP_WebResponse.AuthToken = Res.Data.auth_token;                                        
                    isTokenGenerate = true;
                    GlobalClass.WriteLog("Token Generated Successfully" , GlobalClass.LogType.Info);
                }
                else
                {
                    isTokenGenerate = false;
                    // The raw response body is logged so the server's error detail is kept.
                    GlobalClass.WriteLog("Problem in Token Generation: -" + Res.Content, GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return isTokenGenerate;
        }

        /// <summary>
        /// Renews the session using the current one, so it needs an earlier successful
        /// GenerateToken. The app key is encrypted with the current session key instead of the
        /// public key, and the current auth token is sent with it.
        /// </summary>
        public bool TokenReFresh()
        {
            bool isTokenGenerate = false;
            try
            {
                RestClient objRestClient = new RestClient(m_SYDERIO_GSP_BASE_URL);
                RestRequest request = new RestRequest("/taxpayerapi/v1.0/authenticate", Method.POST);
                request.RequestFormat = DataFormat.Json;
                request.AddBody(new
                {
                    action = "REFRESHTOKEN",
                    username = m_GSP_UserName,
                    app_key = EncryptionUtils.Encrypt(GSP_AppKeyBytes, SYDERIO_GSP_WebResponse.DecipherBytes),
                    auth_token = SYDERIO_GSP_WebResponse.AuthToken
                });

                request.AddHeader("Ocp-Apim-Subscription-Key", m_GSP_SubscriptionKey);
                request.AddHeader("clientid", m_GSP_ClientId);
                request.AddHeader("client-secret", m_GSP_Client_Secret);
                request.AddHeader("state-cd", m_GSP_StateCode);
                request.AddHeader("txn", m_GSP_txn);
                request.AddHeader("ip-usr", m_GSP_UserIP);
                request.AddHeader("Content-Type", "application/json");
                IRestResponse<GSP_respAuth> Res = objRestClient.Execute<GSP_respAuth>(request);

                if (Res.Data.status_cd == "1")
                {
                    // The new sek is decrypted with the app key, not the old session key, and then
                    // replaces the shared key and token as in GenerateToken.
                    SYDERIO_GSP_WebResponse.DecipherBytes = EncryptionUtils.Decrypt(Res.Data.sek, GSP_AppKeyBytes);
                    SYDERIO_GSP_WebResponse.Decipher = Encoding.UTF8.GetString((SYDERIO_GSP_WebResponse.DecipherBytes));
                    SYDERIO_GSP_WebResponse.AuthToken = Res.Data.auth_token;
                    isTokenGenerate = true;
                    GlobalClass.WriteLog("Token Generated Successfully", GlobalClass.LogType.Info);
                }
                else
                {
                    isTokenGenerate = false;
                    GlobalClass.WriteLog("Problem in Token Generation: -" + Res.Content, GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return isTokenGenerate;
        }

        /// <summary>
        /// Saves return data given as text. The Base64 form of its UTF-8 bytes is encrypted and
        /// HMAC-signed with the session key. Returns the decoded response JSON, or an empty string
        /// on an exception, on a status other than "1", or when the response HMAC does not match.
        /// </summary>
        public string GSP_GSTR1Save(string Payload)
        {
            string str_Response = "";
            try
            {
                // Both the encryption and the HMAC are computed over this Base64 text, not over
                // the raw payload.
                string UserInput = Convert.ToBase64String(Encoding.UTF8.GetBytes(Payload));

                string encData = EncryptionUtils.Encrypt(UserInput, SYDERIO_GSP_WebResponse.DecipherBytes);
                string strHmac = EncryptionUtils.GenerateHMAC(UserInput, SYDERIO_GSP_WebResponse.DecipherBytes);

                RestClient objRestClient = new RestClient(m_SYDERIO_GSP_BASE_URL);
                // Save uses PUT; submit and file use POST on the same path.
                RestRequest request = new RestRequest("/taxpayerapi/v1.1/returns/gstr1", Method.PUT);
                request.RequestFormat = DataFormat.Json;

                request.AddBody(new
                {
                    action = "RETSAVE",                                        
                    data = encData,
                    hmac = strHmac
                });
                
                request.AddHeader("Ocp-Apim-Subscription-Key", m_GSP_SubscriptionKey);
                request.AddHeader("clientid", m_GSP_ClientId);
                request.AddHeader("state-cd", m_GSP_StateCode);
                request.AddHeader("txn", m_GSP_txn);
                request.AddHeader("client-secret", m_GSP_Client_Secret);
                request.AddHeader("ip-usr", m_GSP_UserIP);
                request.AddHeader("ret_period", m_GSP_ret_period);
                request.AddHeader("username", m_GSP_UserName);
                // The token stored by the last successful GenerateToken or TokenReFresh.
                request.AddHeader("auth-token", SYDERIO_GSP_WebResponse.AuthToken);
                request.AddHeader("gstin", m_GSP_GSTIN);
                request.AddHeader("Content-Type", "application/json");
                IRestResponse<SYDERIO_GSP_Response> Res = objRestClient.Execute<SYDERIO_GSP_Response>(request);

                if (Res.Data.status_cd == "1")
                {
                    
                    // Unwrapping the response: rek decrypted with the session key gives a response
                    // key, that key decrypts data, and the HMAC of the decrypted bytes under it
                    // must equal hmac.
                    byte[] ret_rek = EncryptionUtils.Decrypt(Res.Data.rek, SYDERIO_GSP_WebResponse.DecipherBytes);
                    byte[] dord_data = EncryptionUtils.Decrypt(Res.Data.data, ret_rek);
                    string computedHmac = EncryptionUtils.HMAC_Encrypt(dord_data, ret_rek);
                    // A mismatch leaves str_Response empty without writing any log entry.
                    if (string.Compare(Res.Data.hmac, computedHmac) == 0)
                    {
                        // The decrypted bytes are UTF-8 text holding Base64, which is decoded
                        // again to reach the JSON; for example, decrypted bytes spelling
                        // "eyJhIjoxfQ==" yield {"a":1}.
                        str_Response = Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.UTF8.GetString(dord_data)));
                    }
                }
                else if(Res.Data.status_cd == "0")
                {                    
                    // A status of "0" is parsed again from the raw content to read the Error
                    // object. Any status other than "0" or "1" returns empty without logging.
                    SYDERIO_GSP_Response objWebResponse = (SYDERIO_GSP_Response)JsonConvert.DeserializeObject(Res.Content, typeof(SYDERIO_GSP_Response));
                    GlobalClass.WriteLog(" " + objWebResponse.Error.error_cd + " : " + objWebResponse.Error.message + " ", GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return str_Response;
        }

        /// <summary>
        /// Submits the return for the GSTIN and period given at construction. A SYDERIO_GSP_Submit is
        /// serialized to JSON, then encoded, encrypted and HMAC-signed the same way as a save.
        /// </summary>
        public string GSP_GSTR1Submit()
        {
            string str_Response = "";
            try
            {
                SYDERIO_GSP_Submit objSubmit = new SYDERIO_GSP_Submit();                
                objSubmit.action = "RETSUBMIT";
                objSubmit.gstin = m_GSP_GSTIN;                
                objSubmit.ret_period = m_GSP_ret_period;
                

                // With gstin G and ret_period P this gives
                // {"action":"RETSUBMIT","gstin":"G","ret_period":"P"}, with properties in
                // declaration order.
                string submitRes = JsonConvert.SerializeObject(objSubmit);

                string UserInput = Convert.ToBase64String(Encoding.UTF8.GetBytes(submitRes));

                string encData = EncryptionUtils.Encrypt(UserInput, SYDERIO_GSP_WebResponse.DecipherBytes);
                string strHmac = EncryptionUtils.GenerateHMAC(UserInput, SYDERIO_GSP_WebResponse.DecipherBytes);

                RestClient objRestClient = new RestClient(m_SYDERIO_GSP_BASE_URL);
                RestRequest request = new RestRequest("/taxpayerapi/v1.1/returns/gstr1", Method.POST);
                request.RequestFormat = DataFormat.Json;

                request.AddBody(new
                {
                    action = "RETSUBMIT",                                        
                    data = encData,
                    hmac = strHmac
                });
                
                request.AddHeader("Ocp-Apim-Subscription-Key", m_GSP_SubscriptionKey);
                request.AddHeader("clientid", m_GSP_ClientId);
                request.AddHeader("state-cd", m_GSP_StateCode);
                request.AddHeader("txn", m_GSP_txn);
                request.AddHeader("client-secret", m_GSP_Client_Secret);
                request.AddHeader("ip-usr", m_GSP_UserIP);
                request.AddHeader("ret_period", m_GSP_ret_period);
                request.AddHeader("username", m_GSP_UserName);
                request.AddHeader("auth-token", SYDERIO_GSP_WebResponse.AuthToken);
                request.AddHeader("gstin", m_GSP_GSTIN);
                request.AddHeader("Content-Type", "application/json");
                IRestResponse<SYDERIO_GSP_Response> responseActions = objRestClient.Execute<SYDERIO_GSP_Response>(request);

                // Same unwrap and HMAC check as in GSP_GSTR1Save.
                if (responseActions.Data.status_cd == "1")
                {
                    byte[] ret_rek = EncryptionUtils.Decrypt(responseActions.Data.rek, SYDERIO_GSP_WebResponse.DecipherBytes);
                    byte[] dord_data = EncryptionUtils.Decrypt(responseActions.Data.data, ret_rek);
                    string computedHmac = EncryptionUtils.HMAC_Encrypt(dord_data, ret_rek);
                    if (string.Compare(responseActions.Data.hmac, computedHmac) == 0)
                    {
                        str_Response = Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.UTF8.GetString(dord_data)));
                    }
                }
                else if (responseActions.Data.status_cd == "0")
                {
                    SYDERIO_GSP_Response objWebResponse = (SYDERIO_GSP_Response)JsonConvert.DeserializeObject(responseActions.Content, typeof(SYDERIO_GSP_Response));
                    GlobalClass.WriteLog(" " + objWebResponse.Error.error_cd + " : " + objWebResponse.Error.message + " ", GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return str_Response;
        }

        /// <summary>
        /// Files the return. sumData is encoded and encrypted like a save payload, but no HMAC is
        /// sent. SIGN, ST and SID are passed through unchanged as signature, sigtype and sid.
        /// </summary>
        public string GSP_GSTR1File(string sumData, string SIGN, string ST, string SID)
        {
            string str_Response = "";
            try
            {
                // sumData is encoded the same way as a save payload; the signature fields go in
                // clear beside the encrypted data.
                string userInput = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(sumData));                

                string encData = EncryptionUtils.Encrypt(userInput, SYDERIO_GSP_WebResponse.DecipherBytes);
                
                RestClient objRestClient = new RestClient(m_SYDERIO_GSP_BASE_URL);
                RestRequest request = new RestRequest("/taxpayerapi/v1.1/returns/gstr1", Method.POST);
                
                request.RequestFormat = DataFormat.Json;
                request.AddBody(new
                {
                    action = "RETFILE",                    
                    signature = SIGN,
                    sigtype = ST,
                    sid = SID,
                    data = encData
                });
                
                request.AddHeader("Ocp-Apim-Subscription-Key", m_GSP_SubscriptionKey);
                request.AddHeader("clientid", m_GSP_ClientId);
                request.AddHeader("state-cd", m_GSP_StateCode);
                request.AddHeader("txn", m_GSP_txn);
                request.AddHeader("client-secret", m_GSP_Client_Secret);
                request.AddHeader("ip-usr", m_GSP_UserIP);
                request.AddHeader("ret_period", m_GSP_ret_period);
                request.AddHeader("username", m_GSP_UserName);
                request.AddHeader("auth-token", SYDERIO_GSP_WebResponse.AuthToken);
                request.AddHeader("gstin", m_GSP_GSTIN);
                request.AddHeader("Content-Type", "application/json");

                IRestResponse<SYDERIO_GSP_Response> Res = objRestClient.Execute<SYDERIO_GSP_Response>(request);

                // Same unwrap and HMAC check as in GSP_GSTR1Save.
                if (Res.Data.status_cd == "1")
                {
                    
                    byte[] ret_rek = EncryptionUtils.Decrypt(Res.Data.rek, SYDERIO_GSP_WebResponse.DecipherBytes);
                    byte[] dord_data = EncryptionUtils.Decrypt(Res.Data.data, ret_rek);
                    string computedHmac = EncryptionUtils.HMAC_Encrypt(dord_data, ret_rek);
                    if (string.Compare(Res.Data.hmac, computedHmac) == 0)
                    {
                        str_Response = Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.UTF8.GetString(dord_data)));
                    }
                }
                else if (Res.Data.status_cd == "0")
                {
                    SYDERIO_GSP_Response objWebResponse = (SYDERIO_GSP_Response)JsonConvert.DeserializeObject(Res.Content, typeof(SYDERIO_GSP_Response));
                    GlobalClass.WriteLog(" " + objWebResponse.Error.error_cd + " : " + objWebResponse.Error.message + " ", GlobalClass.LogType.Error);
                }
            }
            catch(Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return str_Response;
        }

        //GSTIN SEARCH     
        public void GSTN_Search()
        {
            // Looks up the GSTIN given at construction; on a GET, action and gstin go in the query
            // string. Only the subscription and client headers are sent, with no auth token, yet
            // the response is decrypted with the shared session key, so it needs an earlier
            // GenerateToken. Nothing is caught here, so network or decryption errors reach the
            // caller.
            RestClient objRestClient = new RestClient(m_SYDERIO_GSP_BASE_URL);
            RestRequest request = new RestRequest("/commonapi/v1.0/search", Method.GET);
            request.RequestFormat = DataFormat.Json;
            request.AddParameter("action", "TP");
            request.AddParameter("gstin", m_GSP_GSTIN);
            
            request.AddHeader("Ocp-Apim-Subscription-Key", m_GSP_SubscriptionKey);
            request.AddHeader("clientid", m_GSP_ClientId);
            request.AddHeader("client-secret", m_GSP_Client_Secret);
            request.AddHeader("Content-Type", "application/json");

            IRestResponse<SYDERIO_GSP_Response> Res = objRestClient.Execute<SYDERIO_GSP_Response>(request);

            if (Res.Data.status_cd == "1")
            {
                byte[] dec_rek = EncryptionUtils.Decrypt(Res.Data.rek, SYDERIO_GSP_WebResponse.DecipherBytes);
                byte[] dord_data = EncryptionUtils.Decrypt(Res.Data.data, dec_rek);
                string computedHmac = EncryptionUtils.HMAC_Encrypt(dord_data, dec_rek);
                if (string.Compare(Res.Data.hmac, computedHmac) == 0)
                {
                    Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.UTF8.GetString(dord_data)));
                }
            }
        }

    }
}
