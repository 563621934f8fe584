/*
 * Holds the helpers that the rest of the program shares. rkEncrypt and rkDecrypt map characters by
 * their position in a key string, and MR uses them for its RKQ/RKA challenge with cAuthKey. The
 * WriteLog overloads append lines to text files, and a lock serialises writers within the process.
 * LastError keeps the most recent message that was not skipped. GetURL can send URL look-ups to a
 * base address that a local file supplies. FetchStoreFileName turns a StoreFile value into a data
 * file name.
 */
using System;
using System.IO;

namespace AxMRDLLST91
{
	public class GlobalClass
	{
		/// <summary>
		/// Only Error, Info and Debug produce a log line. MR and APIResponse messages still update
		/// LastError but write nothing.
		/// </summary>
		public enum LogType
		{
			Error,
			Info,
			Debug,
			MR,
			APIResponse
		}

		public enum StoreFile
		{
			ReportUSER,
			SalesmanUSER,
			ConsumerUSER,
			SpecificACCT,
			SpecificPROD,
			UserField,
			InvoiceType,
			ExpenseType
		}

		/// <summary>
		/// Key that MR uses with its AES Encrypt/Decrypt for the dongle data files under sdata.
		/// </summary>
		public static string enkey = "1234567890123456";

		public static string EncryKey = "1234561234567890";

		/// <summary>
		/// Key alphabet for the rkEncrypt/rkDecrypt pair used by MR.RKQ and MR.RKA.
		/// </summary>
		public static string cAuthKey = "PLACEHOLDER_AUTH_KEY";

		/// <summary>
		/// Serialises appends to the main log file. The file-path overload uses its own lock
		/// instead.
		/// </summary>
		private static object _lockObj = new object();

        private static object extraLoglockObject = new object();

        public static string LastError = "";

 		/// <summary>
 		/// Characters found in the key are shifted along the key by a random offset plus their
 		/// position. Characters not in the key are copied unchanged. The key character at the
 		/// offset is appended so that a reader can recover it.
 		/// </summary>
 		public static string rkEncrypt(string cString, string cEncrKey)
		{
			try
			{
				string str = "";
				int num;
				int num2 = cEncrKey.Length;
				int num3;
				Random random = new Random();
				// Retries until the random start index does not land on a space in the key.
				do
				{
					num = random.Next(0, num2);
					if (num > cEncrKey.Length)
					{
						num = num % num2 + 1;
					}
				}
				while (cEncrKey[num] == ' ');
				for (int i = 0; i < cString.Length; i++)
				{
					if (cEncrKey.IndexOf(cString[i]) < 0)
					{
						str += cString[i].ToString();
					}
					else
					{
						// For example, with a 16-character key, a character at key index 4, a
						// start index of 2 and a position of 1 give (4+2+1)%16 = 7, so key[7] is
						// emitted.
						num3 = (cEncrKey.IndexOf(cString[i]) + num + i) % num2;
						if (num3 < 0)
						{
							num3 = num2 - 1;
						}
						str = str + cEncrKey[num3].ToString();
					}
				}
				// This trailing character carries the start index, so the output is one character
				// longer than the input.
				str += cEncrKey[num].ToString();
				return str;
			}
			catch
			{
				// An empty key makes the indexing throw, so the method ends up here with "".
				return "";
			}
		}

		/// <summary>
		/// Reads the trailing character as the offset, then shifts each key character back by that
		/// offset plus its position plus one. Other characters are copied unchanged.
		/// </summary>
		public static string rkDecrypt(string cString, string cEncrKey)
		{
			try
			{
				string str = "";
				int num;
				int num2 = cEncrKey.Length;
				// The offset is the trailer's key index plus one. For example, a trailer at index
				// 2 gives num = 3.
				num = cEncrKey.IndexOf(cString[cString.Length - 1]) + 1;
				cString = cString.Substring(0, cString.Length - 1);
				for (int i = 0; i < cString.Length; i++)
				{
					if (cEncrKey.IndexOf(cString.Substring(i, 1)) < 0)
					{
						str += cString.Substring(i, 1);
					}
					else
					{
						int num3 = cEncrKey.IndexOf(cString[i]);
						// For example, a cipher character at index 5 at position 0 with num 3
						// gives 5-0-3-1 = 1, so key[1] is emitted.
						num3 = num3 - i - num;
						num3--;
						// Adds the key length until the index is non-negative, however far below
						// zero it fell.
						while (num3 < 0)
						{
							num3 += num2;
						}
						str = str + cEncrKey.Substring(num3, 1);
					}
				}
				return str;
			}
			catch
			{
				// Failure, for example on an empty input where there is no trailer to read,
				// returns a single space rather than "".
				return " ";
			}
		}

