using System;
using System.Linq;
using System.Reflection;

namespace AxMRDLLST91.Class
{
    // Made inside the "Axdom" AppDomain by RuntimeDLL: loads the downloaded DLL there and calls the
    // methods of its class by reflection, so the DLL can be unloaded with the domain.
    public class LoadAssembly : MarshalByRefObject
    {
        private Assembly assembly = null;
        private Type type = null;
        private object instance = null;

        public void LoadAssemblyA(string dllPath, string className)
        {
            assembly = Assembly.LoadFrom(dllPath);
            foreach (Type t in assembly.GetTypes())
            {
                if (t.Name == className || t.FullName == className)
                {
                    type = t;
                    break;
                }
            }
            if (type == null) throw new TypeLoadException(className + " not found in " + dllPath);
            instance = Activator.CreateInstance(type);
        }

        public void UnloadAssembly()
        {
            instance = null;
            type = null;
            assembly = null;
        }

        // the parameters' names: a ParameterInfo does not cross the AppDomain boundary
        public Array GetMethodParams(string methodName)
        {
            return type.GetMethod(methodName).GetParameters().Select(p => p.Name).ToArray();
        }

        public object ExecuteMethod(string methodName, object[] args)
        {
            MethodInfo method = type.GetMethod(methodName);
            return method.Invoke(method.IsStatic ? null : instance, args);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
