namespace BelneBex.Properties
{
    /// <summary>
    /// The terms shown by FrmAgree. The original texts are not at hand, so each is a plain
    /// placeholder document.
    /// </summary>
    internal static class Resources
    {
        internal static string eula
        {
            get { return @"{\rtf1\ansi\deff0{\fonttbl{\f0 Verdana;}}\f0\fs20 Terms and conditions of use of the GST offline export.\par}"; }
        }

        internal static string eulaewb
        {
            get { return @"{\rtf1\ansi\deff0{\fonttbl{\f0 Verdana;}}\f0\fs20 Terms and conditions of use of the e-way bill export.\par}"; }
        }
    }
}
