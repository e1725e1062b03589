/*
 * Describes a report generation request for batches and converts it to and from a binary stream.
 * The layout starts with five ints: OpType, m_iBatchCnt, m_nGenRequestSource, one combined
 * format-and-target flag word, and m_iCntDuration. After them come the duration flag, six strings,
 * the item list, the web parameters and UserName. GetStreamSize counts exactly these parts, so a
 * field added to one of the three methods must be added to the other two at the same position.
 */
using System;
using System.IO;
using System.Text;
using Nordemex.Core.Data;
using Nordemex.Core.Generation;
using Nordemex.Report;

namespace Nordemex.RemoteCommand
{
    /// <summary>
    /// Generate Report
    /// </summary>
    public class CmdGenBatchRep : Cmd
    {
        /// <summary>
        /// Invalid (0) is the value the constructor sets until the caller picks one of the batch
        /// modes.
        /// </summary>
        public enum OperationType
        {
            
            Invalid = 0,
            BatchAbsolute = 221,
            BatchRelative = 222,
            BatchGolden = 223
        }

        public CmdGenBatchRep.OperationType OpType;

        public GenRequestSource m_nGenRequestSource;

        /// <summary>
        /// ToStream ORs this mask and m_TargetMask into a single int, and FromStream picks each
        /// known flag back out of that int. A bit shared by a FormatType flag and a TargetType flag
        /// would therefore come back set in both masks.
        /// </summary>
        public FormatType m_FormatMask;
        public TargetType m_TargetMask;

        public int m_iBatchCnt;
        public bool m_bDuration;
        public int m_iCntDuration;

        public string m_strRepName;
        public string m_strInstName;
        public string m_strBatchDefName;
        public string m_strBatchIDStart;
        public string m_strBatchIDEnd;
        public string m_strRelBatchDef;

        /// <summary>
        /// Itemliste der zu genererierenden Objektgruppe
        /// </summary>
        private ItemList m_itemList = new ItemList();
        /// <summary>
        /// Assigning null does not store null. Instead the current list is emptied and reset to an
        /// invalid data source with an empty name, so itemList is never null when GetStreamSize or
        /// the stream methods use it. Any other value replaces the list by reference.
        /// </summary>
        public ItemList itemList
        {
            get
            {
                return m_itemList;
            }
            set
            {
                if (value == null)
                {
                    m_itemList.Items.Clear();
                    m_itemList.DsType = DataSourceType.Invalid;
                    m_itemList.DsName = "";
                }
                else
                    m_itemList = value;
            }
        }

        /// <summary>
        /// Variablen der Webseitensteuerung
        /// </summary>      
        public CmdVariableParams m_webParams = new CmdVariableParams();

        public string UserName = "";

        public CmdGenBatchRep()
        {
            Type = CmdType.GenBatch;
            OpType = OperationType.Invalid;

            m_nGenRequestSource = GenRequestSource.Unset;

            // Web (HTML) is the default format; the target mask keeps its enum default value of 0.
            m_FormatMask = FormatType.Web;
            m_iBatchCnt = 0;
            m_strRepName = "";
            m_strInstName = "";
            m_strBatchDefName = "";
            m_strBatchIDStart = "";
            m_strBatchIDEnd = "";
            m_strRelBatchDef = "";
            m_bDuration = false;
            m_iCntDuration = 1;
        }

        /// <summary>
        /// Each 4 is one int written by BinaryWriter.Write. The remaining sizes come from
        /// Serializer, the item list and the web parameters, and each must match what its own write
        /// call produces.
        /// </summary>
        public override int GetStreamSize()
        {
            return
                4                                       // OpType enum
              + 4                                       // m_iBatchCnt
              + 4                                       // GenRequestSource
              + 4                                       // Format+Target-Flags
              + 4                                       // m_iCntDuration
              + Serializer.BoolSize()                   // m_bDuration
              + Serializer.StringSize(m_strRepName)
              + Serializer.StringSize(m_strInstName)
              + Serializer.StringSize(m_strBatchDefName)
              + Serializer.StringSize(m_strBatchIDStart)
              + Serializer.StringSize(m_strBatchIDEnd)
              + Serializer.StringSize(m_strRelBatchDef)
              + Serializer.GetStreamSize(this.itemList)
              + m_webParams.GetStreamSize()
              + Serializer.StringSize(UserName);
        }

