/*
 * Plain data holder with three string fields, two int fields and an application code.
 */
namespace JalneLia.Class
{
	public class RKANV02
	{
		public int FIELD01 { get; set; }

		public string FIELD02 { get; set; }

		public int FIELD03 { get; set; }

		public string FIELD04 { get; set; }

		public string FIELD05 { get; set; }

		public string AppCode { get; set; }
	}
}
