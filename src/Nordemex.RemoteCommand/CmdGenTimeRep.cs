/*
 * Requests a time-based report generation. Besides the report and instance names, item list,
 * variable parameters and user name, it carries a duration, day/hour/minute/second offsets, start
 * and end filter values with their texts, a fixed time definition and a UTC flag. The operation
 * code chooses among fixed, absolute and relative timing; this class only stores and transports
 * the values. As with the plain report command, the format and target masks share one Int32.
 * GetStreamSize, ToStream and FromStream must list the fields in one order, which differs from the
 * order they are declared in.
 */
using System;
using System.Text;
using System.IO;
using Nordemex.Core.Generation;
using Nordemex.Core.Data;
using System.Runtime.InteropServices;	// for DLLs stuff

namespace Nordemex.RemoteCommand
{
	public class CmdGenTimeRep : Cmd
	{
		////enumerations

        public enum OperationType { Invalid = 0, TimeFixed = 211, TimeAbsolute = 212, TimeRelative = 213 };


		////members
		public OperationType OpType;
        public Nordemex.Report.GenRequestSource m_nGenRequestSource;                      //where report generation is requested from (nordemex, rtm, web_form, web_charecter, web_table, distributed_nordemex)
        public Nordemex.Report.FormatType m_FormatMask;                                   //pdf, xls, rtf, dxf, bmp, txt, mht, bin, csv
        public Nordemex.Report.TargetType m_TargetMask;                                   //print, file, blob, html, tcp, smtp, ftp, directory

        //report generation params
        public bool m_bDuration;
        public int m_iDurationUnit;
        public int m_iDurationCnt;

        public int m_iOffsetDay;
        public int m_iOffsetHour;
        public int m_iOffsetMinute;
        public int m_iOffsetSecond;
                
        public string m_strRepName;
        public string m_strInstName;
        
        public int m_iFilterStartTime;
        public string m_strStartTime;
        public int m_iFilterEndTime;
        public string m_strEndTime;
        public string m_strFixTimeDef;

        public bool m_bUTCTime;

        /// <summary>
        /// Assigning null empties the current list in place and resets its data source instead of
        /// replacing it, so shared references see the change.
        /// </summary>
        public ItemList itemList
        {
            get { return m_itemList; }
            set
            {
                if (null != value)
                {
                    m_itemList = value;
                }
                else
                {//clear itemlist
                    m_itemList.Items.Clear();
                    m_itemList.DsType = DataSourceType.Invalid;
                    m_itemList.DsName = "";
                }
            }
        }

        public CmdVariableParams m_webParams = new CmdVariableParams();

        public string UserName = "";

        private ItemList m_itemList = new ItemList();

		////constructor
		public CmdGenTimeRep() : base()
		{
			Type = CmdType.GenTime;
			OpType = OperationType.Invalid;
            m_nGenRequestSource = Nordemex.Report.GenRequestSource.Unset;
            // m_TargetMask and m_bUTCTime keep their zero defaults: no target bits, and false.
            m_FormatMask	= Nordemex.Report.FormatType.Pdf;
			m_strRepName	= "";
			m_strInstName	= "";
			
			m_strStartTime	= "";
			m_strEndTime	= "";
			m_strFixTimeDef	= "";
			
			m_bDuration		= false;
			// Duration unit and count start at 1 while m_bDuration is false, so a default command
			// carries a unit and count with duration switched off.
			m_iDurationUnit	= 1;
			m_iDurationCnt	= 1;

			m_iOffsetDay	= 0;
			m_iOffsetHour	= 0;
			m_iOffsetMinute	= 0;
			m_iOffsetSecond	= 0;

			m_iFilterStartTime = 0;
			m_iFilterEndTime = 0;
		}

		////overrides
		public override int GetStreamSize()
		{
			//duration(bool + int + int), offsets(int + int + int + int), strRepName, strInstName, strStartTime, strEndTime, strFixTimeDef, bUTCTime, 
            //itemList, webParams, UserName
            // + direction
            return 4 + 4 + 4 + 4+4+4+4 + Serializer.BoolSize() + 4+4+4+4 + Serializer.StringSize(m_strRepName) + Serializer.StringSize(m_strInstName) + Serializer.StringSize(m_strStartTime) +
				Serializer.StringSize(m_strEndTime) + Serializer.StringSize(m_strFixTimeDef) + Serializer.BoolSize() + Serializer.GetStreamSize(itemList) +
                m_webParams.GetStreamSize() + Serializer.StringSize(UserName);
		}