		public static void WriteLog(Exception ex)
		{
			if (ex == null)
			{
				return;
			}
			// Joins the message and the stack trace with " ## " and logs the result as an Error.
			WriteLog((ex.Message + " ## " + (string.IsNullOrEmpty(ex.StackTrace) ? "" : ex.StackTrace)), LogType.Error);
		}

		public static void WriteLog(string message, LogType lt)
		{
			try
			{
				// Blank messages and the literal "File Not Found." are dropped before they touch
				// LastError or the file.
				if (string.IsNullOrWhiteSpace(message) || message.Trim() == "File Not Found.") return;
				LastError = message;
				lock (_lockObj)
				{
					// The log sits in the process's current directory, which may differ from the
					// application folder.
					string cSource = Path.Combine(Environment.CurrentDirectory, "AxMRDLLST91.log");
					using (StreamWriter streamWriter = File.AppendText(cSource))
					{
						switch (lt)
						{
						case LogType.Info:
							// Each line is timestamp, tag and message, separated by tabs and
							// ending in a trailing tab.
							streamWriter.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***INFO***]", message);
							break;
						case LogType.Error:
							LastError = message;
							streamWriter.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***ERROR***]", message);
							break;
						case LogType.Debug:
							streamWriter.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***Debug***]", message);
							break;
						}
					}
				}
			}
			catch
			{
                // Cannot write log, so not doing anything
			}
		}

        /// <summary>
        /// Appends the raw message plus a newline to any file path. Errors, such as a missing
        /// folder, are swallowed.
        /// </summary>
        public static void WriteLog(string message, string filePath)
        {
            try
            {
                lock (extraLoglockObject)
                {
                    System.IO.File.AppendAllText(filePath, message + Environment.NewLine);
                }
            }
            catch
            {
                // Cannot write log, so not doing anything
            }
        }

        // GETURLTEST.txt in the working directory holds the base URL of a URL look-up service to ask
        // in place of the fixed ones (a test server on this machine).
        public static string GetURL(string url)
        {
            if (File.Exists("GETURLTEST.txt"))
            {
                // The url must contain "api/URL/". Everything from that segment onward is appended
                // to the file's trimmed contents.
                return File.ReadAllText("GETURLTEST.txt").Trim() + url.Substring(url.IndexOf("api/URL/"));
            }
            return url;
        }

        /// <summary>
        /// Every StoreFile member has a name here. A value cast from an undefined number returns
        /// "".
        /// </summary>
        public static string FetchStoreFileName(StoreFile FileType)
        {
            string sFileName = "";
            switch (FileType)
            {
                case StoreFile.ReportUSER:
                    sFileName = "OwnerUser.mir";
                    break;
                case StoreFile.SalesmanUSER:
                    sFileName = "SalesUser.mir";
                    break;
                case StoreFile.ConsumerUSER:
                    sFileName = "ConsumerUser.mir";
                    break;
                case StoreFile.SpecificACCT:
                    sFileName = "AndrAcct.Mir";
                    break;
                case StoreFile.SpecificPROD:
                    sFileName = "AndrProd.Mir";
                    break;
                case StoreFile.UserField:
                    sFileName = "MsyncUf.XML";
                    break;
                case StoreFile.ExpenseType:
                    sFileName = "RKACCM45E.Xls";
                    break;
                case StoreFile.InvoiceType:
                    sFileName = "RKACCM45I.Xls";
                    break;
            }

            return sFileName;
        }
    }
}
