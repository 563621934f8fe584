/*
 * Writes and removes the COM registry entries that let a Windows Forms control class be hosted as
 * an ActiveX control. Registration checks the type, then opens the existing
 * HKEY_CLASSES_ROOT\CLSID\{guid} key for it and fills in the server, control marker, misc status,
 * toolbox bitmap, type library and version entries. Unregistration deletes that whole key tree.
 * Both public methods run the same two argument checks before any registry access.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
namespace RalleRel.Classes
{
    /// <summary>
    /// Marked not visible to COM, so this helper type is not itself exposed to COM clients.
    /// </summary>
    [ComVisible(false)]
    class ActiveXHelper : System.Windows.Forms.AxHost
    {

        /// <summary>
        /// Bit flags that are OR-ed together into the MiscStatus default value during registration.
        /// </summary>
        private const int OLEMISC_RECOMPOSEONRESIZE = 0x00000001;
        private const int OLEMISC_CANTLINKINSIDE = 0x00000010;
        private const int OLEMISC_INSIDEOUT = 0x00000080;
        private const int OLEMISC_ACTIVATEWHENVISIBLE = 0x00000100;
        private const int OLEMISC_SETCLIENTSITEFIRST = 0x00020000;

        /// <summary>
        /// The constructor is internal, so only this assembly can create instances; it passes null
        /// as the CLSID to AxHost.
        /// </summary>
        internal ActiveXHelper()
            : base(null)
        {
        }

        /// <summary>
        /// Expects the CLSID key for t's GUID to exist already, because it is opened rather than
        /// created; each subkey below it is created or opened and its value overwritten. The "B"
        /// format gives the GUID in braces, matching the usual CLSID key name.
        /// </summary>
        public static void RegasmRegisterControl(System.Type t)
        {
            GuardNullType(t, "t");
            GuardTypeIsControl(t);

         string keyName = @"CLSID\" + t.GUID.ToString("B");
         // Opened writable so subkeys and values can be added beneath it.
         RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(keyName, true);

         try
         {
            // required CF ActiveX Control CLSID subkey values
            RegistryKey subKey1 = regKey.OpenSubKey("InprocServer32", true);

            // replaces the path to mscoree.dll in the control's class id key
            if (subKey1 != null)
               subKey1.SetValue(null, Environment.SystemDirectory + "\\mscoree.dll");

            // ActiveX uses the Control subkey
            using (var regSubKey = regKey.CreateSubKey("Control"))
            {
            }

            // this flag value denotes a plain old CF control
            using (RegistryKey miscKey = regKey.CreateSubKey("MiscStatus"))
            {
               // The five flags OR to 0x20191, which is stored as the decimal string "131473"
               // rather than as a DWORD.
               int nMiscVal = OLEMISC_RECOMPOSEONRESIZE | OLEMISC_CANTLINKINSIDE | OLEMISC_INSIDEOUT | OLEMISC_ACTIVATEWHENVISIBLE | OLEMISC_SETCLIENTSITEFIRST;
               miscKey.SetValue("", nMiscVal.ToString(), RegistryValueKind.String);
            }

            // optional key that enables the ActiveX control to show an icon in .NET CF
            // requires toolbox bitmap of size 16x16
            using (RegistryKey toolKey = regKey.CreateSubKey("ToolBoxBitmap32"))
            {
               // The value is the executing assembly's file path followed by ", 1"; it uses the
               // assembly running this code, not t.Assembly.
               toolKey.SetValue("", System.Reflection.Assembly.GetExecutingAssembly().Location + ", 1", RegistryValueKind.String);
            }

            // required type library registration values
            using (RegistryKey typeLibKey = regKey.CreateSubKey("TypeLib"))
            {
               // The type library GUID is derived from t's assembly, so the CLSID entry points at
               // that assembly's type library.
               Guid guid = System.Runtime.InteropServices.Marshal.GetTypeLibGuidForAssembly(t.Assembly);
               typeLibKey.SetValue("", guid.ToString("B"), RegistryValueKind.String);
            }

            using (RegistryKey versKey = regKey.CreateSubKey("Version"))
            {
               int nMajor, nMinor;
               // Major and minor come from the same assembly's type library version and are joined
               // as "major.minor", so 1 and 0 give "1.0".
               System.Runtime.InteropServices.Marshal.GetTypeLibVersionForAssembly(t.Assembly,
                                                                        out nMajor,
                                                                        out nMinor);
               versKey.SetValue("", nMajor.ToString() + "." + nMinor.ToString());
            }
         }
         finally
         {
            // close the registry key
            if(regKey != null)
               regKey.Dispose();
         }
        }

        /// <summary>
        /// Removes the CLSID key for t together with every subkey written by registration; this
        /// DeleteSubKeyTree overload throws if the key does not exist.
        /// </summary>
        public  static  void RegasmUnregisterControl(System.Type t)
        {
            GuardNullType( t, "t" );
            GuardTypeIsControl( t );

            Registry.ClassesRoot.DeleteSubKeyTree( @"CLSID\" + t.GUID.ToString("B"));
        }

        /// <summary>
        /// Throws ArgumentException rather than ArgumentNullException, naming the parameter passed
        /// in.
        /// </summary>
        private static void GuardNullType( System.Type t, string param )
        {
            if( t == null )
            {
                throw new ArgumentException( "The CLR type must be specified.", param );
            }
        }

        /// <summary>
        /// Accepts Control and any subclass of it; any other type is rejected before the registry
        /// is touched.
        /// </summary>
        private static void GuardTypeIsControl( System.Type t )
        {
            if( !typeof( System.Windows.Forms.Control ).IsAssignableFrom( t ) )
            {
                throw new ArgumentException( "Type argument must be a windows forms control.");
            }
        }


    }
}
