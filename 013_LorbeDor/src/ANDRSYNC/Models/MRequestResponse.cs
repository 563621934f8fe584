/*
 * Plain property holders with no behaviour: a string payload, a request/customer/application-type
 * lookup, and a user count with an expiry string.
 */
using ANDRSYNC.Models;

namespace ANDRSYNC.Models
{
   public class MRequestResponse
    {
        public string data { get; set; }

    }
   public class MGetMobileSub{
       public string RequestId { get; set; }
       public int CustomerID { get; set; }
       public string ApplicationType { get; set; }

   }

   public class MMobileSubLic{
         public int UserCount { get; set; }
         public string ExpiryDate { get; set; }

   }
}
