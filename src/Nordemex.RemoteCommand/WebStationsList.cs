/*
 * Holds web stations as name and URL pairs. They are serialized as an Int32 count followed by each
 * pair's two Serializer strings. GetStreamSize, ToStream and FromStream share that layout, and
 * each private helper handles one entry.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
	public class WebStationsList
	{
		////define structure of timestamped item entry
		public struct WebStationStruct
		{
			public string m_strStnName;
			public string m_strStnUrl;
		}

		////members
		private List<WebStationStruct> m_ListWebStations;

		////constructor
		public WebStationsList()
		{
			m_ListWebStations = new List<WebStationStruct>( );
		}

		////complex serialization handling
		public int GetStreamSize( )
		{
			// An empty list takes 4 bytes for the count alone. Each station adds the sizes of its
			// two strings.
			int iSize = 0;

			//Number of list entries
			iSize += 4;

			//Each list entry
			foreach ( WebStationStruct data in m_ListWebStations )
			{
				iSize += GetInfoStructSize( data );
			}

			return iSize;
		}
		
		public void ToStream( ref MemoryStream stream )
		{
			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryWriter w = new BinaryWriter( stream, encoding );

			//Put number of mve list entries
			w.Write( m_ListWebStations.Count );

			//Put each mve entry
			foreach ( WebStationStruct data in m_ListWebStations )
			{//put to stream
				// The helper writes directly onto the stream, right after the count written by the
				// writer, so entries follow the count with nothing in between.
				PutInfoStructToStream( ref stream, data );
			}
		}

		public void FromStream( ref MemoryStream stream )
		{
			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryReader r = new BinaryReader( stream, encoding );

			//Get number of list entries
			int iCount = r.ReadInt32( );

			// Entries are appended to m_ListWebStations, so reading into a non-empty list keeps
			// the old entries ahead of the new ones.
			for ( int i=0; i< iCount; i++ )
			{
				WebStationStruct data = new WebStationStruct( );
				// The struct is a value type, so it is passed by ref; this lets the helper fill
				// this local before it is added.
				GetInfoStructFromStream( ref stream, ref data );

				//add it to list
				m_ListWebStations.Add( data );
			}

		}

		////methods
		public void AddWebStation( WebStationStruct station )
		{
			// There is no duplicate check, so the same station can be added more than once and
			// will be sent that many times.
			m_ListWebStations.Add( station );
		}

		public List<WebStationStruct> GetWebStationsList( )
		{
			// Returns the live list, not a copy. Changes made through it alter what is serialized
			// next.
			return m_ListWebStations;
		}
		
		////private methods
		private int GetInfoStructSize( WebStationStruct data )
		{
			int iSize = 0;

			//m_strStnName & m_strStnUrl
			iSize += Serializer.StringSize( data.m_strStnName );
			iSize += Serializer.StringSize( data.m_strStnUrl );

			return iSize;
		}
		
		private void PutInfoStructToStream( ref MemoryStream stream, WebStationStruct data )
		{
			Serializer.StringToStream( data.m_strStnName, stream );
			Serializer.StringToStream( data.m_strStnUrl, stream );
		}

		private void GetInfoStructFromStream( ref MemoryStream stream, ref WebStationStruct data )
		{
			Serializer.StringFromStream( ref data.m_strStnName, stream );
			Serializer.StringFromStream( ref data.m_strStnUrl, stream );
		}
	}
}
