/*
 * Maps each watched directory path, exactly as given, to its FileSystemWatcher.
 */
using System.Collections.Generic;
using System.IO;

namespace RalleRel
{
	public partial class RKWATCH
	{
		private Dictionary<string, FileSystemWatcher> fsw = new Dictionary<string, FileSystemWatcher>();
	}
}
