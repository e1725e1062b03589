/*
 * Carries a batch query result: a result Int32 followed by a count and then each string, written
 * through Serializer.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
	public class ResultInfoBatch : ResultCmd
	{
        public Int32 m_iResult;		//a CommandResultValues
        public List<String> m_ResultList = new List<String>();

        public ResultInfoBatch()
            : base()
		{
			m_iResult = 0;
		}

		/// <summary>
		/// The 8 bytes are the result and the entry count; for an empty list that is the whole
		/// size.
		/// </summary>
		public override int GetStreamSize()
		{
			//Result type and number of entries: 4bytes each
			int iSize = 8;
			foreach( string str in m_ResultList )
			{
				iSize += Serializer.StringSize( str );
			}
			return iSize;
		}

		public override void ToStream( MemoryStream stream )
		{
			if ( stream == null )
				return;

			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryWriter writer = new BinaryWriter( stream, encoding );

			//Put result type
			writer.Write( m_iResult );

			//Put entries
			writer.Write( m_ResultList.Count );
			foreach( string str in m_ResultList )
			{
				Serializer.StringToStream( str, stream); 
			}
		}

		public override void FromStream( MemoryStream stream )
		{
			if ( stream == null  )
				return;

			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryReader reader = new BinaryReader( stream, encoding );

			//Get result type
			m_iResult = reader.ReadInt32( );

			//Get entries
			int iCount = reader.ReadInt32( );
			// Strings are appended to m_ResultList, so a list that already holds entries keeps
			// them and grows.
			for( int i=0; i < iCount; i++ )
			{
				// A fresh local for each entry is passed by ref and receives the string before it
				// is added.
				string str = "";
				Serializer.StringFromStream( ref str, stream);
				m_ResultList.Add(str);
			}
		}

	}
}
