/*
 * Exposes named recurring timers to COM hosts as an ActiveX control, reporting each tick through
 * the TimerTicked event. The constructor creates a random query token. A host must read QueryToken
 * and set AuthToken to a value that Globalclass.rkDecrypt maps back to the same GUID string before
 * StartTimer does anything. StartTimer keeps each Windows Forms timer in the tmd dictionary keyed
 * by its id, Tm_Tick raises the event with that id, and StopTimer disposes and removes the timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RalleRel.Classes;

namespace RalleRel
{
	[ProgId("RalleRel.RKTMR")]
	[Description("Timer")]
	[ComVisible(true)]
	[Guid("95D5052B-D79F-4036-970A-2FEAE89FCEF0")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces(typeof(tmeventinterface))]
	public partial class RKTMR : UserControl, tmrinterface
	{
		/// <summary>
		/// Backing delegate for TimerTicked; it is null while nothing is subscribed.
		/// </summary>
		private RKTMR.TMChanged tpevent;

		public event RKTMR.TMChanged TimerTicked
		{
			add
			{
				// Lock-free add: if another thread changes tpevent after the read, CompareExchange
				// returns that newer value. That value differs from tmchanged2, so the loop
				// retries the combine against it.
				RKTMR.TMChanged tmchanged = this.tpevent;
				RKTMR.TMChanged tmchanged2;
				do
				{
					tmchanged2 = tmchanged;
					RKTMR.TMChanged value2 = (RKTMR.TMChanged)Delegate.Combine(tmchanged2, value);
					tmchanged = global::System.Threading.Interlocked.CompareExchange<RKTMR.TMChanged>(ref this.tpevent, value2, tmchanged2);
				}
				while (tmchanged != tmchanged2);
			}
			remove
			{
				RKTMR.TMChanged tmchanged = this.tpevent;
				RKTMR.TMChanged tmchanged2;
				do
				{
					tmchanged2 = tmchanged;
					RKTMR.TMChanged value2 = (RKTMR.TMChanged)Delegate.Remove(tmchanged2, value);
					tmchanged = global::System.Threading.Interlocked.CompareExchange<RKTMR.TMChanged>(ref this.tpevent, value2, tmchanged2);
				}
				while (tmchanged != tmchanged2);
			}
		}

		private string rkq = "";

		private string rka = "";

		private string qkey = "";

		private string akey = "";

		private string isAuth = "";

		public RKTMR()
		{
			InitializeComponent();
			this.qkey = Guid.NewGuid().ToString();
			// The GUID string stays in qkey for comparison; only its encrypted form leaves the
			// control, through QueryToken.
			this.rkq = Globalclass.rkEncrypt(this.qkey, Globalclass.enKey);
		}

		public string AuthToken
		{
			set
			{
				// Any exception from decryption is swallowed, so a malformed token leaves the
				// authorization state as it was.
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

		public string QueryToken
		{
			get
			{
				return this.rkq;
			}
		}

		public void StartTimer(string tmid, int interval)
		{
			// Calls made before authorization, and ids already in use, are silently ignored; an
			// existing timer keeps its interval.
			if (this.isAuth == "obnolor" && !this.tmd.ContainsKey(tmid))
			{
				// The interval is given in seconds, so 5 becomes 5000 ms. The Timer rejects a
				// resulting value below 1 with an exception that reaches the caller.
				Timer timer = new Timer
				{
					Tag = tmid,
					Enabled = true,
					Interval = interval * 1000
				};
				timer.Tick += this.Tm_Tick;
				this.tmd.Add(tmid, timer);
			}
		}

		private void Tm_Tick(object sender, EventArgs e)
		{
			try
			{
				if (this.tpevent != null)
				{
					// Tag holds the id from StartTimer, so subscribers learn which timer fired.
					// Exceptions thrown by handlers are discarded.
					this.tpevent(((Timer)sender).Tag.ToString());
				}
			}
			catch
			{
			}
		}

		public void StopTimer(string tmid)
		{
			// There is no authorization check here, and an unknown id does nothing. The timer is
			// detached and disposed before its id is freed for reuse by StartTimer.
			if (this.tmd.ContainsKey(tmid))
			{
				this.tmd[tmid].Enabled = false;
				this.tmd[tmid].Tick -= this.Tm_Tick;
				this.tmd[tmid].Dispose();
				this.tmd.Remove(tmid);
			}
		}

		[ComRegisterFunction]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Register(Type t)
		{
			// Runs when the assembly is registered for COM. The message is printed and the
			// exception rethrown, so registration fails.
			try
			{
				ActiveXHelper.RegasmRegisterControl(t);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				throw;
			}
		}

		[ComUnregisterFunction]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Unregister(Type t)
		{
			try
			{
				ActiveXHelper.RegasmUnregisterControl(t);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Hidden from COM; COM clients receive the id through the name-matched
		/// tmeventinterface.TimerTicked.
		/// </summary>
		[ComVisible(false)]
		public delegate void TMChanged(string tmid);
	}
}
