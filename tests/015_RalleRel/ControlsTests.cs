using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using RalleRel;
using Xunit;
using ZedGraph;
using Scale = global::RalleRel.WS.WS;

namespace Enterprise.Tests.RalleRel
{
    // The controls' token handshakes stay closed: each job starts behind them, at the handler the gated member wires up.
    [OnTestThread]
    public class ControlsTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, Private).GetValue(o);

        static Delegate Handler(Type type, object target, string method) => Delegate.CreateDelegate(type, target, target.GetType().GetMethod(method, Private));

        static bool Until(Func<bool> done, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rr" + Guid.NewGuid().ToString("N"))).FullName;

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static Form Show(Control c)
        {
            var form = new Form { Width = 640, Height = 480 };
            c.Dock = DockStyle.Fill;
            form.Controls.Add(c);
            form.Show();
            Application.DoEvents();
            return form;
        }

        // Mono's SerialPort.Open sets the modem lines, which a pseudo-terminal lacks, and Mono never raises
        // DataReceived: the port is opened as Open opens it less the modem lines, and the test calls the reader.
        static SerialPort OpenPty(string path)
        {
            var sp = new SerialPort(path, 9600, Parity.None, 8, StopBits.One) { Encoding = Encoding.ASCII };
            Type t = typeof(SerialPort).Assembly.GetType("System.IO.Ports.SerialPortStream");
            const BindingFlags S = BindingFlags.NonPublic | BindingFlags.Static;
            int fd = (int)t.GetMethod("open_serial", S).Invoke(null, new object[] { path });
            t.GetMethod("set_attributes", S).Invoke(null, new object[] { fd, 9600, Parity.None, 8, StopBits.One, Handshake.None });
            object stream = FormatterServices.GetUninitializedObject(t);
            t.GetField("fd", Private).SetValue(stream, fd);
            t.GetField("read_timeout", Private).SetValue(stream, -1);
            t.GetField("write_timeout", Private).SetValue(stream, -1);
            typeof(SerialPort).GetField("stream", Private).SetValue(sp, stream);
            typeof(SerialPort).GetField("is_open", Private).SetValue(sp, true);
            return sp;
        }

        [Fact]
        public void Timer_RaisesTimerTickedWithItsIdAtEachTick()
        {
            var tmr = new RKTMR();
            var ticks = new List<string>();
            tmr.TimerTicked += id => ticks.Add(id);
            using (var timer = new System.Windows.Forms.Timer { Tag = "t1", Interval = 100 })
            {
                timer.Tick += (EventHandler)Handler(typeof(EventHandler), tmr, "Tm_Tick");
                timer.Enabled = true;
                Assert.True(Until(() => ticks.Count >= 2));
            }
            Assert.All(ticks, id => Assert.Equal("t1", id));
        }

        [Fact]
        public void Watcher_RaisesFileCreatedForANewFile()
        {
            string dir = TempDir();
            var watch = new RKWATCH();
            var seen = new ConcurrentQueue<string>();
            watch.FileCreated += p => seen.Enqueue(p);
            using (var fsw = new FileSystemWatcher { Path = dir, EnableRaisingEvents = true })
            {
                fsw.Created += (FileSystemEventHandler)Handler(typeof(FileSystemEventHandler), watch, "FileWatcher_Created");
                File.WriteAllText(Path.Combine(dir, "bill.txt"), "x");
                Assert.True(Until(() => seen.Count > 0));
            }
            Assert.Equal(Path.Combine(dir, "bill.txt"), seen.First());
        }

        [Fact]
        public void WeighScale_RaisesDataReceivedWithWhatTheScaleSent()
        {
            string dir = TempDir();
            var socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={dir}/scale pty,raw,echo=0,link={dir}/port") { UseShellExecute = false });
            try
            {
                Assert.True(Until(() => File.Exists(dir + "/scale") && File.Exists(dir + "/port")));
                var ws = new Scale();
                var got = new ConcurrentQueue<string>();
                ws.DataReceived += d => got.Enqueue(d);
                using (SerialPort sp = OpenPty(dir + "/port"))
                {
                    using (var scale = new FileStream(dir + "/scale", FileMode.Open, FileAccess.Write))
                    {
                        byte[] reading = Encoding.ASCII.GetBytes("  12.50 kg\r\n");
                        scale.Write(reading, 0, reading.Length);
                    }
                    Assert.True(Until(() => sp.BytesToRead >= 12));
                    typeof(Scale).GetMethod("sp_DataReceived", Private).Invoke(ws, new object[] { sp, null });
                }
                Assert.Equal("  12.50 kg", got.Single());
            }
            finally
            {
                socat.Kill();
                socat.WaitForExit();
            }
        }

        [Fact]
        public void OldTcp_ClientAndServerTalkBothWaysAndGoQuietAfterDisconnect()
        {
            int port = FreePort();
            var svr = new MRTCPSVR();
            var clt = new MRTCPCLT();
            var events = new ConcurrentQueue<string>();
            svr.NewClientConnected += id => events.Enqueue("new " + id);
            svr.DataReceived += (id, d) => events.Enqueue("svr " + id + " " + d);
            clt.DataReceived += d => events.Enqueue("clt " + d);
            Assert.True(svr.Listen(port));
            try
            {
                Assert.True(clt.Connect("127.0.0.1", port));
                Assert.True(Until(() => events.Contains("new 1") && clt.Connected));
                Assert.True(clt.Send("hello server"));
                Assert.True(Until(() => events.Contains("svr 1 hello server")));
                Assert.True(svr.Send("1", "hello client"));
                Assert.True(Until(() => events.Contains("clt hello client")));
                Assert.True(clt.Disconnect());
                Thread.Sleep(300);
                Assert.Single(events, e => e.StartsWith("svr"));
            }
            finally
            {
                svr.Close();
            }
        }

        // two clients that send at the same moment: each message reaches the server whole and under its own client
        [Fact]
        public void OldTcp_TwoClientsSendingAtOnce_EachMessageComesWholeFromItsClient()
        {
            int port = FreePort();
            var svr = new MRTCPSVR();
            var got = new ConcurrentQueue<string>();
            svr.DataReceived += (id, d) => got.Enqueue(id + " " + d);
            Assert.True(svr.Listen(port));
            try
            {
                using (var a = new TcpClient("127.0.0.1", port))
                using (var b = new TcpClient("127.0.0.1", port))
                {
                    var expected = new List<string>();
                    for (int i = 0; i < 50; i++)
                    {
                        string ma = "bill " + i + " " + new string('a', 2000), mb = "receipt " + i;
                        a.Client.Send(Globalclass.ToByte(ma, 0, 0));
                        b.Client.Send(Globalclass.ToByte(mb, 0, 0));
                        expected.Add("1 " + ma);
                        expected.Add("2 " + mb);
                        Assert.True(Until(() => got.Count >= expected.Count, 2000));
                    }
                    Thread.Sleep(100);
                    Assert.Equal(expected.OrderBy(e => e), got.OrderBy(e => e));
                }
            }
            finally
            {
                svr.Close();
            }
        }

        // as on a network: the packets' bytes come in parts, and a part may end inside one packet or hold the start of the next
        static void SendInParts(Socket s, byte[][] packets, params int[] cuts)
        {
            byte[] stream = packets.SelectMany(p => p).ToArray();
            int from = 0;
            foreach (int cut in cuts.Where(c => c < stream.Length).Concat(new[] { stream.Length }))
            {
                s.Send(stream, from, cut - from, SocketFlags.None);
                from = cut;
                Thread.Sleep(200);
            }
        }

        // the old client connected to a plain socket that stands for the server
        static void WithPeer(MRTCPCLT clt, Action<Socket> run)
        {
            var peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            try
            {
                Assert.True(clt.Connect("127.0.0.1", ((IPEndPoint)peer.LocalEndpoint).Port));
                using (Socket svr = peer.AcceptSocket())
                {
                    run(svr);
                }
            }
            finally
            {
                clt.Disconnect();
                peer.Stop();
            }
        }

        [Fact]
        public void OldTcp_ClientReadsMessagesWhoseBytesComeInOtherParts()
        {
            var clt = new MRTCPCLT();
            var got = new ConcurrentQueue<string>();
            clt.DataReceived += d => got.Enqueue(d);
            WithPeer(clt, svr =>
            {
                SendInParts(svr, new[] { Globalclass.ToByte("invoice 42 total 500", 0, 0), Globalclass.ToByte("next", 0, 0) }, 10);
                Until(() => got.Count >= 2, 2000);
                Assert.Equal(new[] { "invoice 42 total 500", "next" }, got.OrderBy(g => g));
            });
        }

        // a new packet size set on a connected client: the packet being read ends in its buffer, the next ones come in the new one
        [Fact]
        public void OldTcp_ClientKeepsReadingWhenPacketSizeIsSetWhileConnected()
        {
            var clt = new MRTCPCLT();
            var got = new ConcurrentQueue<string>();
            clt.DataReceived += d => got.Enqueue(d);
            WithPeer(clt, svr =>
            {
                Thread.Sleep(300);
                clt.PacketSize = 8192;
                foreach (string m in new[] { "one", "two", "three" }) { svr.Send(Globalclass.ToByte(m, 0, 0)); Thread.Sleep(200); }
                Until(() => got.Count >= 3, 2000);
                Assert.Equal(new[] { "one", "two", "three" }, got.ToArray());
            });
        }

        // the packets MRTCPSVR.SendFiles sends for one file, coming in parts of one network segment each
        [Fact]
        public void OldTcp_ClientWritesAFileWhosePacketsComeInOtherParts()
        {
            string folder = TempDir();
            byte[] content = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Range(0, 500).Select(i => "item" + i + "," + i + "\n")));
            var packets = new List<byte[]> { Globalclass.ToByte("~FLSTART~stock.txt", 1, 0) };
            for (int from = 0; from < content.Length; from += 4096)
            {
                byte[] chunk = new byte[4096];
                int len = Math.Min(4096, content.Length - from);
                Buffer.BlockCopy(content, from, chunk, 0, len);
                packets.Add(Globalclass.ByteToByte(chunk, 1, 1, len));
            }
            packets.Add(Globalclass.ToByte("~FLEND~stock.txt", 1, 0));
            packets.Add(Globalclass.ToByte("~FLEVENT~stock.txt", 1, 0));
            var clt = new MRTCPCLT { ReceiveFileFolder = folder };
            var got = new ConcurrentQueue<string>();
            clt.DataReceived += d => got.Enqueue(d);
            WithPeer(clt, svr =>
            {
                SendInParts(svr, packets.ToArray(), Enumerable.Range(1, 10).Select(i => i * 1460).ToArray());
                Until(() => got.Count >= 1, 2000);
            });
            Assert.Equal("~FLEVENT~stock.txt", got.SingleOrDefault());
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(folder, "stock.txt")));
        }

        [Fact]
        public void OldTcp_ServerReadsMessagesWhoseBytesComeInOtherParts()
        {
            int port = FreePort();
            var svr = new MRTCPSVR();
            var got = new ConcurrentQueue<string>();
            svr.DataReceived += (id, d) => got.Enqueue(id + " " + d);
            Assert.True(svr.Listen(port));
            try
            {
                using (var clt = new TcpClient("127.0.0.1", port))
                {
                    SendInParts(clt.Client, new[] { Globalclass.ToByte("order 7 qty 12", 0, 0), Globalclass.ToByte("next", 0, 0) }, 6, 15);
                    Until(() => got.Count >= 2, 2000);
                    Assert.Equal(new[] { "1 next", "1 order 7 qty 12" }, got.OrderBy(g => g));
                }
            }
            finally
            {
                svr.Close();
            }
        }

        // a character that takes more than one byte in the code page
        [Fact]
        public void OldTcp_AMessageWithARupeeSignComesWholeAndSoDoesTheNext()
        {
            int port = FreePort();
            var svr = new MRTCPSVR();
            var clt = new MRTCPCLT();
            var got = new ConcurrentQueue<string>();
            svr.NewClientConnected += id => got.Enqueue("new " + id);
            svr.DataReceived += (id, d) => got.Enqueue(id + " " + d);
            Assert.True(svr.Listen(port));
            try
            {
                Assert.True(clt.Connect("127.0.0.1", port));
                Assert.True(Until(() => got.Count >= 1 && clt.Connected));
                Assert.True(clt.Send("\u20b9500 paid"));
                Assert.True(Until(() => got.Count >= 2));
                Assert.True(clt.Send("next"));
                Until(() => got.Count >= 3, 2000);
                Assert.Equal(new[] { "new 1", "1 \u20b9500 paid", "1 next" }, got);
            }
            finally
            {
                clt.Disconnect();
                svr.Close();
            }
        }

        [Fact]
        public void NewTcp_ClientAndServerTalkSendAFileAndDisconnect()
        {
            int port = FreePort();
            string folder = TempDir();
            string file = Path.Combine(TempDir(), "stock.txt");
            File.WriteAllText(file, "item,qty\nA,5\n");
            var svr = new TcpServerControl();
            var clt = new TcpClientControl { ReceiveFileFolder = folder };
            var events = new ConcurrentQueue<string>();
            svr.NewClientConnected += id => events.Enqueue("new " + id);
            svr.DataReceived += (id, d) => events.Enqueue("svr " + id + " " + d);
            svr.ClientDisconnected += id => events.Enqueue("svr gone " + id);
            clt.DataReceived += d => events.Enqueue("clt " + d);
            clt.ClientDisconnected += () => events.Enqueue("clt gone");
            Assert.True(svr.Listen(port));
            try
            {
                Assert.True(clt.Connect("127.0.0.1", port));
                Assert.True(Until(() => events.Contains("new 1")));
                Assert.True(clt.Send("hello server"));
                Assert.True(Until(() => events.Contains("svr 1 hello server")));
                Assert.True(svr.Send("1", "hello client"));
                Assert.True(svr.SendFiles("1", file));
                Assert.True(Until(() => events.Contains("clt ~FLEVENT~stock.txt")));
                Assert.Contains("clt hello client", events);
                Assert.Equal(File.ReadAllText(file), File.ReadAllText(Path.Combine(folder, "stock.txt")));
                Assert.True(clt.Disconnect());
                Assert.True(Until(() => events.Contains("clt gone") && events.Contains("svr gone 1")));
            }
            finally
            {
                svr.Close();
            }
        }

        // a second Listen on the port in use fails and the server goes on taking clients
        [Fact]
        public void NewTcp_ListenAgainOnTheSamePort_FailsAndKeepsAccepting()
        {
            int port = FreePort();
            var svr = new TcpServerControl();
            var events = new ConcurrentQueue<string>();
            svr.NewClientConnected += id => events.Enqueue("new " + id);
            Assert.True(svr.Listen(port));
            try
            {
                Assert.False(svr.Listen(port));
                var first = new TcpClientControl();
                var second = new TcpClientControl();
                Assert.True(first.Connect("127.0.0.1", port));
                Assert.True(Until(() => events.Contains("new 1")));
                Assert.True(second.Connect("127.0.0.1", port));
                Assert.True(Until(() => events.Contains("new 2")));
                first.Disconnect();
                second.Disconnect();
            }
            finally
            {
                svr.Close();
            }
        }

        [Fact]
        public void RichText_GivesTheTypedTextOutAsHtml()
        {
            var rtf = new MRRTF();
            using (Show(rtf))
            {
                rtf.InsertText("Invoice <42> & goods");
                // SaveDocument of an .html file, behind the handshake, writes what GetHTML(true, true) gives
                var box = Field<HtmlRichTextBox>(rtf, "richtextbox");
                box.Select(0, 7);
                box.SelectionFont = new Font(box.Font, FontStyle.Bold);
                string html = box.GetHTML(true, true);
                Assert.StartsWith("<html>", html);
                Assert.Contains("<b>Invoice</b>", html);
                Assert.Contains("&lt;42&gt; &amp; goods", html);
            }
        }

        [Fact]
        public void RichText_TakesHtmlInAndGivesRtfOut()
        {
            var rtf = new MRRTF();
            using (Show(rtf))
            {
                // OpenDocument of an .htm file, behind the handshake, hands the page to AddHTML
                Field<HtmlRichTextBox>(rtf, "richtextbox").AddHTML("<html><head><title>x</title></head><body><p>Total <b>500</b></p><p>Paid</p></body></html>");
                Assert.Equal("Total 500\nPaid", rtf.PlainText.TrimEnd('\n'));
                Assert.Contains(@"\b 500", rtf.RtfContent);
            }
        }

        [Fact]
        public void Chart_DrawsTheBarsItIsGivenAndSavesTheImage()
        {
            var chart = new MCHART { SingleXLabels = "Jan~C~Feb~C~Mar", SingleYValues = "120~C~80~C~150", SingleLegend = "Sales", MainTitle = "Sales" };
            using (Show(chart))
            {
                chart.DrawChart(1);
                GraphPane pane = Field<ZedGraphControl>(chart, "mchartcontrol").GraphPane;
                CurveItem bar = Assert.Single(pane.CurveList);
                Assert.Equal("Sales", bar.Label.Text);
                Assert.Equal(new[] { 120.0, 80, 150 }, Enumerable.Range(0, bar.Points.Count).Select(i => bar.Points[i].Y));
                Assert.Equal(new[] { "Jan", "Feb", "Mar" }, pane.XAxis.Scale.TextLabels);
                string png = Path.Combine(TempDir(), "chart.png");
                using (Image img = pane.GetImage())
                    img.Save(png, ImageFormat.Png);
                using (var bmp = new Bitmap(png))
                    Assert.Contains(Enumerable.Range(0, bmp.Width), x => { Color c = bmp.GetPixel(x, bmp.Height / 2); return c.R > 200 && c.G < 80 && c.B < 80; });
            }
        }

        [Theory]
        [InlineData(2, "Q1~C~Q2~C~Q3")]
        [InlineData(4, "Q1~C~Q2~C~Q3~R~Q1~C~Q2~C~Q3")]
        [InlineData(6, "Q1~C~Q2~C~Q3")]
        public void Chart_DrawsEachOfSeveralSeries(int gid, string xlabels)
        {
            var chart = new MCHART { MultiXLabels = xlabels, MultiYValues = "10~C~20~C~30~R~25~C~5~C~12", MultiLegend = "North~C~South" };
            using (Show(chart))
            {
                chart.DrawChart(gid);
                MasterPane master = Field<ZedGraphControl>(chart, "mchartcontrol").MasterPane;
                IEnumerable<double> drawn = master.PaneList.SelectMany(p => p.CurveList).SelectMany(c =>
                    c is PieItem ? new[] { ((PieItem)c).Value } : Enumerable.Range(0, c.Points.Count).Select(i => c.Points[i].Y));
                Assert.Equal(new double[] { 10, 20, 30, 25, 5, 12 }, drawn);
            }
        }

        // more values than labels, legends or palette colours: every value is still drawn
        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(6)]
        public void Chart_DrawsMoreValuesThanItHasLabelsOrColours(int gid)
        {
            string values = string.Join("~C~", Enumerable.Range(1, 15));
            var chart = new MCHART { SingleXLabels = "A~C~B", SingleYValues = values, MultiXLabels = "A~C~B", MultiYValues = values + "~R~" + values, MultiLegend = "North" };
            using (Show(chart))
            {
                chart.DrawChart(gid);
                MasterPane master = Field<ZedGraphControl>(chart, "mchartcontrol").MasterPane;
                IEnumerable<double> drawn = master.PaneList.SelectMany(p => p.CurveList).SelectMany(c =>
                    c is PieItem ? new[] { ((PieItem)c).Value } : Enumerable.Range(0, c.Points.Count).Select(i => c.Points[i].Y));
                Assert.Equal(Enumerable.Range(1, 15).Concat(Enumerable.Range(1, gid == 3 ? 0 : 15)).Select(v => (double)v), drawn);
            }
        }

        [Fact]
        public void WrongHandshakeAnswer_LeavesGatedMembersRefused()
        {
            string dir = TempDir();
            var ws = new Scale { PortName = "/dev/null", AuthToken = "WRONG" };
            Assert.False(ws.Open());
            Assert.Equal("Not Authenticated!", ws.LastError);

            var tmr = new RKTMR { AuthToken = "WRONG" };
            tmr.StartTimer("t1", 1);
            Assert.Empty(Field<Dictionary<string, System.Windows.Forms.Timer>>(tmr, "tmd"));

            var watch = new RKWATCH { AuthToken = "WRONG" };
            watch.ConfigureWatch(dir, "r");
            Assert.Empty(Field<Dictionary<string, FileSystemWatcher>>(watch, "fsw"));

            var rtf = new MRRTF { AuthorizationKey = "WRONG" };
            rtf.InsertText("x");
            rtf.SaveDocument(Path.Combine(dir, "a.html"));
            Assert.False(File.Exists(Path.Combine(dir, "a.html")));
        }
    }
}
