/*
 * Carries one data source type as a request payload. GetStreamSize, ToStream and FromStream all
 * agree on it taking a single 4-byte int.
 */
using System;
using System.Text;

using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class CmdGetDsList : Cmd
    {
        /* Membres statiques*/
        private static System.Text.UTF8Encoding m_encoding = new System.Text.UTF8Encoding();

        /* Membres */
        public DataSourceType DsType { get; set; }


        public CmdGetDsList() : base()
        {
            Type = CmdType.DsList;
        }


        /* Méthodes de sérialisation */
        public override int GetStreamSize()
        {
            return 4; //sizeof(DataSourceType::DsType)
        }

        public override void ToStream(System.IO.MemoryStream stream)
        {
            if (stream == null) return;
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream, m_encoding);

            // The enum goes out as its int value. FromStream casts the int back with no range
            // check.
            writer.Write((int)DsType);

        }

        public override void FromStream(System.IO.MemoryStream stream)
        {
            if (stream == null) return;
            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream, m_encoding);

            DsType = (DataSourceType)reader.ReadInt32();
        }
    }
}
