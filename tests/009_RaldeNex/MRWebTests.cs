using System;
using System.IO;
using Xunit;

namespace Enterprise.Tests.RaldeNex
{
    public class MRWebTests
    {
        [Fact]
        public void SendWPA_RefusesAnEmptyMessage()
        {
            var qr = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "qr" + Guid.NewGuid().ToString("N"))).FullName;
            var web = new global::RaldeNex.MRWeb("user1", qr);
            Assert.StartsWith("ERROR:", web.SendWPA(1, "9876543210", ""));
        }
    }
}