        /// <summary>
        /// A null stream makes this a no-op. The writer is left undisposed, because disposing a
        /// BinaryWriter would also close the caller's stream.
        /// </summary>
        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            
            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, enc);
            writer.Write((int)OpType);
            writer.Write(m_iBatchCnt);
            writer.Write((int)m_nGenRequestSource);

            // Format and target flags share one int on the wire; FromStream splits this fourth int
            // back into both masks.
            int std_param_int = (int)m_FormatMask | (int)m_TargetMask;

            writer.Write(std_param_int);

            writer.Write(m_iCntDuration);

            Serializer.BoolToStream(m_bDuration, stream);
            Serializer.StringToStream(m_strRepName, stream);
            Serializer.StringToStream(m_strInstName, stream);
            Serializer.StringToStream(m_strBatchDefName, stream);
            Serializer.StringToStream(m_strBatchIDStart, stream);
            Serializer.StringToStream(m_strBatchIDEnd, stream);
            Serializer.StringToStream(m_strRelBatchDef, stream);
            // The item list and web parameters go through the writer, while the strings go
            // straight to the stream. Both paths advance the same MemoryStream, so the bytes land
            // in call order.
            Serializer.ToStream(writer, itemList);
            m_webParams.ToStream(writer);
            Serializer.StringToStream(UserName, stream);
        }

        /// <summary>
        /// Reads fields in exactly the order ToStream writes them. The item list is read into the
        /// current itemList object, which Serializer.FromStream receives as its target.
        /// </summary>
        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            
            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, enc);
            OpType = (CmdGenBatchRep.OperationType)reader.ReadInt32();
            m_iBatchCnt = reader.ReadInt32();
            m_nGenRequestSource = (GenRequestSource)reader.ReadInt32();

            int std_param_int = reader.ReadInt32();

            // Only the GenerateDirect, Web (HTML) and Mhtml bits are taken over; any other bit in the
            // int is dropped.
            m_FormatMask = FormatType.Unknown;
            // Each step tests one flag. For example, if the int has the Web bit set, std_param_int
            // & Web yields Web and the OR adds it to the mask; otherwise it yields 0 and the mask
            // stays as it was.
            m_FormatMask = m_FormatMask | (FormatType)(std_param_int & (int)FormatType.GenerateDirect);
            m_FormatMask = m_FormatMask | (FormatType)(std_param_int & (int)FormatType.Web);
            m_FormatMask = m_FormatMask | (FormatType)(std_param_int & (int)FormatType.Mhtml);

            // Target flags are picked from the same int; only Web, File and Printer
            // survive.
            m_TargetMask = TargetType.Unset;
            m_TargetMask = m_TargetMask | (TargetType)(std_param_int & (int)TargetType.Web);
            m_TargetMask = m_TargetMask | (TargetType)(std_param_int & (int)TargetType.File);
            m_TargetMask = m_TargetMask | (TargetType)(std_param_int & (int)TargetType.Printer);

            // m_iCntDuration is the fifth int, read after the flag word and before any Serializer
            // field.
            m_iCntDuration = reader.ReadInt32();

            Serializer.BoolFromStream(ref m_bDuration, stream);
            Serializer.StringFromStream(ref m_strRepName, stream);
            Serializer.StringFromStream(ref m_strInstName, stream);
            Serializer.StringFromStream(ref m_strBatchDefName, stream);
            Serializer.StringFromStream(ref m_strBatchIDStart, stream);
            Serializer.StringFromStream(ref m_strBatchIDEnd, stream);
            Serializer.StringFromStream(ref m_strRelBatchDef, stream);
            Serializer.FromStream(reader, itemList);
            m_webParams.FromStream(reader);
            Serializer.StringFromStream(ref UserName, stream);
        }
    }
}
