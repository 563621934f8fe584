/*
 * Holds the last GSTR1 and GSTR2 upload responses in static fields that several forms share.
 */
using MelriZo.Syderio_GSTR1;
using MelriZo.Syderio_GSTR2;

namespace MelriZo.Class
{
    internal class   SYDERIO_UploadResponse
    {
        public static GSTR1Response GSTR1ResponseModel;
        public static GSTR2Response GSTR2ResponseModel;
    }
}
