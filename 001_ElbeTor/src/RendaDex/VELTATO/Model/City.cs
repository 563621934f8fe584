/*
 * Shapes a payload whose data list holds CityItems1 records, matched by property name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RendaDex.VELTATO.Model
{
    public class City1
    {
        public List<CityItems1> data { get; set; }
    }


    public class CityItems1
    {

        public int m26101 { get; set; }
        public string m26102 { get; set; }
        public int m26103 { get; set; }
        /// <summary>
        /// Nullable, so it can hold null; the other ints read 0 when unset.
        /// </summary>
        public int? m25103 { get; set; }
    }

}
