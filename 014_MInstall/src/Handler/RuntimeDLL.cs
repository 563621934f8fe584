using System;
using AxMRDLLST91.Class;

namespace MInstall.Handler
{
    // Loads a downloaded DLL (the subscription DLL AxMRDLLSUB.dll) and calls a method of one of its
    // classes, through the loader of 007 (AxMRDLLST91.Class.LoadAssembly).
    public class RuntimeDLL
    {
        private string dllPath = "";

        public RuntimeDLL(string _Path)
        {
            this.dllPath = _Path;
        }

        public object CallDLLMethod(string className, string methodName, params object[] _params)
        {
            LoadAssembly loader = new LoadAssembly();
            loader.LoadAssemblyA(this.dllPath, className);
            return loader.ExecuteMethod(methodName, _params);
        }
    }
}
