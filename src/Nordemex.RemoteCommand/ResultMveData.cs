/*
 * Reports the outcome of an MVE data command as a single Int32. Serialization writes or reads
 * exactly that one value, so the stream size is always 4 bytes.
 */
using System.Text;
using System.IO;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
	public class ResultMveData : ResultCmd
	{
		public int m_iResult;

		public ResultMveData() : base()
		{
			m_iResult = 0;
		}

		public override int GetStreamSize()
		{
			return 4;
		}

		public override void ToStream( MemoryStream stream )
		{
			if ( stream == null )
				return;

			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryWriter w = new BinaryWriter( stream, encoding );

			w.Write( m_iResult );
		}

		public override void FromStream( MemoryStream stream )
		{
			if ( stream == null  )
				return;

			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryReader r = new BinaryReader( stream, encoding );

			m_iResult = r.ReadInt32( );
		}

	}
}
