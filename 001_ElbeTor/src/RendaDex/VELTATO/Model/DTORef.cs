/*
 * Internal holder pairing a T16D and a U02 with three strings and a flag; its object references
 * start null until assigned.
 */
using System;

namespace RendaDex.VELTATO.Model
{
    class DTORef
    {
        public T16D t16D { get; set; }
        public U02 u02 { get; set; }
        public String subVouType { get; set; }
        public String entryType { get; set; }
        public bool isCallFromVfp { get; set; }
        public string urlKey { get; set; }
    }
}
