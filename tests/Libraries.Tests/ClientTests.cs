using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Nordemex;
using Nordemex.CommLib;
using Nordemex.RemoteCommand;
using Xunit;

namespace Libraries.Tests
{
    /// <summary>CommLib's Client against a small server on a loopback port that answers in its wire format.</summary>
    public class ClientTests
    {
        // Answers each connection in turn with Guid | state | rc, the order ProtocolManager.GetResult reads.
        static TcpListener Serve(params int[][] stateAndRc)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                foreach (int[] answer in stateAndRc)
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        BinaryReader br = new BinaryReader(client.GetStream());
                        byte[] body = br.ReadBytes(br.ReadInt32());
                        MemoryStream ms = new MemoryStream();
                        BinaryWriter bw = new BinaryWriter(ms);
                        bw.Write(0);
                        bw.Write(body, 8, 16);
                        bw.Write(answer[0]);
                        bw.Write(answer[1]);
                        bw.Seek(0, SeekOrigin.Begin);
                        bw.Write((int)ms.Length - 4);
                        client.GetStream().Write(ms.ToArray(), 0, (int)ms.Length);
                    }
                listener.Stop();
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void AnErrorWhilePollingForTheAnswerIsReturned()
        {
            // In progress at first; the poll then gets the server's "not found".
            TcpListener server = Serve(new[] { 210, 0 }, new[] { 200, (int)Err.NotFound });
            Client client = new Client("127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
            Assert.Equal(Err.NotFound, client.ExecuteCommand(new CmdInfoSys(), new ResultInfoSys()));
        }
    }
}
