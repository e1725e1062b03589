/*
 * Carries a user-management request for the batch area: an operation code plus a user name and
 * password. On the stream these are a four-byte int followed by two Serializer strings.
 * GetStreamSize must count what ToStream writes, and FromStream must read the fields in the same
 * order: OpType, UserName, UserPassword.
 */
using System;

using Nordemex.Core.Data;

using System.IO;
using System.Text; // for UTF8Encoding

namespace Nordemex.RemoteCommand

{
    public class CmdDBatchUM : Cmd
    {
        public enum OperationType
        {
            Undefined = 0,
            Info = 801,
            Authorize = 802
        }

        /// <summary>
        /// Bit values that combine by OR; for example Admin | StartStop gives 0x05. This class
        /// neither reads nor writes an AccessMask itself.
        /// </summary>
        public enum AccessMask
        {
            NoUser       = 0,
            Admin        = 0x01, // 1
            CloseRuntime = 0x02, // 2
            StartStop    = 0x04, // 4
            EnterValue   = 0x08, // 8

            Error        = 0x80  // 128
        }

        public OperationType OpType;     // Operation
        public string UserName;             // Username Argument if required ( Info:missing )
        public string UserPassword;         // Passwort Argument if required ( Info:missing )

        static Encoding encoding = new UTF8Encoding();

        public CmdDBatchUM()
        {
            Type = CmdType.DBatchUM;
            OpType = OperationType.Undefined;
            UserName = "";
            UserPassword = "";
        }

        /// <summary>
        /// The 4 matches the int that ToStream writes first; each string costs whatever
        /// Serializer.StringSize reports for it.
        /// </summary>
        public override int GetStreamSize()
        {
            return 4                                  // int       OpType;
                 + Serializer.StringSize(UserName)    // string    UserName;
                 + Serializer.StringSize(UserPassword);
        }

        public override void ToStream(MemoryStream stream) 
        {
            if (stream != null)
            {
                BinaryWriter writer = new BinaryWriter(stream, encoding);
                writer.Write((int)OpType);
                Serializer.StringToStream(UserName, stream);
                Serializer.StringToStream(UserPassword, stream);
            }
        }

        /// <summary>
        /// A null stream leaves all fields unchanged. An int that matches no OperationType member
        /// is still stored in OpType as it is.
        /// </summary>
        public override void FromStream(MemoryStream stream) 
        {
            if (stream != null)
            {
                BinaryReader reader = new BinaryReader(stream, encoding);
                OpType = (OperationType)reader.ReadInt32();
                Serializer.StringFromStream(ref UserName, stream);
                Serializer.StringFromStream(ref UserPassword, stream);
            }
        }
    }
}
