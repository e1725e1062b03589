/*
 * Queries batch information using an operation code, a batch definition name and a search time
 * range. These are sent as one Int32, one Serializer string and two Serializer times.
 */
using System;
using System.IO;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
	public class CmdInfoBatch : Cmd
	{
		////enumerations
		public enum CommandTypes
        {
            BatchDefList = 321,		//request for list of all available batch definitions (target)
            BatchIdList = 322     	//request for list of all available batch ids (source)
		}

		////members
		public int m_iOperationType;
		public string m_strBatchDefName;
        public System.DateTime m_dtStartSearchTime;
        public System.DateTime m_dtEndSearchTime;

		////constructor
		public CmdInfoBatch() : base()
		{
			Type = CmdType.InfoBatch;

			// The operation code is a plain int rather than the CommandTypes enum. Its start value
			// 0 matches neither declared value.
			m_iOperationType = 0;
			m_strBatchDefName = "";	
			// Both ends of the search range are set up by Serializer.SystemtimeInit instead of
			// being left at default(DateTime).
			Serializer.SystemtimeInit( ref m_dtStartSearchTime );
			Serializer.SystemtimeInit( ref m_dtEndSearchTime );
		}

		////overrides
		public override int GetStreamSize( )
		{
			// Four bytes for the operation code, plus the name and the two times as sized by
			// Serializer.
			return 4
			+ Serializer.StringSize( m_strBatchDefName )
			+ Serializer.SystemtimeSize( )
			+ Serializer.SystemtimeSize( );
		}

		public override void ToStream( MemoryStream stream )
		{
			if ( stream == null )
				return;

			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryWriter w = new BinaryWriter( stream, encoding );

			w.Write( m_iOperationType );
			Serializer.StringToStream( m_strBatchDefName, stream );
			Serializer.SystemtimeToStream(m_dtStartSearchTime, stream);
			Serializer.SystemtimeToStream(m_dtEndSearchTime, stream);
		}

		public override void FromStream( MemoryStream stream )
		{
			if ( stream == null  )
				return;

			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryReader r = new BinaryReader( stream, encoding );

			// Read order is operation, name, start, end, the same order as ToStream.
			m_iOperationType = r.ReadInt32( );
			Serializer.StringFromStream(ref m_strBatchDefName, stream );
			Serializer.SystemtimeFromStream(ref m_dtStartSearchTime, stream );
			Serializer.SystemtimeFromStream(ref m_dtEndSearchTime, stream );
		}


	}
}
