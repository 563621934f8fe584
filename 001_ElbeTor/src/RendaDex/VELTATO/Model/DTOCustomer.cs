/*
 * Internal property bag with no logic; unset strings read null except C01105, which starts as an
 * empty string.
 */
namespace RendaDex.VELTATO.Model
{
    class DTOCustomer
    {

        public string C42107 { get; set; }
        public string C01102 { get; set; }
        public int C42119 { get; set; }
        public string C01104 { get; set; }
        public string C01105 { get; set; } = string.Empty;
        public string UrlVersion { get; set; }

    }
}
