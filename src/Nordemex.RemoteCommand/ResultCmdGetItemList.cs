/*
 * Returns a result code and a list of browse items. They are serialized as the code, the item
 * count, then each item in order.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
	public class ResultCmdGetItemList : ResultCmd
	{
        static private System.Text.UTF8Encoding m_encoding = new System.Text.UTF8Encoding();

        public ResultCmdGetItemList()
		{
            Rc = Err.Ok;
		}

		public override int GetStreamSize()
		{
			// With an empty list the size is just these 8 bytes. Each item adds what
			// Serializer.GetStreamSize reports for it.
			int iByteSize = 4; //Rc
			iByteSize += 4; //length of following array (number of BrowseItems)
			
			//add all byte size of BrowseItem objects
			foreach (BrowseItem item in itemList)
			{
				iByteSize += Serializer.GetStreamSize(item);
			}

			return iByteSize;
		}

		public override void ToStream( MemoryStream stream )
		{
			if ( stream == null )
				return;

			BinaryWriter writer = new BinaryWriter( stream, m_encoding );

			writer.Write( (Int32)Rc );
			writer.Write( itemList.Count );
			foreach (BrowseItem item in itemList)
			{
                // Each item writes itself through the shared writer, so the items follow the count
                // back to back.
                item.ToStream(writer);
			}
		}

		public override void FromStream( MemoryStream stream )
		{
			if ( stream == null  )
				return;

			BinaryReader reader		= new BinaryReader( stream, m_encoding );
            this.Rc = (Err)reader.ReadInt32();

			int listCount = reader.ReadInt32();
			// Items are appended to itemList without clearing it first. Reading into an instance
			// that already holds items keeps those earlier entries.
			for (int i=0;i<listCount;i++)
			{
				BrowseItem item = new BrowseItem();
				item.FromStream(reader);
				itemList.Add(item);
			}
		}

		
		public List< BrowseItem > itemList = new List< BrowseItem >( );

        public Err Rc { get; set; }
	}
}
