using System;
using System.Threading;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;

namespace AxMRDLLST91.Class
{
    public class SignalRHandler
    {
        public static string liveURL = "";

        IHubProxy hub;
        HubConnection connection;
        bool isConnected;
        const string ENC_DEC_KEY = "0987654321654321";
        #region REQUEST AND RESPONSE LICENSE INFORMATION
        ManualResetEvent mreLicense = new ManualResetEvent(false);
        string _result = "ERROR:TIMEOUT";        
        string _appID = "";

        public SignalRHandler(string appID)
        {
            if (string.IsNullOrWhiteSpace(appID))
            {
                throw new Exception("AppID must be required.");
            }
            _appID = appID;

            if (string.IsNullOrWhiteSpace(liveURL))
            {
                GetLiveURL();
            }


            if (liveURL.StartsWith("http"))
            {
                connection = new HubConnection(liveURL);
                connection.StateChanged += Connection_StateChanged;

                hub = connection.CreateHubProxy("DALREVAN");
                connection.Start().Wait();

                hub.On<dynamic>("Error", x =>
                {
                    Error(x);
                });

                hub.On<dynamic>("ResponseData", x =>
                {
                    ResponseData(x);
                });
            }
            else
            {
                liveURL = "";
                throw new Exception("URL not found!");
            }
        }

        ~SignalRHandler()
        {
            mreLicense = null;
        }
        public string RequestData(string data, int waitSeconds = 60)
        {
            if(isConnected)
            {
                TransferDataModel transferData = new TransferDataModel();
                transferData.ClientID = connection.ConnectionId;
                transferData.AppID = _appID;
                transferData.Data = data;

                hub.Invoke("RequestData", MR.Encrypt(JsonConvert.SerializeObject(transferData), ENC_DEC_KEY));
                mreLicense.WaitOne(waitSeconds * 1000);
            }

            connection.Stop();

            return _result;
        }

        void Connection_StateChanged(StateChange obj)
        {
            if (obj.NewState == ConnectionState.Connected)
            {
                isConnected = true;
            }
            else
            {
                isConnected = false;
            }
        }
        void GetLiveURL()
        {
            try
            {
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    liveURL = client.DownloadString(GlobalClass.GetURL("https://geturl.example/api/URL/RK002/U0015"));
                }
            }
            catch { }

            if (string.IsNullOrWhiteSpace(liveURL) || !liveURL.StartsWith("http"))
            {
                try
                {
                    using (System.Net.WebClient client = new System.Net.WebClient())
                    {
                        liveURL = client.DownloadString(GlobalClass.GetURL("https://geturl1.example/api/URL/RK002/U0015"));
                    }
                }
                catch { }
            }
        }

        void Error(string msg)
        {
            _result = "ERROR:" + msg;
            mreLicense.Set();
        }

        void ResponseData(string data)
        {
            try
            {
                TransferDataModel transferData = JsonConvert.DeserializeObject<TransferDataModel>(MR.Decrypt(data, ENC_DEC_KEY));

                if (transferData != null)
                {
                    if (transferData.IsSuccess)
                    {
                        _result = transferData.Data;                        
                    }
                    else
                    {
                        _result = "ERROR:" + transferData.Data;
                    }
                }
                else
                {
                    _result = "ERROR:Invalid Data(" + data + ")";
                }
            }
            catch (Exception ex)
            {
                _result = "ERROR:" + ex.Message;
            }

            mreLicense.Set();
        }
        #endregion        
    }
}
