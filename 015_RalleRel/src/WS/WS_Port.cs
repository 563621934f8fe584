/*
 * Holds the constructor and connection settings of WS. The setters ignore empty values, and the
 * defaults are COM1, 9600 baud and 8 data bits.
 */
using System.ComponentModel;
using RalleRel.Classes;

namespace RalleRel.WS
{
	public partial class WS
	{
		public WS()
		{
			InitializeComponent();
			this.qkey = global::System.Guid.NewGuid().ToString();
			this.rkq = Globalclass.rkEncrypt(this.qkey, Globalclass.enKey);
		}

		[Description("Get or set the port for communication, including but not limited to all available COM ports.")]
		public string PortName
		{
			get
			{
				return this.portName;
			}
			set
			{
				// Whitespace-only names are ignored, and null throws from Trim.
				if (value.Trim() != string.Empty)
				{
					this.portName = value;
				}
			}
		}

		[Description("Get or sets the serial baud rate.")]
		public int BaudRate
		{
			get
			{
				return this.baudRate;
			}
			set
			{
				// Zero is ignored, but negative values are stored and fail only at Open.
				if (value != 0)
				{
					this.baudRate = value;
				}
			}
		}

		[Description("Get or sets the standard length of data bits per byte.")]
		public int DataBits
		{
			get
			{
				return this.dataBits;
			}
			set
			{
				// Zero is ignored; other values are checked by SerialPort only when Open applies
				// them.
				if (value != 0)
				{
					this.dataBits = value;
				}
			}
		}

		private string lError = "";

		private string isAuth = "";

		private string portName = "COM1";

		private int baudRate = 9600;

		private int dataBits = 8;
	}
}
