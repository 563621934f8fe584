/*
 * Checks whether the installed product's maintenance period is still valid, unpacks bundled
 * resources into the temporary folder, loads install.ini into MInstallDataHolder, and provides
 * folder lookup and desktop shortcut creation. AmcExpired reads an encrypted data file under
 * selected_path, decrypts it with InstallHandler.Decrypt and parses its KEY=VALUE records into a
 * DongleInfo. It then asks the downloaded AxMRDLLSUB.dll, through GetExpiry, for the expiry
 * verdict. ReadConfiguration expects install.ini in tmp_path and deletes it when done, so a second
 * call finds no file and its W4 parsing throws.
 */
using System;
using Ionic.Zip;

using System.IO;
using System.Reflection;
using System.Windows.Forms;

using MInstall.Models;
using MInstall.Handler;
using MInstall.Properties;
using DongleInfo = AxMRDLLST91.DongleInfo;

namespace MInstall.Handler
{
    public class RegistrationHandler
    {
       
        #region CHeckAmc


        /// <summary>
        /// Returns true unless every step succeeds. A dongle record with a non-blank customer ID
        /// and a future _EXPDT must be found, and GetExpiry must return a date with both of its
        /// flags false. Any exception also ends in true. subType is overwritten only when the
        /// helper DLL returns a result whose first element is non-null.
        /// </summary>
        public static Boolean AmcExpired(ref string subType)
        {
            try
            {
                // The rkldata.dbf record is tried first. ParseDongleInfo yields null when the file
                // is missing, cannot be decrypted, lacks _EXPDT or has an expiry before now, which
                // sends control to the rkddata.dbf fallback.
                DongleInfo di = ParseDongleInfo(MR_GetSetDongleInfo(Path.Combine(MInstallDataHolder.selected_path,"sdata","rkldata.dbf"),"G",""));
                // The fallback text has every space and single quote removed before parsing, so
                // keys and values in that file are read without them.
                if (di == null)
                    di = ParseDongleInfo(MR_GetSetDongleInfo(Path.Combine(MInstallDataHolder.selected_path, "sdata", "rkddata.dbf"), "G","").Replace(" ","").Replace("'","") );
                   
                if (di != null && !string.IsNullOrWhiteSpace(di.CustomerID.Trim()))
                {
                    Boolean _error = true, isexpired=false;

                    // The product group is always passed as "1" rather than the parsed
                    // ProductGroupID. BuildDate is sent as yyyyMMdd text, or as an empty string
                    // when it was missing.
                    DateTime? amc_expiry = GetExpiry(di.CustomerID.Trim(),"1",DTOS(di.BuildDate), ref _error, ref isexpired, ref subType,di.ExtraInfo);
                  
                    if (!_error && amc_expiry != null && !isexpired)
                        return false;
                }

            }
            catch
            {

            }

            return true;

            

        }


        /// <summary>
        /// Refreshes the helper DLL with CheckSubDLL, then calls its MRSUB.CheckAMCNewV3 and reads
        /// the result as an object array of expiry date, expired flag, error flag and sub type, in
        /// that order. If the DLL cannot be obtained, returns null, or returns a null first
        /// element, the method returns null and leaves the other outputs untouched except _error. A
        /// cast or conversion failure sets _error to true and returns whatever expiry had already
        /// been read.
        /// </summary>
        private static DateTime? GetExpiry(string custID, string prodGroupID, string exeDate, ref bool isExpired, ref bool _error,ref string _subType,string _extraInfo)
        {
            DateTime? _expiry = null;
            // Reset first, so an unavailable DLL reports no error rather than the caller's initial
            // value.
            _error = false;
            
            try
            {
                if (Handler.Win32Handler.CheckSubDLL())
                {
                    RuntimeDLL DLLobj = new RuntimeDLL(Path.Combine(MInstallDataHolder.tmp_path, "AxMRDLLSUB.dll"));
                    object obj = DLLobj.CallDLLMethod("MRSUB", "CheckAMCNewV3",
                                   custID, prodGroupID, exeDate, "1", "0", "Y",_extraInfo);

                    if (obj != null)
                    {
                        // The cast throws if the DLL returns anything other than an object array,
                        // and fewer than four elements throws on indexing; both land in the catch
                        // below.
                        object[] oarr = (object[])obj;
                        if (oarr[0] != null)
                        {
                            _expiry = Convert.ToDateTime(oarr[0]);
                            isExpired = Convert.ToBoolean(oarr[1]);
                            _error = Convert.ToBoolean(oarr[2]);

                            _subType = Convert.ToString(oarr[3]);
                        }
                    }
                }
            }
            catch
            {
                _error = true;
            }
            return _expiry;
        }

