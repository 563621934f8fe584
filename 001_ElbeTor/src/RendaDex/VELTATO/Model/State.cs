/*
 * Shapes a payload whose data list holds StateItems1 records; m25103 here shares its name with the
 * nullable field on CityItems1.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RendaDex.VELTATO.Model
{
    public class State1
    {
        public List<StateItems1> data { get; set; }
    }
   
    public class StateItems1
    {

        public int m25101 { get; set; }
        public string m25102 { get; set; }
        public int m25103 { get; set; }
    }

}
