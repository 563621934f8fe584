/*
 * Opens and closes the serial connection of WS and turns incoming bytes into DataReceived events.
 * Open builds a new SerialPort from the current settings each time, so changes to PortName,
 * BaudRate or DataBits take effect only at the next Open. Failures are reported through return
 * values, and the message is kept in lError.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;

namespace RalleRel.WS
{
	public partial class WS
	{
		[Description("Get the last error message.")]
		public string LastError
		{
			get
			{
				// Holds the most recent failure message; a later success does not clear it.
				return this.lError;
			}
		}

		[Description("Open a new serial port connection.")]
		public bool Open()
		{
			if (this.isAuth != "obnolor")
			{
				this.lError = "Not Authenticated!";
				return false;
			}
			// Invalid settings surface here. For example, a BaudRate of -1 is stored by WS_Port
			// but rejected by SerialPort, so Open returns false with that message.
			try
			{
				this.sp = new SerialPort();
				this.sp.Encoding = global::System.Text.Encoding.ASCII;
				this.sp.PortName = this.portName;
				this.sp.NewLine = "/r/n";
				this.sp.DiscardNull = true;
				this.sp.Handshake = Handshake.None;
				this.sp.BaudRate = this.baudRate;
				this.sp.DataBits = this.dataBits;
				this.sp.Parity = Parity.None;
				this.sp.StopBits = StopBits.One;
				this.sp.DataReceived += this.sp_DataReceived;
				this.sp.Open();
				return true;
			}
			catch (Exception ex)
			{
				this.lError = ex.Message;
				this.sp = null;
				return false;
			}
		}

		[Description("Close the port connection.")]
		public bool Close()
		{
			bool flag;
			try
			{
				// Returns true when no port is open.
				if (this.sp != null)
				{
					this.sp.Close();
				}
				this.sp = null;
				flag = true;
			}
			catch (Exception ex)
			{
				this.lError = ex.Message;
				flag = false;
			}
			return flag;
		}

		private void sp_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			// SerialPort raises this event on a secondary thread, not the UI thread.
			try
			{
				WS.WSDataReceived wsdataReceived = this.wevent;
				if (wsdataReceived != null)
				{
					// Data is read only while someone is subscribed; otherwise it stays in the
					// port buffer. CR and LF are stripped, so "12.50 kg\r\n" arrives as "12.50
					// kg".
					string text = ((SerialPort)sender).ReadExisting();
					char[] array = new char[] { '\r' };
					wsdataReceived(text.Replace(new string(array), string.Empty).Replace("\n", string.Empty));
				}
			}
			catch (Exception ex)
			{
				this.lError = ex.Message;
			}
		}

		private SerialPort sp;
	}
}
