/*
 * Answers a web information request with an enabled flag followed by the list of web stations. The
 * flag is written through Serializer and the list writes itself onto the same stream.
 */
using System.IO;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
	public class ResultInfoWeb : ResultCmd
	{
		public bool m_bWebEnabled;	//The telegram is only valid if WebEnabled is true!
        public WebStationsList m_listWeb;


		public ResultInfoWeb()
		{
			m_bWebEnabled = false;
			m_listWeb = new WebStationsList( );
		}

		public override int GetStreamSize()
		{
			// The size is the flag as sized by Serializer plus the list's count and entries.
			return Serializer.BoolSize( ) + m_listWeb.GetStreamSize( );
		}

		public override void ToStream( MemoryStream stream )
		{
			if ( stream == null )
				return;

			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryWriter w = new BinaryWriter( stream, encoding );

            Nordemex.Core.Data.Serializer.BoolToStream(m_bWebEnabled, stream);
			m_listWeb.ToStream( ref stream );
		}

		public override void FromStream( MemoryStream stream )
		{
			if ( stream == null  )
				return;

			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryReader r = new BinaryReader( stream, encoding );

            Nordemex.Core.Data.Serializer.BoolFromStream(ref m_bWebEnabled, stream);
			// The flag must be read first, then the list. The list's entries are appended to the
			// existing m_listWeb.
			m_listWeb.FromStream( ref stream );
		}
	}
}
