/*
 * Serializes requests and answers into MemoryStreams and reads them back. It uses BinaryWriter and
 * BinaryReader, so every Int32 is little-endian and every Guid takes 16 bytes. Requests start with
 * the protocol version and request type, and answers start with Guid, completion state and rc. The
 * answer builders write the layout GetResult reads, and GetCommand reads the Guid and type that
 * BuildRequestDoRequest writes after its first two fields.
 */
using Nordemex.RemoteCommand;
using System;
using System.IO;
using System.Text;

namespace Nordemex.CommLib
{
    class ProtocolManager
    {
        public ProtocolManager()
        {
        }

        /// <summary>
        /// Layout: version 450, type 500, 16-byte Guid, Int32 command type, then the command's own
        /// data. BinaryWriter writes each value straight to the stream, so ToStream appends after
        /// them.
        /// </summary>
        public Int32 BuildRequestDoRequest(Cmd cmd, MemoryStream stream)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            BinaryWriter bw = new BinaryWriter(stream, encoding);
            bw.Write(Proto.PROTO_VERSION_CURRENT);
            bw.Write(Proto.REQUEST.TYPE_DO_REQUEST);
            bw.Write(cmd.Id.ToByteArray());
            //---------------------------------------------
            bw.Write((Int32)cmd.Type);
            cmd.ToStream(stream);

            return 0;
        }

        /// <summary>
        /// A poll request carries only version 450, type 510 and the same command Guid as the
        /// DoRequest it follows up.
        /// </summary>
        public Int32 BuildRequestGetAnswer(Cmd cmd, MemoryStream stream)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            BinaryWriter bw = new BinaryWriter(stream, encoding);
            bw.Write(Proto.PROTO_VERSION_CURRENT);
            bw.Write(Proto.REQUEST.TYPE_GET_ANSWER);
            bw.Write(cmd.Id.ToByteArray());
            //--------------------------------------------- //PROTO_VERSION_CURRENT
            return 0;
        }

        /// <summary>
        /// Answer layout: Guid, state (Int32), rc (Int32), then the result data.
        /// </summary>
        public Int32 BuildAnswer(ResultCmd cmdResult, MemoryStream stream)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            BinaryWriter bw = new BinaryWriter(stream, encoding);

            // rc is always 0 here; a nonzero rc is written only by BuildErrorAnswer.
            Int32 rc = 0;

            bw.Write(cmdResult.Id.ToByteArray());
            bw.Write(cmdResult.CompletionState);
            bw.Write(rc);
            //------------------------------------ PROTO_VERSION_CURRENT            
            cmdResult.ToStream(stream);

            return 0;
        }

        /// <summary>
        /// Marks the answer complete with nRc and no result data, so GetResult skips reading data
        /// and returns nRc.
        /// </summary>
        public Int32 BuildErrorAnswer(Int32 nRc, Guid gId, MemoryStream stream)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            BinaryWriter bw = new BinaryWriter(stream, encoding);

            bw.Write(gId.ToByteArray());
            bw.Write(Proto.ANSWER.STATE_COMPLETE);
            bw.Write(nRc);
            //------------------------------------ PROTO_VERSION_CURRENT
            return 0;
        }

        /// <summary>
        /// An in-progress answer has rc 0 and no data, which makes Requester poll again.
        /// </summary>
        public Int32 BuildInProgressAnswer(Guid gId, MemoryStream stream)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            BinaryWriter bw = new BinaryWriter(stream, encoding);

            Int32 nRc = 0;
            
            bw.Write(gId.ToByteArray());
            bw.Write(Proto.ANSWER.STATE_INPROGRESS);
            bw.Write(nRc);
            //----------------------------------------- PROTO_VERSION_CURRENT
            return 0;
        }

        /// <summary>
        /// Reads Guid, then state, then rc, the order the Build*Answer methods write.
        /// </summary>
        public Int32 GetResult(ResultCmd cmdResult, MemoryStream stream)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            BinaryReader br = new BinaryReader(stream, encoding);

            // Rewinds first, so the stream can be read right after DoRequest wrote into it.
            br.BaseStream.Position = 0;
            cmdResult.Id = new Guid(br.ReadBytes(16));
            //------------------------------------- PROTO_VERSION_CURRENT
            cmdResult.CompletionState = br.ReadInt32();
            cmdResult.InternalRc = br.ReadInt32();
            // Result data is read only for a complete, successful answer. In the other cases the
            // builders write nothing after the 24-byte prefix (16 + 4 + 4).
            if (cmdResult.InternalRc == 0 && cmdResult.CompletionState == Proto.ANSWER.STATE_COMPLETE)
            {
                cmdResult.FromStream(stream);
            }

            // Returns the server's rc, so a nonzero value becomes Requester's return code.
            return cmdResult.InternalRc;
        }

        /// <summary>
        /// Reads from the current position, so the caller must already have read the version and
        /// request type that BuildRequestDoRequest writes before the Guid.
        /// </summary>
        public Int32 GetCommand(Cmd cmd, MemoryStream stream)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            BinaryReader br = new BinaryReader(stream, encoding);

            cmd.Id = new Guid(br.ReadBytes(16));
            cmd.Type = (Cmd.CmdType)br.ReadInt32();
            //--------------------------------- PROTO_VERSION_CURRENT
            cmd.FromStream(stream);
            
            return 0;
        }

        public Int32 GetCommandType(Int32 nCmdType, MemoryStream stream)
        {
            return 0;
        }

        public Int32 GetRequestInfo(Int32 nVersion, Int32 nRqType, Guid gId, MemoryStream stream)
        {
            return 0;
        }
    }
}
