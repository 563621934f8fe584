// The back colour the chart library shares: MCHART sets it from BackgroundColor and fills every pane,
// title, legend and scale with it (stock ZedGraph keeps no such setting).
using System.Drawing;

namespace MIRCHART
{
    internal static class GlobalClass
    {
        internal static Color BColor = Color.White;
    }
}
