using System;
using System.IO;
using Xunit;

namespace Enterprise.Tests.RaldeNex
{
    // Runs against the AxMRDLLWP stand-in (stubs/AxMRDLLWP): its session is process-wide, so each test
    // logs out what it connected.
    public class MRWebTests : IDisposable
    {
        readonly string qr = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "qr" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string user = "u" + Guid.NewGuid().ToString("N");
        readonly global::RaldeNex.MRWeb web;

        public MRWebTests()
        {
            web = new global::RaldeNex.MRWeb(user, qr);
        }

        public void Dispose()
        {
            if (web.IsConnected() == "1") web.Logout();
            Directory.Delete(qr, true);
        }

        [Fact]
        public void Login_WritesAQrForANewSessionAndRestoresItLater()
        {
            Assert.Equal("QR", web.Login());
            byte[] png = File.ReadAllBytes(Path.Combine(qr, "qr-" + user + ".png"));
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
            Assert.Equal("1", web.Login());
        }

        [Fact]
        public void SendWPA_SendsTextAndFile()
        {
            web.Login();
            string text = "Invoice " + user + " is due";
            Assert.Equal(text, File.ReadAllText(web.SendWPA(0, "9876543210", text)));
            string doc = Path.Combine(qr, "bill.txt");
            File.WriteAllText(doc, "bill " + user);
            Assert.Equal("bill " + user, File.ReadAllText(web.SendWPA(1, "9876543210", doc)));
        }

        [Fact]
        public void IsConnected_FollowsTheSession()
        {
            Assert.Equal("0", web.IsConnected());
            web.Login();
            web.Login();
            Assert.Equal("1", web.IsConnected());
        }

        [Fact]
        public void Logout_EndsTheSession()
        {
            web.Login();
            Assert.Equal("1", web.Login());
            web.Logout();
            Assert.Equal("0", web.IsConnected());
            Assert.Equal("QR", web.Login());
        }

        [Theory]
        [InlineData("9876543210", "919876543210")]
        [InlineData("+91 98765 43210", "919876543210")]
        [InlineData("449876543210", "449876543210")]
        [InlineData("98765432101", null)]
        public void SendWPA_PrefixesTenDigitNumbersOnly(string mobile, string sentTo)
        {
            web.Login();
            string reply = web.SendWPA(0, mobile, "hello");
            if (sentTo == null) Assert.Equal("ERROR:Invalid Mobile Number.", reply);
            else Assert.EndsWith("-" + sentTo + ".txt", reply);
        }

        [Fact]
        public void SendWPA_RefusesAnEmptyMessage()
        {
            Assert.StartsWith("ERROR:", web.SendWPA(1, "9876543210", ""));
        }
    }
}
