/*
 * Wraps a GSTR1 data object under gstValue; the constructor does nothing.
 */
using MelriZo.Models;

namespace MelriZo.Syderio_GSTR1
{
    class SYDERIO_MGSTR1
    {
        public BelneBex.GSTR1.MGSTR1 gstValue { get; set; }
        public SYDERIO_MGSTR1()
        {

        }
    }
}
