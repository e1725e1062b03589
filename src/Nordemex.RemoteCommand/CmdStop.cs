/*
 * Sends a stop request whose only payload is one Int32 operation code, so the stream size is a
 * constant 4 bytes.
 */
using System;
using System.IO;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
	public class CmdStop : Cmd
	{
		////Enumerations
		public enum CommandTypes
		{
			StopRtm		= 111,
			StopProject	= 112,
            StopLogger  = 113,
            StopGenerator = 114,
		}

		////members
		public int m_iOperationType;


		////constructor
		public CmdStop() : base()
		{
			Type = CmdType.Stop;
			// Stored as a raw int. The default 0 matches none of the CommandTypes values, and
			// FromStream accepts any Int32.
			m_iOperationType = 0;
		}

		////overrides
		public override int GetStreamSize()
		{
			return 4;
		}

		public override void ToStream(MemoryStream stream)
		{
			if ( stream == null )
				return;

			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryWriter w = new BinaryWriter( stream, encoding );

			w.Write( m_iOperationType );
		}

		public override void FromStream(MemoryStream stream)
		{
			if ( stream == null  )
				return;

			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryReader r = new BinaryReader( stream, encoding );

			m_iOperationType = r.ReadInt32( );
		}


	}
}
