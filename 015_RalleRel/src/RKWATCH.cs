/*
 * Lets COM hosts watch directories for new files through an ActiveX control, raising FileCreated
 * with the full path of each created file. Authorization uses the same handshake as the timer
 * control: QueryToken exposes an encrypted random GUID, and AuthToken must decrypt back to it.
 * ConfigureWatch then adds or removes one FileSystemWatcher per directory in the fsw dictionary.
 * FileWatcher_Created forwards each Created notification to subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RalleRel.Classes;

namespace RalleRel
{
	[Description("File Watcher")]
	[ComSourceInterfaces(typeof(fweventinterface))]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("29F6412C-1E91-4ABE-8595-3DC2340015EE")]
	[ProgId("RalleRel.RKWATCH")]
	public partial class RKWATCH : UserControl, fwinterface
	{
		/// <summary>
		/// Backing delegate for FileCreated. The accessors below update it with a compare-and-swap
		/// retry loop, so concurrent subscriptions are not lost.
		/// </summary>
		private RKWATCH.FWChanged wevent;

		public event RKWATCH.FWChanged FileCreated
		{
			add
			{
				RKWATCH.FWChanged fwchanged = this.wevent;
				RKWATCH.FWChanged fwchanged2;
				do
				{
					fwchanged2 = fwchanged;
					RKWATCH.FWChanged value2 = (RKWATCH.FWChanged)Delegate.Combine(fwchanged2, value);
					fwchanged = global::System.Threading.Interlocked.CompareExchange<RKWATCH.FWChanged>(ref this.wevent, value2, fwchanged2);
				}
				while (fwchanged != fwchanged2);
			}
			remove
			{
				RKWATCH.FWChanged fwchanged = this.wevent;
				RKWATCH.FWChanged fwchanged2;
				do
				{
					fwchanged2 = fwchanged;
					RKWATCH.FWChanged value2 = (RKWATCH.FWChanged)Delegate.Remove(fwchanged2, value);
					fwchanged = global::System.Threading.Interlocked.CompareExchange<RKWATCH.FWChanged>(ref this.wevent, value2, fwchanged2);
				}
				while (fwchanged != fwchanged2);
			}
		}

		private string rkq = "";

		private string rka = "";

		private string qkey = "";

		private string akey = "";

		/// <summary>
		/// Set to the marker string only when AuthToken matches, and never cleared afterwards.
		/// </summary>
		private string isAuth = "";

		public RKWATCH()
		{
			InitializeComponent();
			this.qkey = Guid.NewGuid().ToString();
			this.rkq = Globalclass.rkEncrypt(this.qkey, Globalclass.enKey);
		}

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
				// Decryption failures are swallowed, leaving authorization unchanged.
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

		public void ConfigureWatch(string fpath, string action)
		{
			// The action is case-insensitive: "r" or "R" starts a watch, "u" or "U" stops one, and
			// anything else does nothing. A null action throws from ToLower.
			if (action.ToLower() == "r")
			{
				// Requires authorization and an existing directory, and a path already watched is
				// ignored. Keys compare as exact strings, so C:\Data and C:\Data\ count as
				// different watches.
				if (this.isAuth == "obnolor" && Directory.Exists(fpath) && !this.fsw.ContainsKey(fpath))
				{
					FileSystemWatcher fileSystemWatcher = new FileSystemWatcher();
					fileSystemWatcher.Path = fpath;
					// With default settings the watcher covers only the top directory, not its
					// subdirectories.
					fileSystemWatcher.EnableRaisingEvents = true;
					fileSystemWatcher.Created += this.FileWatcher_Created;
					this.fsw.Add(fpath, fileSystemWatcher);
				}
			}
			else if (action.ToLower() == "u" && this.fsw.ContainsKey(fpath))
			{
				// Removing a watch needs no authorization. The handler is detached before
				// disposal, and the path can then be watched again by a later "r".
				this.fsw[fpath].Created -= this.FileWatcher_Created;
				this.fsw[fpath].Dispose();
				this.fsw.Remove(fpath);
			}
		}

		private void FileWatcher_Created(object sender, FileSystemEventArgs e)
		{
			try
			{
				// No SynchronizingObject is set, so this runs on a thread-pool thread, not the UI
				// thread. Exceptions thrown by subscribers are discarded.
				if (this.wevent != null)
				{
					this.wevent(e.FullPath);
				}
			}
			catch
			{
			}
		}

		[ComRegisterFunction]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Register(Type t)
		{
			// Registration hook for COM; it prints the error and rethrows, so registration fails.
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

		[EditorBrowsable(EditorBrowsableState.Never)]
		[ComUnregisterFunction]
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
		/// Hidden from COM; COM clients receive the same path through fweventinterface.FileCreated.
		/// </summary>
		[ComVisible(false)]
		public delegate void FWChanged(string wData);
	}
}
