using System;
using System.Windows.Forms;

namespace ElbeTor
{
    /// <summary>
    /// Values shared by the tray icon and its menu.
    /// </summary>
    public class GlobalClass
    {
        /// <summary>
        /// Handle of the host program's main window, shown again by a left click on the tray
        /// icon; zero until the host sets it.
        /// </summary>
        public static IntPtr pHandle = IntPtr.Zero;

        /// <summary>
        /// Returns the open form of the given type, or null when none is open.
        /// </summary>
        public static Form IsFormAlreadyOpen(Type FormType)
        {
            foreach (Form OpenForm in Application.OpenForms)
            {
                if (OpenForm.GetType() == FormType)
                {
                    return OpenForm;
                }
            }
            return null;
        }
    }
}