        /// <summary>
        /// Flag G, in any letter case, reads the whole file and returns it decrypted. Flag S
        /// encrypts _fdata, writes it over the file and returns an empty string. Any other flag, a
        /// missing file in G mode, or any exception also returns an empty string, so callers cannot
        /// tell a missing file from a failed decryption.
        /// </summary>
        private static  string MR_GetSetDongleInfo(string _flPath, string _flag, string _fdata)
        {

            try
            {
                if (_flag.ToUpper() == "G" && File.Exists(_flPath))
                {
                    return MInstall.Handler.InstallHandler.Decrypt(File.ReadAllText(_flPath), "<DONGLE-KEY-16B>");
                }
                else if (_flag.ToUpper() == "S")
                {
                    File.WriteAllText(_flPath, MInstall.Handler.InstallHandler.Encrypt(_fdata, "<DONGLE-KEY-16B>"));
                    return "";
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                return "";
            }

        }

        /// <summary>
        /// Splits the text into records on "@@~@@" and each record on "=". Only records with
        /// exactly one "=" are kept, so a value that itself contains "=" is dropped. Unknown keys
        /// are ignored and a repeated key keeps its last value. _EXPDT is not stored; it only
        /// decides whether the record is returned at all.
        /// </summary>
        private static DongleInfo ParseDongleInfo(string _dData)
        {
            DongleInfo _di = new DongleInfo();

            try
            {
                // For "_CUSTID=A1@@~@@_EXPDT=yyyyMMdd" the records are "_CUSTID=A1" and the _EXPDT
                // entry, giving CustomerID "A1" and an expiry date to check below.
                string[] arrStr1 = _dData.Split(new string[] { "@@~@@" }, StringSplitOptions.None);
                DateTime? _expdt = null;
                for (int i = 0; i < arrStr1.Length; i++)
                {
                    string[] arrStr2 = arrStr1[i].Split(new string[] { "=" },

                                                    StringSplitOptions.None);

                    if (arrStr2.Length == 2)
                    {
                        switch (arrStr2[0])
                        {
                            case "_CUSTID":
                                _di.CustomerID = arrStr2[1];
                                break;
                            case "_EXEDT":
                                _di.BuildDate = STOD(arrStr2[1]);
                                break;
                            case "_PRDGRP":
                                _di.ProductGroupID = arrStr2[1];
                                break;
                            case "_AMCEXP":
                                _di.AMCExpiryDate = STOD(arrStr2[1]);
                                break;
                            case "_EXPDT":
                                _expdt = STOD(arrStr2[1]);
                                break;
                            case "_CEXINFO":
                                _di.ExtraInfo = arrStr2[1];
                                break;
                        }
                    }
                }


                // Empty input, such as the empty string returned for a missing file, produces one
                // record with no "=", so _expdt stays null and the result is null.
                if (_expdt == null)
                {
                    _di = null;
                }
                else if (_expdt < DateTime.Now)
                {
                    _di = null;
                }
            }
            catch
            {
                // An impossible date such as day 31 in a 30-day month makes STOD throw, and that
                // is caught here as a null result.
                _di = null;
            }
            return _di;
        }

        /// <summary>
        /// Parses exactly eight characters as yyyyMMdd. Any other length, a non-numeric part, or a
        /// zero year, month or day returns null. Digits that parse but do not form a real date,
        /// such as month 13, throw from the DateTime constructor instead.
        /// </summary>
        private static DateTime? STOD(string date)
        {
            int _year = 0, _month = 0, _day = 0;

            if (date.Length == 8)
            {
                int.TryParse(date.Substring(0, 4), out _year);
                int.TryParse(date.Substring(4, 2), out _month);
                int.TryParse(date.Substring(6, 2), out _day);
            }

            if (_year != 0 && _month != 0 && _day != 0)
            {
                return new DateTime(_year, _month, _day);
            }
            return null;
        }

        /// <summary>
        /// Formats a date as yyyyMMdd for the helper DLL, padding month and day to two digits so
        /// the third day becomes "03"; the year is not padded. Null gives an empty string.
        /// </summary>
        private static string DTOS(DateTime? date)
        {
            if (date == null)
            {
                return "";
            }

            int year = date.Value.Year;
            string month = date.Value.Month.ToString().PadLeft(2,'0');
            string day = date.Value.Day.ToString().PadLeft(2, '0'); ;

            return year.ToString() + month + day;
        }
        #endregion



        /// <summary>
        /// Maps a fixed keyword to a folder path and returns an empty string for any other keyword.
        /// "temp" resolves to the roaming application-data folder and "win" to the windir variable.
        /// "regasm" scans the subfolders of the 32-bit .NET Framework directory in the order
        /// GetDirectories lists them. It returns the full path of the first regasm.exe found by
        /// case-insensitive name, or an empty string if there is none.
        /// </summary>
        public static string GetDir(string dirName)
        {
            string ret="";

            switch (dirName)
            {
                case "temp":
                    ret = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    break;
                case "system":
                    ret = Environment.GetFolderPath(Environment.SpecialFolder.System);
                    break;
                case "desktop":
                    ret = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    break;
                case "win":
                    ret = Environment.GetEnvironmentVariable("windir");
                    break;
                case "cf":
                    ret = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                    break;
                case "regasm":
                    DirectoryInfo dir = new DirectoryInfo(Environment.GetEnvironmentVariable("windir") + @"\Microsoft.NET\Framework");
                    if (dir.Exists)
                    {
                        DirectoryInfo[] dirs = dir.GetDirectories();

                        for (int i = 0; i < dirs.Length; i++)
                        {
                            FileInfo[] fobj = dirs[i].GetFiles();

                            for (int j = 0; j < fobj.Length; j++)
                            {
                                if (fobj[j].Name.ToLower() == "regasm.exe")
                                {
                                    ret = fobj[j].FullName;
                                    break;
                                }
                            }
                            // The break above only leaves the file loop; this check stops the
                            // folder scan once a match is set.
                            if (ret != "")
                                break;
                        }
                    }
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Creates shortcutName.lnk on the desktop through the WScript.Shell COM object using
        /// late-bound reflection calls. targetPath is joined to file names by plain concatenation,
        /// so it must end with a path separator. The icon comes from targetPath plus iconName when
        /// that file exists, otherwise from the target executable itself.
        /// </summary>
        public static void MakeShortcut(string shortcutName, string targetPath, string iconName, string targetName)
        {
            if (!File.Exists(targetPath + iconName))
                iconName = targetName;

            // GetTypeFromProgID returns null when WScript.Shell is not registered, and
            // CreateInstance then throws to the caller.
            Type t = Type.GetTypeFromProgID("WScript.Shell");
            object o = Activator.CreateInstance(t);

            object oShortcut = t.InvokeMember("CreateShortcut",
                                                System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                                                null,
                                                o,
                                                new object[] { Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + shortcutName + ".lnk" });


            Type tShortcut = oShortcut.GetType();


            tShortcut.InvokeMember("WindowStyle", System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, oShortcut, new object[] { 4 });

            tShortcut.InvokeMember("IconLocation", System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, oShortcut, new object[] { targetPath + iconName });

            tShortcut.InvokeMember("WorkingDirectory", System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, oShortcut, new object[] { targetPath });

            tShortcut.InvokeMember("TargetPath", System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, oShortcut, new object[] { targetPath + targetName });

            // Nothing is written to disk until Save is invoked, so all properties must be set
            // before this call.
            tShortcut.InvokeMember("Save", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, oShortcut, null);

            o = null;
        }

        /// <summary>
        /// Writes the embedded rc archive and mfontsetup9030.exe into tmp_path, unpacks every entry
        /// of the archive into that same folder with DotNetZip, then deletes the archive. Write or
        /// extraction failures are not caught here and reach the caller.
        /// </summary>
        public static void ExtractResources()
        {
            File.WriteAllBytes(MInstallDataHolder.tmp_path + @"\rc.zip", Resources.rc);
            File.WriteAllBytes(MInstallDataHolder.tmp_path + @"\mfontsetup9030.exe", Resources.mfontsetup9030);

            if (File.Exists(MInstallDataHolder.tmp_path + @"\rc.zip"))
            {
                using (ZipFile _zip = new ZipFile(MInstallDataHolder.tmp_path + @"\rc.zip"))
                {
                    _zip.ExtractAll(MInstallDataHolder.tmp_path);
                }

                File.Delete(MInstallDataHolder.tmp_path + @"\rc.zip");
            }
        }

        /// <summary>
        /// Copies install.ini values from tmp_path into MInstallDataHolder one wizard page section
        /// at a time, then deletes the file. A missing key reads as an empty string. That leaves
        /// most fields empty rather than failing, except for the W4 lists below.
        /// </summary>
        public static void ReadConfiguration()
        {
            IniFile ini = new IniFile(MInstallDataHolder.tmp_path + @"\install.ini");

            MInstallDataHolder.icon_name = ini.IniReadValue("Product", "ShortcutIcon");
            MInstallDataHolder.target_lanname = ini.IniReadValue("Product", "TargetLanExe");
            MInstallDataHolder.prod_name = ini.IniReadValue("Product", "PName");

            //W1 - heading
            MInstallDataHolder.w1_heading = ini.IniReadValue("W1", "Heading");
            MInstallDataHolder.w1_img = ini.IniReadValue("W1", "BImage");

            //W2 - Eula
            MInstallDataHolder.w2_eula = ini.IniReadValue("W2", "Eula");
            MInstallDataHolder.w2_img = ini.IniReadValue("W2", "BImage");

            //W3 - Path
            MInstallDataHolder.w3_targetpath = ini.IniReadValue("W3", "TargetPath");
            MInstallDataHolder.w3_shortcut = ini.IniReadValue("W3", "Shortcut");
            MInstallDataHolder.w3_img = ini.IniReadValue("W3", "BImage");

            //W4 - copty type and verion
            String copys = ini.IniReadValue("W4", "Copy");

            // Copy holds entries separated by "~R~", and each is split on "~C~" into the two
            // CopyType arguments; "A~C~Full~R~B~C~Lite" gives ("A","Full") and ("B","Lite"). An
            // entry without "~C~" throws IndexOutOfRangeException when element 1 is read. So does
            // an absent key, which splits into one empty entry.
            string[] arrCopy = copys.Split(new string[] { "~R~" }, StringSplitOptions.None);
            MInstallDataHolder.w4_copy = new CopyType[arrCopy.Length];

            for (int i = 0; i < arrCopy.Length; i++)
            {
                MInstallDataHolder.w4_copy[i] = new CopyType(arrCopy[i].Split(new string[] { "~C~" }, StringSplitOptions.None)[0], arrCopy[i].Split(new string[] { "~C~" }, StringSplitOptions.None)[1]);
            }

            String insts = ini.IniReadValue("W4", "Inst");

            string[] arrInst = insts.Split(new string[] { "~R~" }, StringSplitOptions.None);
            MInstallDataHolder.w4_inst = new InstType[arrInst.Length];

            for (int i = 0; i < arrInst.Length; i++)
            {
                MInstallDataHolder.w4_inst[i] = new InstType(arrInst[i].Split(new string[] { "~C~" }, StringSplitOptions.None)[0], arrInst[i].Split(new string[] { "~C~" }, StringSplitOptions.None)[1]);
            }

            if (ini.IniReadValue("W4", "copyEnable").ToLower() == "false")
                MInstallDataHolder.w4copy_enable = false;

            MInstallDataHolder.w4allowedcls = ini.IniReadValue("W4", "AllowCls");

            MInstallDataHolder.w4_img = ini.IniReadValue("W4", "BImage");

            //W5 - progress
            MInstallDataHolder.w5_img = ini.IniReadValue("W5", "BImage");
            MInstallDataHolder.w5_img1 = ini.IniReadValue("W5", "BImage1");

            //W6 - completion
            MInstallDataHolder.w6_img = ini.IniReadValue("W6", "BImage");

            String states = ini.IniReadValue("W6", "Type");

            // An absent Type key still yields a one-element array holding an empty string, not an
            // empty array.
            string[] arrState = states.Split(new string[] { "~R~" }, StringSplitOptions.None);
            MInstallDataHolder.w6_type = new string[arrState.Length];

            for (int i = 0; i < arrState.Length; i++)
            {
                MInstallDataHolder.w6_type[i] = arrState[i];
            }

            states = ini.IniReadValue("W6", "State");

            arrState = states.Split(new string[] { "~R~" }, StringSplitOptions.None);
            MInstallDataHolder.w6_state = new string[arrState.Length];

            for (int i = 0; i < arrState.Length; i++)
            {
                MInstallDataHolder.w6_state[i] = arrState[i];
            }

            //Extra sections

            MInstallDataHolder.fonts = ini.GetKeys("Fonts");
            MInstallDataHolder.regsvr = ini.GetKeys("Regsvr");
            MInstallDataHolder.regasm = ini.GetKeys("Regasm");
            MInstallDataHolder.zip = ini.GetKeys("Zip");
            MInstallDataHolder.other = ini.GetKeys("Other");

            //Reinstall section
            MInstallDataHolder.rdir = ini.IniReadValue("Reinstall", "Dir");
            MInstallDataHolder.rexe = ini.IniReadValue("Reinstall", "Exe");
            MInstallDataHolder.rinstinfofile = ini.IniReadValue("Reinstall", "InstInfoFile");
            // Splitting on commas keeps surrounding spaces, and an absent key gives a single empty
            // entry.
            MInstallDataHolder.rfiles = ini.IniReadValue("Reinstall", "Files").Split(',');

            // Deleting the file means ReadConfiguration can succeed only once for each extraction
            // of install.ini.
            if (File.Exists(MInstallDataHolder.tmp_path + @"\install.ini"))
                File.Delete(MInstallDataHolder.tmp_path + @"\install.ini");
        }

    }
}
