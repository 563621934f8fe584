/*
 * Holds the active timers of RKTMR, keyed by the id passed to StartTimer.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace RalleRel
{
	public partial class RKTMR
	{
		private Dictionary<string, Timer> tmd = new Dictionary<string, Timer>();
	}
}
