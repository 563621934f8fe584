/*
 * Three wrapper classes each hold a data list of one item class, with the int and string item
 * classes alongside; with no attributes set, Newtonsoft fills them by property name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RendaDex.VELTATO.Model
{
    public class Country1
    {
        public List<CountryItems1> data { get; set; }
    }

    public class BusinessCategory1
    {
        public List<BusinessCategoryItems1> data { get; set; }
    }

    public class BusinessType1
    {
        public List<BusinessTypeItems1> data { get; set; }
    }

    /// <summary>
    /// CountryItems1 is the only item class here with a second string field.
    /// </summary>
    public class CountryItems1
    {

        public int m24101 { get; set; }
        public string m24102 { get; set; }
        public string m24103 { get; set; }
    }

    public class BusinessCategoryItems1
    {
        public int m09101 { get; set; }
        public string m09102 { get; set; }

    }
    public class BusinessTypeItems1
    {
        public int m29101 { get; set; }
        public string m29102 { get; set; }

    }
}
