/*
 * Weigh-scale ActiveX control that reads a serial port and raises DataReceived with the incoming
 * text. This part holds the event plumbing, the token handshake and COM registration. WS_Port
 * supplies the constructor and the port settings, and WS_Connection opens the port and forwards
 * data. Open refuses to run until AuthToken has been set to a value that decrypts to the GUID
 * behind QueryToken.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Runtime.InteropServices;
using RalleRel.Classes;

namespace RalleRel.WS
{
	[ComVisible(true)]
	[Guid("EEA57CCD-3E5C-42D6-8A7D-81B0306534CE")]
	[ProgId("RalleRel.WS")]
	[ComSourceInterfaces(typeof(wseventinterface))]
	[ClassInterface(ClassInterfaceType.None)]
	[Description("Weigh Scale")]
	public partial class WS : global::System.Windows.Forms.UserControl, wsinterface
	{
		/// <summary>
		/// Backing delegate for DataReceived; sp_DataReceived reads it once into a local before
		/// invoking it.
		/// </summary>
		private WS.WSDataReceived wevent;

		public event WS.WSDataReceived DataReceived
		{
			add
			{
				// Uses the same compare-and-swap retry pattern as the other controls, so
				// subscriptions racing with the serial-port thread are not lost.
				WS.WSDataReceived wsdataReceived = this.wevent;
				WS.WSDataReceived wsdataReceived2;
				do
				{
					wsdataReceived2 = wsdataReceived;
					WS.WSDataReceived value2 = (WS.WSDataReceived)global::System.Delegate.Combine(wsdataReceived2, value);
					wsdataReceived = global::System.Threading.Interlocked.CompareExchange<WS.WSDataReceived>(ref this.wevent, value2, wsdataReceived2);
				}
				while (wsdataReceived != wsdataReceived2);
			}
			remove
			{
				WS.WSDataReceived wsdataReceived = this.wevent;
				WS.WSDataReceived wsdataReceived2;
				do
				{
					wsdataReceived2 = wsdataReceived;
					WS.WSDataReceived value2 = (WS.WSDataReceived)global::System.Delegate.Remove(wsdataReceived2, value);
					wsdataReceived = global::System.Threading.Interlocked.CompareExchange<WS.WSDataReceived>(ref this.wevent, value2, wsdataReceived2);
				}
				while (wsdataReceived != wsdataReceived2);
			}
		}

		/// <summary>
		/// rkq is the encrypted form of qkey, which the constructor in WS_Port creates. The
		/// authorization flag isAuth is declared there as well.
		/// </summary>
		private string rkq = "";

		private string rka = "";

		private string qkey = "";

		private string akey = "";

		public string QueryToken
		{
			get
			{
				return this.rkq;
			}
		}

		public string AuthToken
		{
			set
			{
				// Exceptions from decryption are swallowed; Open then keeps reporting "Not
				// Authenticated!".
				try
				{
					this.rka = value;
					this.akey = Globalclass.rkDecrypt(value, Globalclass.enKey);
					if (this.qkey == this.akey)
					{
						this.isAuth = "obnolor";
					}
				}
				catch
				{
				}
			}
		}

		[ComRegisterFunction]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Register(global::System.Type t)
		{
			// Runs at COM registration. The error is printed and rethrown, so registration fails.
			try
			{
				ActiveXHelper.RegasmRegisterControl(t);
			}
			catch (global::System.Exception ex)
			{
				global::System.Console.WriteLine(ex.Message);
				throw;
			}
		}

		[ComUnregisterFunction]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Unregister(global::System.Type t)
		{
			try
			{
				ActiveXHelper.RegasmUnregisterControl(t);
			}
			catch (global::System.Exception ex)
			{
				global::System.Console.WriteLine(ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Hidden from COM; wseventinterface.DataReceived is its COM-visible counterpart.
		/// </summary>
		[ComVisible(false)]
		public delegate void WSDataReceived(string wData);
	}
}