		/// <summary>
		/// Writes eleven Int32s and two bools around five strings. The first seven Int32s come
		/// first, then m_bDuration, then four more Int32s, which GetStreamSize counts as 28 +
		/// BoolSize + 16 bytes.
		/// </summary>
		public override void ToStream(System.IO.MemoryStream stream)
		{
			if (stream == null)
				return;

			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryWriter w = new BinaryWriter( stream, encoding );

			w.Write( (Int32)OpType);
            w.Write((Int32)m_nGenRequestSource);
            // Format and target bits are ORed into one word; reading them back apart relies on the
            // two enums not sharing bits.
            Int32 iOutput = (Int32)m_FormatMask | (Int32)m_TargetMask;
            w.Write(iOutput);
			w.Write( m_iOffsetDay );
			w.Write( m_iOffsetHour );
			w.Write( m_iOffsetMinute );
			w.Write( m_iOffsetSecond );
			// Booleans go through Serializer on the stream, not through the writer, so their size
			// is whatever Serializer.BoolSize reports.
			Serializer.BoolToStream( m_bDuration,stream );
			w.Write( m_iDurationUnit );
			w.Write( m_iDurationCnt );
			w.Write( m_iFilterStartTime );
			w.Write( m_iFilterEndTime );
			Serializer.StringToStream(m_strRepName,stream);
			Serializer.StringToStream(m_strInstName,stream);
			Serializer.StringToStream(m_strStartTime,stream);
			Serializer.StringToStream(m_strEndTime,stream);
			Serializer.StringToStream(m_strFixTimeDef,stream);
			Serializer.BoolToStream( m_bUTCTime,stream );
			Serializer.ToStream( w, itemList );
            m_webParams.ToStream(w);
            Nordemex.Core.Data.Serializer.StringToStream(UserName, stream);
		}

		public override void FromStream(System.IO.MemoryStream stream)
		{
			if (stream == null)
				return;

			ASCIIEncoding encoding = new ASCIIEncoding();
			BinaryReader r = new BinaryReader( stream, encoding );

			OpType = (OperationType)r.ReadInt32();
            m_nGenRequestSource = (Nordemex.Report.GenRequestSource)r.ReadInt32();
            Int32 iOutput = r.ReadInt32();
            // Splits the combined word the same way as the plain report command. Only the Txt, Pdf
            // and Excel format bits and the File, App and Web target bits survive.
            m_FormatMask = Nordemex.Report.FormatType.Unknown;
            m_FormatMask |= (Nordemex.Report.FormatType)(iOutput & (Int32)Nordemex.Report.FormatType.Txt);
            m_FormatMask |= (Nordemex.Report.FormatType)(iOutput & (Int32)Nordemex.Report.FormatType.Pdf);
            m_FormatMask |= (Nordemex.Report.FormatType)(iOutput & (Int32)Nordemex.Report.FormatType.Excel);
            m_TargetMask = Nordemex.Report.TargetType.Unset;
            m_TargetMask |= (Nordemex.Report.TargetType)(iOutput & (Int32)Nordemex.Report.TargetType.File);
            m_TargetMask |= (Nordemex.Report.TargetType)(iOutput & (Int32)Nordemex.Report.TargetType.App);
            m_TargetMask |= (Nordemex.Report.TargetType)(iOutput & (Int32)Nordemex.Report.TargetType.Web);
			m_iOffsetDay = r.ReadInt32();
			m_iOffsetHour = r.ReadInt32();
			m_iOffsetMinute = r.ReadInt32();
			m_iOffsetSecond = r.ReadInt32();	
			// This read must sit between the offsets and the duration unit, as in ToStream. Moving
			// any read shifts every field after it.
			Serializer.BoolFromStream(ref m_bDuration,stream );
			m_iDurationUnit = r.ReadInt32();
			m_iDurationCnt = r.ReadInt32();
			m_iFilterStartTime = r.ReadInt32();
			m_iFilterEndTime = r.ReadInt32();	
			Serializer.StringFromStream(ref m_strRepName,stream);
			Serializer.StringFromStream(ref m_strInstName,stream);
			Serializer.StringFromStream(ref m_strStartTime,stream);
			Serializer.StringFromStream(ref m_strEndTime,stream);
			Serializer.StringFromStream(ref m_strFixTimeDef,stream);
			Serializer.BoolFromStream( ref m_bUTCTime,stream );
			// Fills the existing itemList instance rather than replacing it.
			Serializer.FromStream( r, itemList );
            m_webParams.FromStream(r);
            Nordemex.Core.Data.Serializer.StringFromStream(ref UserName, stream);

		}

	}
}
