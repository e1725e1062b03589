/*
 * Checks the Nordemex Serializer helpers against fixed byte layouts. Each value is written once to
 * a MemoryStream and once through BinaryWriters, and the two sets of bytes are compared. The bytes
 * are then read back through both the stream and the BinaryReader overloads. Written is the shared
 * step that makes both write paths agree before any test looks at the bytes. A last pair of tests
 * covers the DataContract form of WebElement and the codes Client returns when no server answers.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using Nordemex;
using Nordemex.CommLib;
using Nordemex.Core.Data;
using Nordemex.RemoteCommand;
using Xunit;

namespace Libraries.Tests
{
    public class SerializerTests
    {
        // The bytes a value gets through the MemoryStream overload and through writers of three
        // encodings must be the same.
        static byte[] Written(Action<MemoryStream> viaStream, Action<BinaryWriter> viaWriter)
        {
            // The stream bytes are the reference, and each writer must reproduce them whatever its
            // encoding, so a writer overload whose output follows the BinaryWriter's encoding
            // fails here.
            MemoryStream s = new MemoryStream();
            viaStream(s);
            foreach (Encoding e in new Encoding[] { Encoding.ASCII, Encoding.UTF8, new UTF32Encoding() })
            {
                MemoryStream w = new MemoryStream();
                viaWriter(new BinaryWriter(w, e));
                Assert.Equal(s.ToArray(), w.ToArray());
            }
            return s.ToArray();
        }

        /// <summary>
        /// Null and empty both give just the four-byte count of zero; A, é and € take one, two and
        /// three UTF-8 bytes, so the count is six and ten bytes are written in all.
        /// </summary>
        [Theory]
        [InlineData(null, "00000000")]
        [InlineData("", "00000000")]
        [InlineData("Aé€", "06000000" + "41" + "C3A9" + "E282AC")]
        public void StringsAreCountedUtf8(string value, string hex)
        {
            byte[] b = Written(s => Serializer.StringToStream(value, s), w => Serializer.StringToStream(value, w));
            Assert.Equal(hex, BitConverter.ToString(b).Replace("-", ""));
            Assert.Equal(b.Length, Serializer.StringSize(value));
            // The targets start as "x" so the asserts prove the reads overwrite them; a null
            // string reads back as empty, and the UTF-32 reader shows the count is taken as UTF-8
            // bytes whatever the reader's encoding.
            string viaStream = "x", viaReader = "x";
            Serializer.StringFromStream(ref viaStream, new MemoryStream(b));
            Serializer.StringFromStream(ref viaReader, new BinaryReader(new MemoryStream(b), new UTF32Encoding()));
            Assert.Equal(value ?? "", viaStream);
            Assert.Equal(value ?? "", viaReader);
        }

        [Fact]
        public void TimesAreSystemtimes()
        {
            DateTime t = new DateTime(2021, 3, 4, 5, 6, 7, 89);
            byte[] b = Written(s => Serializer.SystemtimeToStream(t, s), w => Serializer.SystemtimeToStream(t, w));
            Assert.Equal("E5070300040004000500060007005900", BitConverter.ToString(b).Replace("-", ""));
            Assert.Equal(16, Serializer.SystemtimeSize());
            // Besides the sample time, DateTime.MinValue and the default DateTime must round-trip;
            // back starts at Now, so a read that leaves it alone fails.
            foreach (DateTime d in new[] { t, DateTime.MinValue, new DateTime() })
            {
                MemoryStream s = new MemoryStream();
                Serializer.SystemtimeToStream(d, s);
                DateTime back = DateTime.Now;
                Serializer.SystemtimeFromStream(ref back, new BinaryReader(new MemoryStream(s.ToArray())));
                Assert.Equal(d, back);
            }
            // Sixteen zero bytes are expected to read as DateTime.MinValue.
            DateTime zero = DateTime.Now;
            Serializer.SystemtimeFromStream(ref zero, new MemoryStream(new byte[16]));
            Assert.Equal(DateTime.MinValue, zero);
        }

        [Fact]
        public void GuidsAreTheirSixteenBytes()
        {
            Guid g = Guid.NewGuid();
            // The stream overloads take the stream first and the writer and reader overloads take
            // it last, for writing and reading alike.
            byte[] b = Written(s => Serializer.GuidToStream(s, g), w => Serializer.GuidToStream(g, w));
            Assert.Equal(g.ToByteArray(), b);
            Assert.Equal(16, Serializer.GuidStreamSize(g));
            Guid viaStream = Guid.Empty, viaReader = Guid.Empty;
            Serializer.GuidFromStream(new MemoryStream(b), ref viaStream);
            Serializer.GuidFromStream(ref viaReader, new BinaryReader(new MemoryStream(b)));
            Assert.Equal(g, viaStream);
            Assert.Equal(g, viaReader);
        }

        [Fact]
        public void WebElementSurvivesTheDataContractSerializer()
        {
            WebElement sent = new WebElement { Name = "Moisture", Tag = "Lab.Moisture", Value = new NetValue("7"), Qt = Quality.Uncertain };
            sent.Value.ValueType = Nordemex.Core.Data.ValueType.Number;
            DataContractSerializer dcs = new DataContractSerializer(typeof(WebElement));
            MemoryStream s = new MemoryStream();
            dcs.WriteObject(s, sent);
            s.Position = 0;
            WebElement read = (WebElement)dcs.ReadObject(s);
            Assert.Equal(Quality.Uncertain, read.Qt);
            Assert.Equal(Nordemex.Core.Data.ValueType.Number, read.Value.ValueType);
            Assert.Equal("7", read.Value.StrVal);
        }

        [Fact]
        public void ClientReportsTransportCodes()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // Starting and stopping the listener frees a loopback port, so a connect there is
            // expected to fail: -2 for that port, and -1 when the address carries no port at all.
            Assert.Equal((Err)(-2), new Client("127.0.0.1:" + port).ExecuteCommand(new CmdInfoProj(), new ResultCmdInfoProj()));
            Assert.Equal((Err)(-1), new Client("127.0.0.1").ExecuteCommand(new CmdInfoProj(), new ResultCmdInfoProj()));
        }
    }
}
