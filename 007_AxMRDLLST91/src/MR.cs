/*
 * Acts as a static front end to a sub-DLL that RuntimeDLL loads lazily (rd, via CheckSubDLL),
 * which answers API, AMC and message calls. CheckSubscription and CheckDemoExpiry start
 * WriteDongleData on a new thread, which calls GetExpiry. GetExpiry then either writes an
 * AES-encrypted record to sdata\rkldata.dbf or sets the demo expiry state. AmcExpired reads that
 * record back through ParseDongleInfo and calls GetExpiry again, whose result is cached for 60
 * minutes in static fields. The licence lookups (eInvoiceLicensed, SYDERIOLicensed, PAGLicensed)
 * rely on that cache. The server date and the demo expiry are filled by background threads, and
 * their getters poll shared static fields.
 */
using AxMRDLLST91.Class;
using AxMRDLLST91.MApp;
using AxMRDLLST91.MSync;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace AxMRDLLST91
{
	public static class MR
    {
		/// <summary>
		/// Created on demand by CheckSubDLL. GetExpiry sets it back to null after each AMC call, so
		/// the next use builds a fresh instance.
		/// </summary>
		public static RuntimeDLL rd = null;

		/// <summary>
		/// rkq is the encrypted challenge handed out by RKQ, qkey is its plain GUID, and akey is
		/// the decrypted answer passed to RKA.
		/// </summary>
		private static string rkq = "";

		private static string qkey = "";

		private static string akey = "";

		/// <summary>
		/// Set only by RKA; true when the decrypted answer equals the challenge GUID.
		/// </summary>
		private static bool isAuth = false;

		/// <summary>
		/// Stored by the demo checks so that GetDemoExpiry can restart a failed check with the same
		/// arguments.
		/// </summary>
		private static string demoMiracleID = "";

		private static string demoMiracleBuildDate = "";

		/// <summary>
		/// "N" means not started, "R" running, "S" succeeded (demoExpiry set) and "E" failed;
		/// GetDemoExpiry polls it.
		/// </summary>
		private static string demoExpiryThreadStatus = "N";

		private static string demoExpiry = "";

		public static string Last_err = "";

		/// <summary>
		/// These fields are written together only after a non-error AMC result. A non-null
		/// _amcLastChecked both enables the 60-minute reuse and tells the licence lookups that data
		/// has been fetched.
		/// </summary>
		private static DateTime? _amcLastChecked = null;
		private static DateTime? _amcDate = null;
		private static bool _amcExpired = false;
		private static string _amcType = "W";
		private static string _amcExpiryFlag = "T";

		/// <summary>
		/// Either empty or the 8-character value from API "A0005". The flags keep only one fetch
		/// thread working and run UpdateDLLS once per process.
		/// </summary>
		private static string _serverDate = "";
		private static bool _serverDateThreadRunning= false;
		private static bool _dllsUpdated = false;

		/// <summary>
		/// Filled from the JSON extra info of a successful AMC call. While null, the matching
		/// licence lookup answers "Y".
		/// </summary>
		private static List<MRLOCK29> eInvLic = null;
		private static List<MRLOCK28> SyderioLic = null;
		private static List<MRLOCK48> PagLic = null;

		/// <summary>
		/// Enables TLS 1.1 and 1.2 unless the OS caption contains "7". It then creates the
		/// challenge once, so later calls return the same rkq until the process restarts.
		/// </summary>
		public static string RKQ()
		{
			try
			{
				//get the OS name
				object obj = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem").Get().Cast<ManagementObject>().Select(delegate(ManagementObject x)
				{
					return x.GetPropertyValue("Caption");
				}).FirstOrDefault<object>();

				string os = obj != null ? obj.ToString() : "Unknown";
				if (!os.Contains("7"))
				{
					// Any failure of the WMI query or of this setting is ignored, and the
					// challenge is still produced.
					ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
				}
			}
			catch { }

			if (rkq == "")
			{
				qkey = Guid.NewGuid().ToString();
				rkq = GlobalClass.rkEncrypt(qkey, GlobalClass.cAuthKey);
			}
			return rkq;
		}

		/// <summary>
		/// Decrypts the caller's answer with the same key and compares it with the GUID from RKQ;
		/// call RKQ first.
		/// </summary>
		public static void RKA(string answer)
		{
			akey = GlobalClass.rkDecrypt(answer, GlobalClass.cAuthKey);
			isAuth = (qkey == akey);
		}

		/// <summary>
		/// Returns the response body, or "ERROR=" plus the exception message, so callers must check
		/// that prefix.
		/// </summary>
		public static string OpenURL(string url)
		{
			try
			{
				using (WebClient webClient = new WebClient())
				{
					return webClient.DownloadString(url);
				}
			}
			catch (Exception ex)
			{
				return "ERROR=" + ex.Message;
			}
		}

		/// <summary>
		/// Keys shorter than 16 characters and blank text give "" without encrypting. Encrypt uses
		/// only the first 16 UTF-8 bytes of the key.
		/// </summary>
		public static string WFA_Encrypt(string textToEncr, string key)
		{
			if (textToEncr.Trim() == "" || key.Length < 16) return "";
			return Encrypt(textToEncr, key);
		}

		public static string WFA_Decrypt(string encryptedData, string key)
		{
			if (encryptedData.Trim() == "" || key.Length < 16) return "";
			return Decrypt(encryptedData, key);
		}

		/// <summary>
		/// The flag is case-insensitive: "G" decrypts an existing file and "S" overwrites the file
		/// with encrypted data. Any other flag, a missing file or an exception returns "".
		/// </summary>
		public static string MR_GetSetDongleInfo(string _flPath, string _flag, string _fdata)
		{
			try
			{
				if (_flag.ToUpper() == "G" && File.Exists(_flPath))
				{
					return Decrypt(File.ReadAllText(_flPath), GlobalClass.enkey);
				}
				if (_flag.ToUpper() == "S")
				{
					File.WriteAllText(_flPath, Encrypt(_fdata, GlobalClass.enkey));
					return "";
				}
				return "";
			}
			catch { return ""; }
		}

		/// <summary>
		/// Rejects IDs that do not parse to a positive int. Otherwise it returns at once and does
		/// the work on a new foreground thread. The array slots must match WriteDongleData's
		/// indexes, and slot 6 = "1" selects the subscription path.
		/// </summary>
		public static void CheckSubscription(string custID, string exeBuildDate, string dongleNo, string productGroupID, int dataExpiryDays, string coverno)
		{
			int x = 0;
			int.TryParse(custID, out x);
			if (x <= 0)
			{
				GlobalClass.WriteLog("Invalid CustID (AMC) : " + custID, GlobalClass.LogType.Info);
				return;
			}
			Thread thread = new Thread(WriteDongleData);
			thread.Start(new string[] { custID, exeBuildDate, dongleNo, productGroupID, dataExpiryDays.ToString(), coverno, "1", "" });
		}

		/// <summary>
		/// Same as CheckSubscription, but slot 7 carries extraInfo to GetExpiry and into the stored
		/// _CEXINFO field.
		/// </summary>
		public static void CheckSubscriptionHDD(string custID, string exeBuildDate, string dongleNo, string productGroupID, int dataExpiryDays, string coverno, string extraInfo)
		{
			int x = 0;
			int.TryParse(custID, out x);
			if (x <= 0)
			{
				GlobalClass.WriteLog("Invalid CustID (AMC) : " + custID, GlobalClass.LogType.Info);
				return;
			}
			Thread thread = new Thread(WriteDongleData);
			thread.Start(new string[] { custID, exeBuildDate, dongleNo, productGroupID, dataExpiryDays.ToString(), coverno, "1", extraInfo });
		}

		/// <summary>
		/// "A0002" is answered from the cached server date, so the first call returns "" while a
		/// thread fetches it. All other codes go to the sub-DLL, and a null result or an exception
		/// gives "" (the message goes to Last_err).
		/// </summary>
		public static string GetAPIResult(string apiCode)
		{
			if (string.IsNullOrWhiteSpace(apiCode)) return "";
			if (apiCode == "A0002")
			{
				if (string.IsNullOrWhiteSpace(_serverDate))
				{
					//Start a new thread and start Getting the date
					new Thread(GetSrvDate).Start();
				}
				return _serverDate;
			}
			try
			{
				if (CheckSubDLL())
				{
					object[] oData = new object[] { apiCode };
					object retResult = null;

					retResult = rd.CallDLLMethod("GetAPIResult", oData);

					if (retResult == null)
					{
						return "";
					}

					return Convert.ToString(retResult);
				}
			}
			catch (Exception ex)
			{
				Last_err = ex.Message;
			}
			return "";
		}

		/// <summary>
		/// Calls the sub-DLL with "A0002" directly, bypassing GetAPIResult's cache, and discards
		/// the answer; the call is made for its effect on DLL updating.
		/// </summary>
		private static void UpdateDLLS()
		{
			try
			{
				//get the serverdate - for dll updation.
				if (CheckSubDLL())
				{
					object[] oData = new object[] { "A0002" };
					object retResult = rd.CallDLLMethod("GetAPIResult", oData);
				}
			}
			catch { }
		}

		/// <summary>
		/// Runs on its own thread. It exits if DNS lookup fails or another fetch is already
		/// running. It runs UpdateDLLS only on the first call.
		/// </summary>
		private static void GetSrvDate()
		{
			if (Internet() == 0) return;

			//This is just to Avoid Simultaneous Call
			//So Once one thread is already running to get the server date
			//it will exit without running the parallel thread.
			if (_serverDateThreadRunning) return;

			if (!_dllsUpdated)
			{
				//To Update the DLL once
				_dllsUpdated = true;
				UpdateDLLS();
			}

			try
			{
				_serverDateThreadRunning = true;
				int iCount = 5;
				_serverDate = MR.GetAPIResult("A0005");
				// Accepts only an 8-character answer. Traced: one call before the loop plus six in
				// it, with five 2-second sleeps between them (about 10 seconds), before giving up
				// with "".
				while (string.IsNullOrWhiteSpace(_serverDate) || _serverDate.Length != 8)
				{
					_serverDate = MR.GetAPIResult("A0005");
					if (!string.IsNullOrWhiteSpace(_serverDate) && _serverDate.Length == 8) break;
					if (iCount == 0)
					{
						_serverDate = "";
						break;
					}
					System.Threading.Thread.Sleep(2 * 1000);
					iCount--;
				}
			}
			catch { }
			// Cleared outside the try, so the guard is released even after an exception.
			_serverDateThreadRunning = false;
		}

		/// <summary>
		/// Non-blocking: an empty date starts a fetch thread and returns "" this time.
		/// </summary>
		public static string GetServerDate()
		{
			if (string.IsNullOrWhiteSpace(_serverDate))
			{
				//Start a new thread and start Getting the date
				new Thread(GetSrvDate).Start();
			}
			return _serverDate;
		}

		/// <summary>
		/// Does nothing for non-positive IDs or without DNS reachability. Status stays unchanged in
		/// those cases, so GetDemoExpiry returns at once. Slot 6 = "2" selects the demo path with
		/// cover "0".
		/// </summary>
		public static void CheckDemoExpiry(string demoRegID, string exeBuildDate)
		{
			int x = 0;
			int.TryParse(demoRegID, out x);
			if (x <= 0) return;

			if (Internet() == 0) return;

			demoMiracleBuildDate = exeBuildDate;
			demoMiracleID = demoRegID;
			demoExpiryThreadStatus = "R";

			Thread thread = new Thread(WriteDongleData);
			thread.Start(new string[] { demoRegID, exeBuildDate, "", "", "", "0", "2", "" });
		}

		/// <summary>
		/// Re-runs the check when it never started or failed. It then waits in 2-second steps, up
		/// to 10 times (about 20 seconds), while the status is "R". It returns whatever demoExpiry
		/// holds, which may be empty.
		/// </summary>
		public static string GetDemoExpiry()
		{
			int iCount = 10;
			if (demoExpiryThreadStatus == "N" || demoExpiryThreadStatus == "E")
			{
				//Try to call Demo Expiry Again.
				MR.CheckDemoExpiry(demoMiracleID, demoMiracleBuildDate);
			}
			while (demoExpiryThreadStatus != "S")
			{
				if (demoExpiryThreadStatus == "N" || demoExpiryThreadStatus == "E" || iCount <= 0) break;
				System.Threading.Thread.Sleep(2 * 1000);
				iCount--;
			}
			return demoExpiry;
		}

		#region SignalR CheckDemoExpiry

		/// <summary>
		/// Sets no guard on the ID. Dashes are removed from the reply to match DTOS's yyyyMMdd
		/// form. An empty or "ERROR" reply leaves the status at "R", so GetDemoExpiry waits its
		/// full time.
		/// </summary>
		public static void CheckDemoExpirySignalR(string demoRegID, string exeBuildDate)
		{
			demoMiracleBuildDate = exeBuildDate;
			demoMiracleID = demoRegID;
			demoExpiryThreadStatus = "R";			
			new Thread(() =>
			{
				try
				{
					Class.SignalRHandler demoSignalR = new Class.SignalRHandler("demoexpirymonitor");
					string serverExpiryDate = demoSignalR.RequestData(demoRegID, 60);
					if (!string.IsNullOrWhiteSpace(serverExpiryDate) && !serverExpiryDate.StartsWith("ERROR"))
					{
						demoExpiry = serverExpiryDate.Replace("-", "");
						demoExpiryThreadStatus = "S";
					}
				}
				catch
				{
					demoExpiryThreadStatus = "E";
				}
			}).Start();
		}

		#endregion

		/// <summary>
		/// Returns 0, with Last_err set, for a blank module ID, a null DLL result or an exception.
		/// A result that cannot be converted to an int also lands in the catch.
		/// </summary>
		public static int GetTnCVersion(string moduleID)
		{
			if (string.IsNullOrWhiteSpace(moduleID))
			{
				Last_err = "Parameter is missing.";
				return 0;
			}
			try
			{
				if (CheckSubDLL())
				{
					object[] oData = new object[] { moduleID };
					object retResult = null;

					retResult = rd.CallDLLMethod("GetTnCVersion", oData);

					if (retResult == null)
					{
						Last_err = "Terms and Condition version is not found.";
						return 0;
					}

					return Convert.ToInt32(retResult);
				}
			}
			catch (Exception ex)
			{
				Last_err = ex.Message;
			}
			return 0;
		}

		/// <summary>
		/// The parameter array holds, in slots 0 to 7: customer ID, build date, device number,
		/// product group, data expiry days, cover number, mode ("1" subscription, "2" demo) and
		/// extra info.
		/// </summary>
		public static void WriteDongleData(object _params)
		{
			string[] _prms = (string[])_params;
			try
			{
				if (Internet() == 0) return;
				int iExpDays = 0;
				// Unparsable days become 0, which makes _EXPDT today, so ParseDongleInfo rejects
				// the record from the next moment on.
				int.TryParse(_prms[4], out iExpDays);
				bool _isExpired = true;
				bool _error = false;
				string _subType = "W";

				string _coverNo = _prms[5];
				DateTime? aDate = GetExpiry(_prms[0], _prms[3], _prms[1], ref _isExpired, ref _error, ref _subType, _prms[6], _coverNo, _prms[7]);

				// A null date writes nothing. On the demo path it also leaves the status at "R".
				if (aDate != null)
				{
					if (_prms[6] == "1")
					{
						//Canvas HDD Data
						string newDData = "_CUSTID='" + _prms[0] +
							"'@@~@@_EXEDT='" + _prms[1] +
							"'@@~@@_DEVICENO='" + _prms[2] +
							"'@@~@@_PRDGRP='" + _prms[3] +
							"'@@~@@_AMCEXP='" + DTOS(aDate) +
							"'@@~@@_EXPDT='" + DTOS(DateTime.Now.AddDays(iExpDays)) +
							"'@@~@@_COVERNO='" + _prms[5] + "'@@~@@_AMCEXPFLAG='" + _amcExpiryFlag + "'@@~@@_CEXINFO='" + _prms[7] + "'";
						MR_GetSetDongleInfo(Path.Combine(Application.StartupPath, "sdata", "rkldata.dbf"), "S", newDData);
					}
					else
					{
						demoExpiry = DTOS(aDate);
						demoExpiryThreadStatus = "S";
					}
				}
			}
			catch (Exception ex)
			{
				Last_err = ex.Message;
				// Only the demo path records failure in its status; subscription failures leave
				// just Last_err.
				if (_prms[6] == "2")
				{
					demoExpiryThreadStatus = "E";
				}
			}
		}

		/// <summary>
		/// Formats as yyyyMMdd with month and day padded to two digits; for example, month 3 and
		/// day 7 become "03" and "07". A null date gives "".
		/// </summary>
		private static string DTOS(DateTime? date)
		{
			if (date == null) return "";
			return date.Value.Year.ToString() + date.Value.Month.ToString().PadLeft(2, '0') + date.Value.Day.ToString().PadLeft(2, '0');
		}

		/// <summary>
		/// The cache is not keyed by customer or module, so any call within 60 minutes of a
		/// successful one returns the saved values with _error false.
		/// </summary>
		public static DateTime? GetExpiry(string custID, string prodGroupID, string exeDate, ref bool isExpired, ref bool _error, ref string _subType, string _module = "1", string _mainCoverNo = "0", string _extraInfo = "")
		{
			if (_amcLastChecked != null && DateTime.Now.Subtract(_amcLastChecked.Value).TotalMinutes < 60)
			{
				//Avoid frequent AMC API call, for every 60 minutes use saved value...
				isExpired = _amcExpired;
				_error = false;
				_subType = _amcType;
				return _amcDate;
			}
			DateTime? dt = null;
			// Starts as an error, so every path that does not get a usable DLL answer reports one.
			_error = true;
			try
			{
				if(CheckSubDLL())
				{
					object[] oData = new object[] { custID, prodGroupID, exeDate, _module, _mainCoverNo, "Y", _extraInfo };
					// The DLL returns an object array: [0] date, [1] expired flag, [2] error flag,
					// [3] subscription type, [4] extra-info JSON and [5] expiry flag.
					object retResult = rd.CallDLLMethod("CheckAMCNewV3", oData);
                    rd = null;
					if (retResult != null)
					{
						object[] amc = (object[])retResult;
						if (amc[0] != null)
						{
							dt = Convert.ToDateTime(amc[0]);
							isExpired = Convert.ToBoolean(amc[1]);
							_error = Convert.ToBoolean(amc[2]);
							_subType = Convert.ToString(amc[3]);
							string extraInfo = Convert.ToString(amc[4]);

							// Only error-free results update the cache and the licence lists.
							// Error results are returned but not saved.
							if (!_error)
								//Save and Restore last checked AMC values...
							{
								if (!string.IsNullOrWhiteSpace(extraInfo))
								{
									GlobalClass.WriteLog("Extra Lic. : " + extraInfo, GlobalClass.LogType.Info);
									OTHER_REGISTRATION eInv = JsonConvert.DeserializeObject<OTHER_REGISTRATION>(extraInfo);
									eInvLic = eInv.eInvoiceRegistration;
									SyderioLic = eInv.syderioRegistration;
									PagLic = eInv.pagRegistration;
								}

								_amcExpired = isExpired;
								_amcType = _subType;
								_amcDate = dt;
								_amcExpiryFlag = Convert.ToString(amc[5]);
								_amcLastChecked = DateTime.Now;
							}
							
						}
					}
				}
			}
			catch (Exception ex)
			{
				GlobalClass.WriteLog(ex);
				Last_err = ex.Message;
				_error = true;
			}
			return dt;
		}

		/// <summary>
		/// Triggers one AmcExpired call if nothing is cached. It then answers "Y" when no e-invoice
		/// list was loaded, the matching record's IS_EXPIRED value, or "E" when no record matches
		/// both custID and GSTIN.
		/// </summary>
		public static string eInvoiceLicensed(int custID, string GSTIN)
		{
			int iAttempt = 5;
			while(_amcLastChecked == null)
			{
				AmcExpired(); //This will calls GetExpiry which fetches the licence.
				if (iAttempt == 5) break;
				iAttempt++;
			}
			string retLic = "Y";
			if(eInvLic != null)
			{
				MRLOCK29 rt = eInvLic.Where(r => r.K29F02 == custID && r.K29F03 == GSTIN).FirstOrDefault();
				if (rt != null)
				{
					retLic = rt.IS_EXPIRED;
				}
				else
				{
					retLic = "E"; //Error Determining Licence.
				}
			}
			return retLic;
		}

		/// <summary>
		/// Makes up to five AmcExpired attempts until a result is cached, then answers with the
		/// same "Y" / IS_EXPIRED / "E" rules as eInvoiceLicensed.
		/// </summary>
		public static string SYDERIOLicensed(int custID, string GSTIN)
		{
			int iAttempt = 5;
			while (_amcLastChecked == null)
			{
				if (iAttempt == 0) break;
				AmcExpired(); //This will calls GetExpiry which fetches the licence.
				iAttempt--;
			}
			string retLic = "Y";
			if (SyderioLic != null)
			{
				MRLOCK28 rt = SyderioLic.Where(r => r.K28F02 == custID && r.K28F03 == GSTIN).FirstOrDefault();
				if (rt != null)
				{
					retLic = rt.IS_EXPIRED;
				}
				else
				{
					retLic = "E"; //Error Determining Licence.
				}
			}
			return retLic;
		}

		/// <summary>
		/// Makes up to five AmcExpired attempts. A record for custID whose K48F06 contains apiCode
		/// gives "N", no match gives "E", and a missing list gives "Y".
		/// </summary>
		public static string PAGLicensed(int custID, string apiCode)
		{
			int iAttempt = 5;
			while (_amcLastChecked == null)
			{
				if (iAttempt == 0) break;
				AmcExpired(); //This will calls GetExpiry which fetches the licence.
				iAttempt--;
			}
			string retLic = "Y";
			if (PagLic != null)
			{
				MRLOCK48 rt = PagLic.Where(r => r.K48F02 == custID && r.K48F06.Contains(apiCode)).FirstOrDefault();
				if (rt != null)
				{
					retLic = "N";
				}
				else
				{
					retLic = "E"; //Error Determining Licence.
				}
			}
			return retLic;
		}

		public static AMCParams AmcExpired()
		{
			return AmcExpired("1"); //Do not call a method with default param - issue with DLL
		}

		/// <summary>
		/// Reads rkldata.dbf, then falls back to rkddata.dbf; a missing, undecryptable or expired
		/// record yields null. The stored customer ID, build date, cover number and extra info feed
		/// GetExpiry with product group "1".
		/// </summary>
		public static AMCParams AmcExpired(string moduleID = "1")
		{
			AMCParams retParams = new AMCParams();
			try
			{
				DongleInfo ddata = ParseDongleInfo(MR_GetSetDongleInfo(Path.Combine(Application.StartupPath, "sdata", "rkldata.dbf"), "G", ""));
				if (ddata == null)
				{
					//Check AMC validity in HDD Miracle
					ddata = ParseDongleInfo(MR_GetSetDongleInfo(Path.Combine(Application.StartupPath, "sdata", "rkddata.dbf"), "G", ""));
				}
				if (ddata != null && !string.IsNullOrWhiteSpace(ddata.CustomerID.Trim()))
				{
					retParams.AMCExpiryDate = GetExpiry(ddata.CustomerID.Trim(), "1", DTOS(ddata.BuildDate),
													   ref retParams.IsAMCExpired, ref retParams.IsError, ref retParams.AMCType, moduleID, ddata.CoverNumber, ddata.ExtraInfo);
				}
				else
				{
					retParams.IsError = true;
				}
				ddata = null;
			}
			catch (Exception ex)
			{
				GlobalClass.WriteLog(ex);
				retParams.IsError = true;
				retParams.Error = ex.Message;
			}
			return retParams;
		}

		/// <summary>
		/// Strips every space and quote before splitting, so stored values cannot contain them. A
		/// pair whose value contains "=" splits into more than two parts and is ignored. Keys not
		/// listed here are skipped.
		/// </summary>
		private static DongleInfo ParseDongleInfo(string _dData)
		{
			_dData = _dData.Replace(" ", "").Replace("'", "");
			DongleInfo dInfo = new DongleInfo();
			try
			{
				string[] _dFields = _dData.Split(new string[] { "@@~@@" }, StringSplitOptions.None);
				DateTime? ExpiryDate = null;
				for (int i = 0; i < _dFields.Length; i++)
				{
					string[] _dField = _dFields[i].Split(new string[] { "=" }, StringSplitOptions.None);
					if (_dField.Length == 2)
					{
						switch (_dField[0])
						{
							case "_CUSTID":
								dInfo.CustomerID = _dField[1];
								break;
							case "_EXEDT":
								dInfo.BuildDate = STOD(_dField[1]);
								break;
							case "_PRDGRP":
								dInfo.ProductGroupID = _dField[1];
								break;
							case "_AMCEXP":
								dInfo.AMCExpiryDate = STOD(_dField[1]);
								break;
							case "_EXPDT":
								ExpiryDate = STOD(_dField[1]);
								break;
							case "_COVERNO":
								dInfo.CoverNumber = _dField[1];
								break;
							case "_CEXINFO":
								//Extra Extra Info (If any)
								dInfo.ExtraInfo = _dField[1];
								break;
						}
					}
				}
				//If the Value does not exist, then _dData is empty
				if (ExpiryDate == null)
				{
					dInfo = null;
				}
				else if (ExpiryDate < DateTime.Now)
				{
					dInfo = null;
				}
			}
			catch (Exception ex)
			{
				Last_err = ex.Message;
			}
			//If CoverNo not available, then set it to 0
			if (dInfo != null && string.IsNullOrWhiteSpace(dInfo.CoverNumber)) dInfo.CoverNumber = "0"; 
			return dInfo;
		}

		/// <summary>
		/// Expects exactly 8 characters as yyyyMMdd. Any other length, or a year, month or day that
		/// parses to 0, returns null.
		/// </summary>
		private static DateTime? STOD(string date)
		{
			int year = 0;
			int month = 0;
			int day = 0;
			if (date.Length == 8)
			{
				int.TryParse(date.Substring(0, 4), out year);
				int.TryParse(date.Substring(4, 2), out month);
				int.TryParse(date.Substring(6, 2), out day);
			}
			if (year != 0 && month != 0 && day != 0)
			{
				return new DateTime(year, month, day);
			}
			return null;
		}

		//To internet connection is available or not
		public static int Internet()
		{
			try
			{
				Dns.GetHostEntry(File.Exists("GETURLTEST.txt") ? new Uri(File.ReadAllText("GETURLTEST.txt").Trim()).Host : "www.google.com");
				return 1;
			}
			catch { return 0; }
		}

		/// <summary>
		/// Keys are case-insensitive, booleans come back as "1" or "0", and unknown keys, a null
		/// setup or exceptions give "".
		/// </summary>
		public static string GetMSyncSoftSetup(string setupKey)
		{
			try
			{
				SyncConfigHandler sh = new SyncConfigHandler();
				DSyncRegistration setup = sh.GetDSConfiguration(Path.Combine(Application.StartupPath, "sdata"));
				if (setup == null) return "";
				switch (setupKey.ToLower())
				{
					case "issync":
						return setup.IsSync_SoftwareSetup ? "1" : "0";
					case "customerid":
						return setup.CustomerID;
					case "nodeid":
						return setup.NodeID.ToString();
					case "syncserver":
						return setup.SyncServer;
					case "syncinterval":
						return setup.SyncInterval.ToString();
					default:
						return "";
				}
			}
			catch (Exception ex)
			{
				GlobalClass.WriteLog(ex);
				return "";
			}
		}
         
        /// <summary>
        /// This is to be used only from WFA and WSA only. For desktop, use the above MSync based function.
        /// </summary>
		public static string GetSoftSetup(string setupKey)
		{
			// A missing Msync.config returns "" before SyncConfig is touched.
			string ConfigFile = Path.Combine(Application.StartupPath, "sdata", "Msync.config");
			if (!File.Exists(ConfigFile))
			{
				return "";
			}
			try
			{
				SyncConfig _syncConfig = new SyncConfig();
				_syncConfig.ReadConfig(Application.StartupPath, "", "");
				switch (setupKey.ToLower())
				{
					case "customerid":
						return _syncConfig.CustomerID;
					case "nodeid":
						return _syncConfig.NodeID;
					case "syncserver":
						return _syncConfig.SyncServer;
					case "sfile":
						return _syncConfig.SFile? "1" : "0";
					case "sweb":
						return _syncConfig.SWeb ? "1" : "0";
					case "swifi":
						return _syncConfig.SWifi ? "1" : "0";
					case "syncinterval":
						return _syncConfig.SyncInterval.ToString();
					default:
						return "";
				}
			}
			catch (Exception ex)
			{
				GlobalClass.WriteLog(ex);
				return "";
			}
		}

		/// <summary>
		/// Builds the RuntimeDLL from the application folder only when rd is null, then reports
		/// whether it is valid.
		/// </summary>
		public static bool CheckSubDLL()
		{
			if (rd == null) rd = new RuntimeDLL(Path.Combine(Application.StartupPath, "AxMRDLLSUB.dll"), "MRSUB");
			return rd.IsValid();
		}

		/// <summary>
		/// With the sub-DLL, msgID is looked up first and replaces msg when found; nothing is shown
		/// if msg is still blank. Otherwise, or on an exception, a plain MessageBox is used and
		/// MsgColor is ignored. A null result becomes OK.
		/// </summary>
		public static DialogResult ShowMessage(string msgID, MessageBoxButtons btn, MessageBoxIcon icon, Color MsgColor, string msg = "")
		{
			object retval = null;
			try
			{
				if (CheckSubDLL())
				{
					if (!string.IsNullOrWhiteSpace(msgID))
					{
						retval = rd.CallDLLMethod("GetMessageFromWeb", new object[] { msgID });

						if (retval != null)
						{
							msg = Convert.ToString(retval);
						}
					}
					if (!string.IsNullOrWhiteSpace(msg))
					{
						retval = rd.CallDLLMethod("ShowMessage", new object[] { msg, btn, icon, MsgColor });
					}
				}
				else
				{
					retval = MessageBox.Show(msg, "", btn, icon);
				}
			}
			catch
			{
				retval = MessageBox.Show(msg, "", btn, icon);
			}

			if (retval != null)
				return (DialogResult)retval;
			else
				return DialogResult.OK;
		}

		public static string Encrypt(string textToEncr, string key)
		{
			try
			{
				RijndaelManaged rijndael = new RijndaelManaged
				{
					Mode = CipherMode.CBC,
					Padding = PaddingMode.PKCS7,
					KeySize = 128,
					BlockSize = 128
				};
				// The key's UTF-8 bytes are cut or zero-padded to 16 bytes. For example, a 10-byte
				// key gets 6 trailing zeros.
				byte[] keySource = Encoding.UTF8.GetBytes(key);
				byte[] keyBytes = new byte[16];
				int keyLength = keySource.Length;
				if (keyLength > keyBytes.Length)
				{
					keyLength = keyBytes.Length;
				}
				Array.Copy(keySource, keyBytes, keyLength);
				rijndael.Key = keyBytes;
				// The key bytes double as the IV, so the same text and key always give the same
				// Base64 output.
				rijndael.IV = keyBytes;
				ICryptoTransform transform = rijndael.CreateEncryptor();
				byte[] plainBytes = Encoding.UTF8.GetBytes(textToEncr);
				return Convert.ToBase64String(transform.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
			}
			catch
			{
				return "";
			}
		}

		public static string Decrypt(string textToDecr, string key)
		{
			try
			{
				RijndaelManaged rijndael = new RijndaelManaged
				{
					Mode = CipherMode.CBC,
					Padding = PaddingMode.PKCS7,
					KeySize = 128,
					BlockSize = 128
				};
				// Bad Base64, a wrong key or a padding mismatch throws and ends in "", the same
				// value an empty plaintext decrypts to.
				byte[] encryptedBytes = Convert.FromBase64String(textToDecr);
				byte[] keySource = Encoding.UTF8.GetBytes(key);
				byte[] keyBytes = new byte[16];
				int keyLength = keySource.Length;
				if (keyLength > keyBytes.Length)
				{
					keyLength = keyBytes.Length;
				}
				Array.Copy(keySource, keyBytes, keyLength);
				rijndael.Key = keyBytes;
				rijndael.IV = keyBytes;
				byte[] plainBytes = rijndael.CreateDecryptor().TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
				return Encoding.UTF8.GetString(plainBytes);
			}
			catch
			{
				return "";
			}
		}
	}
}
