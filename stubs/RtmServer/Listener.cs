// Stand-in for the report server's runtime (RTM): the TCP side. One framed request per connection
// (Int32 length + body), answered with Guid | state | rc | data in the order
// ProtocolManager.GetResult reads, always complete.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Nordemex;
using Nordemex.CommLib;
using Nordemex.RemoteCommand;

namespace RtmServer
{
    class Listener
    {
        readonly Rtm rtm;
        readonly TcpListener listener;
        readonly bool generator;
        static readonly Dictionary<Guid, byte[]> answers = new Dictionary<Guid, byte[]>();

        public Listener(Rtm rtm, int port, bool generator)
        {
            this.rtm = rtm;
            this.generator = generator;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream ns = client.GetStream();
                    int size = BitConverter.ToInt32(ReadAll(ns, 4), 0);
                    byte[] answer = Answer(new MemoryStream(ReadAll(ns, size)));
                    MemoryStream frame = new MemoryStream();
                    frame.Write(BitConverter.GetBytes(answer.Length), 0, 4);
                    frame.Write(answer, 0, answer.Length);
                    ns.Write(frame.GetBuffer(), 0, (int)frame.Length);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("connection: " + e.Message);
            }
        }

        static byte[] ReadAll(NetworkStream ns, int size)
        {
            if (size < 0 || size > 64 * 1024 * 1024)
                throw new IOException("bad frame size " + size);
            byte[] buf = new byte[size];
            for (int n = 0, got; n < size; n += got)
                if ((got = ns.Read(buf, n, size - n)) <= 0)
                    throw new IOException("connection closed");
            return buf;
        }

        byte[] Answer(MemoryStream rq)
        {
            BinaryReader br = new BinaryReader(rq);
            br.ReadInt32(); // protocol version
            int type = br.ReadInt32();
            Guid id = new Guid(br.ReadBytes(16));
            ProtocolManager pm = new ProtocolManager();
            MemoryStream ans = new MemoryStream();
            if (type == Proto.REQUEST.TYPE_GET_ANSWER)
            {
                lock (answers)
                    if (answers.ContainsKey(id))
                        return answers[id];
                pm.BuildErrorAnswer((int)Err.NotFound, id, ans);
                return ans.ToArray();
            }
            Cmd cmd = type == Proto.REQUEST.TYPE_DO_REQUEST ? Rtm.NewCmd((Cmd.CmdType)br.ReadInt32()) : null;
            // The generator port serves only the report file, the RTM port everything else.
            if (cmd == null || (cmd.Type == Cmd.CmdType.InfoGetRepFile) != generator)
            {
                pm.BuildErrorAnswer((int)Err.NotSupported, id, ans);
                return ans.ToArray();
            }
            ResultCmd result = null;
            int rc;
            try
            {
                rq.Position = 8;
                pm.GetCommand(cmd, rq);
                rc = rtm.Execute(cmd, out result);
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}: {1}", cmd.Type, e);
                rc = (int)Err.BadParam;
            }
            if (rc != 0)
                pm.BuildErrorAnswer(rc, id, ans);
            else
            {
                result.Id = id;
                pm.BuildAnswer(result, ans);
            }
            byte[] bytes = ans.ToArray();
            // CmdGetGenRqState always carries the empty Guid, so its answers are not kept.
            if (id != Guid.Empty)
                lock (answers)
                {
                    if (answers.Count > 1000)
                        answers.Clear();
                    answers[id] = bytes;
                }
            return bytes;
        }
    }
}
