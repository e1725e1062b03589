using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
	/// <summary>
	/// Holds a count-prefixed list of tag values; GetStreamSize, ToStream and FromStream must stay
	/// in the same field order or the reader desynchronises.
	/// </summary>
	public class MveValuesList
	{
		
		////define structure of MVE item entry
		public struct MveValueStruct
		{
			public string m_strTagName;
			public double m_dblVal;
			public string m_strVal;
            public System.DateTime m_dtTimestampUTC;
			public int m_iQuality;


			/// <summary>
			/// Tag name is left untouched here, so a struct created with new keeps it null.
			/// </summary>
			public void InitValues()
			{
				m_dblVal = 0;
				m_strVal = "";
				m_iQuality = 0;
                Serializer.SystemtimeInit( ref m_dtTimestampUTC );
			}
			
		}
		
		////members
		public List<MveValueStruct> m_ValuesList;



		////constructor
		public MveValuesList()
		{
			m_ValuesList = new List< MveValueStruct >( );
		}

		////complex serialization handling
		public int GetStreamSize( )
		{
			// Four bytes for the Int32 entry count written before the entries.
			int iSize = 4;

			foreach ( MveValueStruct data in m_ValuesList )
			{
				iSize += GetValueStructSize( data );
			}

			return iSize;
		}
		
		/// <summary>
		/// Writes the count, then each entry as tag name, double, value string, timestamp and
		/// quality.
		/// </summary>
		public void ToStream( ref MemoryStream stream )
		{
			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryWriter w = new BinaryWriter( stream, encoding );

			//Put number of mve list entries
			w.Write( m_ValuesList.Count );

			//Put each mve entry
			foreach ( MveValueStruct data in m_ValuesList )
			{//put to stream
				PutValueStructToStream( ref stream, data );
			}
		}

		/// <summary>
		/// Appends to the existing list rather than replacing it, so reading twice into one object
		/// doubles the entries.
		/// </summary>
		public void FromStream( ref MemoryStream stream )
		{
			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryReader r = new BinaryReader( stream, encoding );

			//Get number of mve list entries
			int iCount = r.ReadInt32( );

			// A count of zero or below reads no entries.
			for ( int i=0; i< iCount; i++ )
			{
				MveValueStruct data = new MveValueStruct( );
				GetValueStructFromStream( ref stream, ref data );

				//add it to list
				m_ValuesList.Add( data );
			}

		}

		////methods
		public void AddValue( MveValueStruct data )
		{
			m_ValuesList.Add( data );
		}

		public List< MveValueStruct > GetValuesList( )
		{
			return m_ValuesList;
		}
		
		////private methods
		private int GetValueStructSize( MveValueStruct data )
		{
			//Variables: strTagName, dblVal, strVal, dtTimestampUTC, iQuality
			int iSize = 0;

			//strTagName
			iSize += Serializer.StringSize( data.m_strTagName );

			//dblVal
			iSize += 8;

			//strVal
			iSize += Serializer.StringSize( data.m_strVal );

			//dtTimestampUTC
			iSize += Serializer.SystemtimeSize( );

			//iQuality
			iSize += 4;

			// Example: two strings plus 8 + timestamp size + 4 bytes; must match
			// PutValueStructToStream field for field.
			return iSize;
		}
		
		/// <summary>
		/// Field order here is the wire order and must match GetValueStructFromStream.
		/// </summary>
		private void PutValueStructToStream( ref MemoryStream stream, MveValueStruct data )
		{
			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryWriter w = new BinaryWriter( stream, encoding );

			//Put BSTR
			Serializer.StringToStream( data.m_strTagName, stream );

			//Variables value
			w.Write( data.m_dblVal );

			//Put BSTR
			Serializer.StringToStream( data.m_strVal, stream );

			//Timestampe
            Serializer.SystemtimeToStream( data.m_dtTimestampUTC, stream );

			//Variable value
			w.Write( data.m_iQuality );
		}

		private void GetValueStructFromStream( ref MemoryStream stream, ref MveValueStruct data )
		{
			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryReader r = new BinaryReader( stream, encoding );

			//Get BSTR strTagName
			Serializer.StringFromStream( ref data.m_strTagName, stream );
			
			//Get Variable dblVal
			data.m_dblVal = r.ReadDouble( );

			//Get BSTR strVal
			Serializer.StringFromStream( ref data.m_strVal, stream );

			//Get Timestampe
			Serializer.SystemtimeFromStream( ref data.m_dtTimestampUTC, stream );

			//Get Variable iQuality
			data.m_iQuality = r.ReadInt32( );
		}

	}
}
