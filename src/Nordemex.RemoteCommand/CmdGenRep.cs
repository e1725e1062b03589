/*
 * Requests report generation from a remote side. It carries the report and instance names, a time,
 * a trigger id, web elements, an item list, variable parameters and a user name. The operation,
 * the request source and the output settings go first as Int32s, with the format and target masks
 * packed into one word by bitwise OR and split again on read. ToStream and FromStream mix a
 * BinaryWriter or BinaryReader with Serializer helpers that act on the same stream, so both must
 * keep the same field order, and GetStreamSize must count the same fields.
 */
using System;
using System.Text;
using System.IO;
using Nordemex.Core;
using Nordemex.Core.Generation;
using Nordemex.Core.Data;
using System.Runtime.InteropServices;	// for DLLs stuff

namespace Nordemex.RemoteCommand
{
	public class CmdGenRep : Cmd
	{
		////enumerations
        public enum OperationType { Unknown = 0, GenRep = 201, GenRepTagReplace = 202 };

		////members
        public OperationType m_iOperationType;
        public Nordemex.Report.GenRequestSource m_nGenRequestSource;                      //where report generation is requested from (nordemex, rtm, web_form, web_charecter, web_table)
        public Nordemex.Report.FormatType m_FormatMask;                                   //pdf, xls, rtf, dxf, bmp, txt, mht, bin, csv
        public Nordemex.Report.TargetType m_TargetMask;                                   //print, file, blob, html, tcp, smtp, ftp, directory
        
        public string m_strRepName;
        public string m_strInstName;
		
		public System.DateTime currTime;
		public WebElementList WebElements = new WebElementList( );
		
		////Properties		
		public string TriggerId
		{
			// Returns the text form of the stored Guid.
			get{ return _TriggerId.ToString(); }
			// An empty string leaves the current id unchanged. Any other value is parsed by the
			// Guid constructor, which throws FormatException if the text is not a Guid.
			set {if( value.Length > 0 ) _TriggerId = new System.Guid(value); }
		}

		public ItemList itemList
        {
            get { return m_itemList; }
            // Assigning null does not drop the list. It empties the existing instance in place and
            // resets its data source, so any other reference to that same ItemList sees it
            // cleared.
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

		////member variables
		protected System.Guid _TriggerId = new System.Guid();
        private ItemList m_itemList = new ItemList();
        public CmdVariableParams m_webParams = new CmdVariableParams();
        public string UserName = "";

		////constructor
		public CmdGenRep() : base()
		{
			Type = CmdType.GenRep1;
			m_iOperationType = OperationType.Unknown;
            m_nGenRequestSource = Nordemex.Report.GenRequestSource.Unset;
            // m_TargetMask is not set here and keeps the enum's zero value, while the format
            // starts as Pdf.
            m_FormatMask = Nordemex.Report.FormatType.Pdf;
            m_strRepName = "";
			m_strInstName = "";
			currTime = new System.DateTime( 1970, 2, 1);
		}

		////overrides
		public override int GetStreamSize()
		{
			// The 12 bytes are the three leading Int32s: operation, request source and the
			// combined output word.
			return 12 + Serializer.StringSize(m_strRepName) + 
					   Serializer.StringSize(m_strInstName) +
					   Serializer.SystemtimeSize() + 
					   Serializer.GuidStreamSize(_TriggerId) +
					   WebElements.GetStreamSize() +
					   Serializer.GetStreamSize(itemList) +
                       m_webParams.GetStreamSize() +
                       Serializer.StringSize(UserName);
		}

		public override void ToStream( MemoryStream stream )
		{
			if ( stream == null )
				return;

            UTF8Encoding encoding = new UTF8Encoding();
			BinaryWriter w = new BinaryWriter( stream, encoding );

			w.Write( (Int32)m_iOperationType);
            w.Write((Int32)m_nGenRequestSource);
            // Format and target bits share one Int32. FromStream can separate them again only if
            // no bit is used by both enums.
            Int32 iOutput = (Int32)m_FormatMask | (Int32)m_TargetMask;
            w.Write(iOutput);
			Serializer.StringToStream(m_strRepName,stream);
			Serializer.StringToStream(m_strInstName,stream);
			Serializer.SystemtimeToStream(currTime,stream);
			Serializer.GuidToStream(_TriggerId,w);
			WebElements.ToStream(w);
			Serializer.ToStream( w, itemList );
            m_webParams.ToStream(w);
            Nordemex.Core.Data.Serializer.StringToStream(UserName, stream);
		}

		public override void FromStream(MemoryStream stream)
		{
			if ( stream == null  )
				return;

            UTF8Encoding encoding = new UTF8Encoding();
            BinaryReader r = new BinaryReader(stream, encoding);

            m_iOperationType = (OperationType)r.ReadInt32();
            m_nGenRequestSource = (Nordemex.Report.GenRequestSource)r.ReadInt32();
            Int32 iOutput = r.ReadInt32();
            // Each mask is rebuilt from zero. The format keeps only the Txt, Pdf and Excel bits,
            // and the target keeps File, App and Web; any other bit in the word is dropped. If
            // those bits are distinct, a word written as Pdf | File reads back as m_FormatMask =
            // Pdf and m_TargetMask = File.
            m_FormatMask = Nordemex.Report.FormatType.Unknown;
            m_FormatMask |= (Nordemex.Report.FormatType)(iOutput & (Int32)Nordemex.Report.FormatType.Txt);
            m_FormatMask |= (Nordemex.Report.FormatType)(iOutput & (Int32)Nordemex.Report.FormatType.Pdf);
            m_FormatMask |= (Nordemex.Report.FormatType)(iOutput & (Int32)Nordemex.Report.FormatType.Excel);
            m_TargetMask = Nordemex.Report.TargetType.Unset;
            m_TargetMask |= (Nordemex.Report.TargetType)(iOutput & (Int32)Nordemex.Report.TargetType.File);
            m_TargetMask |= (Nordemex.Report.TargetType)(iOutput & (Int32)Nordemex.Report.TargetType.App);
            m_TargetMask |= (Nordemex.Report.TargetType)(iOutput & (Int32)Nordemex.Report.TargetType.Web);
            Nordemex.Core.Data.Serializer.StringFromStream(ref m_strRepName, stream);
            Nordemex.Core.Data.Serializer.StringFromStream(ref m_strInstName, stream);
            Nordemex.Core.Data.Serializer.SystemtimeFromStream(ref currTime, stream);
            // The Guid and the later parts go through the reader, while the strings and the time
            // go through the stream itself. Both advance the same position, so the order here must
            // mirror ToStream exactly.
            Nordemex.Core.Data.Serializer.GuidFromStream(ref _TriggerId, r);
            WebElements.FromStream(r);
            // The existing itemList instance is passed in to be filled; no new list is created.
            Nordemex.Core.Data.Serializer.FromStream(r, itemList);
            m_webParams.FromStream(r);
            Nordemex.Core.Data.Serializer.StringFromStream(ref UserName, stream);
		}

	}
}
