/*
 * Shared installer state lives in static fields with no instance members, so every screen and
 * handler reads and writes the same values directly. RegistrationHandler.ReadConfiguration fills
 * the w1_ to w6_ fields, the product fields, the section arrays and the reinstall fields from
 * install.ini. tmp_path and selected_path locate the extracted resources and the folder that
 * AmcExpired inspects.
 */
using System;
using System.IO;


using MInstall.Models;
using MInstall.Handler;

namespace MInstall.Handler
{
    public class MInstallDataHolder
    {
        /// <summary>
        /// AmcExpired looks for its encrypted data files in the sdata subfolder of this path.
        /// </summary>
        public static string selected_path = "";
        public static string copy_type = "";
        public static string inst_type = "";
        public static string cls_type = "C";
        public static int inst_build = 0;
        public static string inst_state = "";
        public static string inst_business = "";

        public static string old_copy = "";
        public static string old_inst = "";

        public static Boolean Rinstall = false;
        public static string server_name = "";

        //part of complete config file.
        public static string w1_heading = "";
        public static string w1_img = "";
        public static string w2_eula = "";
        public static string w2_img = "";
        public static string w3_targetpath = "";
        public static string w3_shortcut = "";
        public static string w3_img = "";
        public static string w4_img = "";
        /// <summary>
        /// Both arrays stay null until ReadConfiguration runs; after that they hold one element per
        /// ~R~ separated entry.
        /// </summary>
        public static CopyType[] w4_copy;
        public static InstType[] w4_inst;
        /// <summary>
        /// ReadConfiguration only ever clears this flag, when copyEnable reads false in any letter
        /// case; it never sets it back to true.
        /// </summary>
        public static Boolean w4copy_enable = true;
        public static string w4allowedcls = "";
        public static string w6_img = "";
        public static string w5_img = "";
        public static string w5_img1 = "";
        public static string icon_name = "";
        public static string target_lanname = "";
        public static string bimage = "";
        public static string[] w6_state;
        public static string[] w6_type;
        /// <summary>
        /// ReadConfiguration replaces this with the PName value, which becomes empty when that key
        /// is absent.
        /// </summary>
        public static string prod_name = "miracle";

        //reinstall keys
        public static string rdir = "";
        public static string rexe = "";
        public static string rfile = "";
        public static string rinstinfofile = "";

        public static string[] fonts;
        public static string[] regsvr;
        public static string[] regasm;
        public static string[] zip;
        public static string[] other;
        public static string[] rfiles;
        public static MemoryStream bgimage;

        public static int cur_wiz = 1;

        /// <summary>
        /// Must be set before ExtractResources, ReadConfiguration, CheckSubDLL or ShowMessage run,
        /// since each builds its file paths from it.
        /// </summary>
        public static string tmp_path = "";
        public static string sys_path = "";
        public static string cf_path = "";

        public static Boolean Exit = false; 

        public static Boolean isExpired = false;
        public static Boolean isAmcChecked = false;

        public static string subType = "W";
    }
}
