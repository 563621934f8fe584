using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace AxMRDLLST91.Class
{
    public class RuntimeDLL : DisposeClass
    {
        private AppDomain dom;
        private LoadAssembly loader;
        private string dllPath = "";

        public string _LastErr = "";

        public RuntimeDLL(string _Path, string className)
        {
            this.dllPath = _Path;
            try
            {
                if (this.CheckSubDLL())
                {
                    AppDomainSetup info = AppDomain.CurrentDomain.SetupInformation;
                    this.dom = AppDomain.CreateDomain("Axdom", AppDomain.CurrentDomain.Evidence, info);
                    System.Runtime.Remoting.ObjectHandle handle1 = this.dom.CreateInstance(typeof(LoadAssembly).Assembly.FullName, typeof(LoadAssembly).FullName);
                    this.loader = (LoadAssembly)handle1.Unwrap();
                    this.loader.LoadAssemblyA(this.dllPath, className);
                }
            }
            catch
            {
            }
        }
        public void UnloadDLL()
        {
            try
            {
                if (this.loader != null)
                {
                    this.loader.UnloadAssembly();
                    this.loader = null;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                    AppDomain.Unload(this.dom);
                    this.dom = null;
                }
            }
            catch
            {
            }
        }
        private bool CheckSubDLL()
        {
            try
            {
                string bURL = MR.OpenURL(GlobalClass.GetURL("https://geturl.example/api/URL/RK002/U0002"));

                if (string.IsNullOrWhiteSpace(bURL) || !bURL.StartsWith("http"))
                {
                    bURL = MR.OpenURL(GlobalClass.GetURL("https://geturl1.example/api/URL/RK002/U0002"));
                }
                if (string.IsNullOrWhiteSpace(bURL) || !bURL.StartsWith("http"))
                {
                    bURL = MR.OpenURL(GlobalClass.GetURL("http://geturl.example/api/URL/RK002/U0002"));
                }
                if (string.IsNullOrWhiteSpace(bURL) || !bURL.StartsWith("http"))
                {
                    bURL = MR.OpenURL(GlobalClass.GetURL("http://geturl1.example/api/URL/RK002/U0002"));
                }

                if (!string.IsNullOrWhiteSpace(bURL) && bURL.StartsWith("http"))
                {
                    bURL = bURL + "MAutoBUILD/MABUILD/FILE/";

                    if (File.Exists(Path.Combine(Application.StartupPath, "AxMRDLLSUB.dll")))
                    {
                        FileVersionInfo fv_local = FileVersionInfo.GetVersionInfo(Path.Combine(Application.StartupPath, "AxMRDLLSUB.dll"));

                        string fV = "";
                        using (WebClient client = new WebClient())
                        {
                            fV = client.DownloadString(bURL + "DLLBuildInfo");
                        }

                        if (fV != fv_local.FileVersion)
                        {
                            File.Delete(Path.Combine(Application.StartupPath, "AxMRDLLSUB.dll"));
                            using (WebClient client = new WebClient())
                            {
                                client.DownloadFile(bURL + "UDownloadDLL", Path.Combine(Application.StartupPath, "AxMRDLLSUB.dll"));
                            }
                        }
                    }
                    else
                    {
                        using (WebClient client = new WebClient())
                        {
                            client.DownloadFile(bURL + "UDownloadDLL", Path.Combine(Application.StartupPath, "AxMRDLLSUB.dll"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MR.Last_err = ex.Message;
            }

            return File.Exists(Path.Combine(Application.StartupPath, "AxMRDLLSUB.dll"));
        }
        public bool IsValid()
        {
            return loader != null;
        }
        public object CallDLLMethod(string methodName, object[] _params)
        {
            object _objreturn = null;
            if (loader == null)
            {
                return _objreturn;
            }
            try
            {
                if (loader.GetMethodParams(methodName).Length != 0)
                {
                    _objreturn = loader.ExecuteMethod(methodName, _params);
                }
                else
                {
                    _objreturn = loader.ExecuteMethod(methodName, null);
                }

                return _objreturn;
            }
            catch (Exception ex)
            {
                _LastErr = ex.Message;
            }
            return null;
        }
    }
}
