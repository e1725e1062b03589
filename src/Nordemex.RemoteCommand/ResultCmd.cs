/*
 * Defines the messages of a remote command protocol: classes derived from Cmd are requests that
 * carry a CmdType set in their constructor, and classes derived from ResultCmd are replies, and
 * both get a Guid Id when constructed. Each message serialises itself by hand: GetStreamSize sums
 * the bytes of its fields, ToStream writes those fields to a MemoryStream in a fixed order, and
 * FromStream reads them back in that same order, so the three methods have to change together.
 * Fields go out through a BinaryWriter or through Serializer calls on the same stream or writer,
 * and nested lists and definitions write themselves inline at their turn. Several commands carry
 * an operation code numbered just above their CmdType value to pick a sub-operation. Most ToStream
 * and FromStream methods do nothing when handed a null stream. InstanceInfoList is a standalone
 * list that follows the same size, write and read pattern.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
  // Long generation requests will need to be handled in as background tasks.
  // So each Command needs and id and the ResultCmd must also include the Id.
  // Completion state is to indicate if all operations, both the request initially and the return
  // is complete or not.
  public abstract class ResultCmd
  {
    /// <summary>
    /// CompletionState exposes these as their numeric values, so any caller comparing plain ints
    /// depends on 200 and 210 staying as they are.
    /// </summary>
    public enum State
    {
      Complete = 200,
      Inprogress = 210
    };

    /// <summary>
    /// Every result starts as Complete with InternalRc 0 and a fresh random Id; a handler can
    /// overwrite Id afterwards through the public setter.
    /// </summary>
    public ResultCmd()
    {
      internalRc = 0;
      completionState = State.Complete;
      
      id = System.Guid.NewGuid();
    }
    /// <summary>
    /// Subclasses keep these three in step: GetStreamSize adds one term per field that ToStream
    /// writes, and FromStream reads the same fields in the same order, so a field added to one but
    /// not the others shifts every later field to the wrong offset. None of the subclasses in this
    /// file write InternalRc, CompletionState or Id in ToStream.
    /// </summary>
    public abstract int GetStreamSize();
    public abstract void ToStream(MemoryStream stream);
    public abstract void FromStream(MemoryStream stream);

    private int internalRc;

    private State completionState;

    private Guid id;

    // Public interface
    public int InternalRc
    {
      get { return (internalRc); }
      set { internalRc = value; }
    }


    public Guid Id
    {
      get { return id; }
      set { id = value; }
    }

    /// <summary>
    /// The setter casts any int to State without checking it, so a value other than 200 or 210 is
    /// stored and returned unchanged.
    /// </summary>
    public int CompletionState
    {
      get { return (int)completionState; }
      set { completionState = (State)value; }
    }

  }

  /// <summary>
  /// Carries a file back to the caller: a return code, the file name, a declared byte count and
  /// then the raw bytes.
  /// </summary>
  public class ResultCmdGetRepFile : ResultCmd
  {
    public int Rc { get; set; }
    public string FileName { get; set; }
    public int BufferSize { get; set; }
    public byte[] Buffer { get; set; }

    public ResultCmdGetRepFile()
    {
      Rc = 0;
      FileName = "";
      BufferSize = 0;
      Buffer = new byte[0];
    }
    /// <summary>
    /// Worked example: with a file name of serialized size s and BufferSize 10, the result is 4 + s
    /// + 4 + 10. The count uses BufferSize, not Buffer.Length, so the two have to agree for the
    /// figure to match what ToStream writes.
    /// </summary>
    public override int GetStreamSize()
    {
      int size = 4;  // Rc
      size += Serializer.StringSize(FileName);
      size += 4;
      size += BufferSize;
      return (size);
    }
    public override void ToStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      // A BinaryWriter's encoding only affects string and char writes; this writer only writes
      // integers and raw bytes, and FileName goes through Serializer on the stream itself.
      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      // The writer is not disposed; disposing a BinaryWriter would also close the caller's stream.
      BinaryWriter writer = new BinaryWriter(stream, encoding);
      writer.Write(Rc);
      // Serializer writes to the stream directly between two writer calls; the BinaryWriter pushes
      // each primitive to the stream as it is written, so the bytes land in call order.
      Serializer.StringToStream(FileName, stream);
      writer.Write(BufferSize);
      // Write(byte[]) adds no length prefix; the BufferSize written just before is what tells
      // FromStream how many bytes follow.
      writer.Write(Buffer);
    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryReader reader = new BinaryReader(stream, encoding);
      // ReadInt32 consumes exactly four bytes, so the stream position is at the file name when
      // Serializer reads the stream directly next.
      Rc = reader.ReadInt32();
      // A temporary is used because FileName is a property and C# can't pass a property by ref.
      String strTmp = "";
      Serializer.StringFromStream(ref strTmp, stream);
      FileName = strTmp;
      BufferSize = reader.ReadInt32();
      // ReadBytes returns a shorter array when the stream ends early and throws when the count is
      // negative, so after a truncated read Buffer.Length can be less than BufferSize.
      Buffer = reader.ReadBytes(BufferSize);
    }

  }
    /// <summary>
    /// Any communicated object should be a dirived class of 'Cmd'
    /// </summary>
  public abstract class Cmd
  {
    /// <summary>
    /// Values are grouped by hundreds per area, and several commands define their own operation
    /// codes just above their value here, e.g. Reload 120 with reload operations 121 to 124, or
    /// DBatchCtl 830 with operations 831 to 834.
    /// </summary>
    public enum CmdType
    {
      Invalid = 0,

      // System commands
      Start = 100,
      Stop = 110,
      Reload = 120,

      // Report front-end commands
      GenRep = 200,
      GenTime = 210,
      GenBatch = 220,
      GetGenRqState = 230,
      GenRep1 = 240,
      InfoSys = 300,

      InfoRep = 310,
      InfoBatch = 320,
      InfoFilter = 330,
      InfoUM = 340,
      InfoWeb = 350,
      InfoFile = 360,
      InfoProj = 370,
      InfoProjWeb = 380,
      InfoBatchIdList = 390,

      MveInfo = 400,
      MveData = 410,

      InfoGetRepFile = 600,
      MrcInfo = 620,
      MrcData = 630,
      DsList = 640,
      ItemList = 650,

      //ReportServer Commands
      /// <summary>
      /// Request for a generation of a report immediately.
      /// </summary>
      WebRep = 700,
      /// <summary>
      /// Request for the state of a web report generation.
      /// </summary>
      WebRepRqState = 710,

      GetRepObjVal = 720,
      GetRepObjValRqState = 730,

      // DataBatch
      DBatchUM = 800,
      DBatchGetBatchDefs = 810,
      DBatchGetBatchInfo = 820,
      DBatchCtl = 830,
      DBatchMessageCtl = 840,

      //RepGen Controller Commands
      CtlGenRqQueue = 900,
    }

    /// <summary>
    /// Type stays Invalid until a subclass constructor sets it; each command class in this file
    /// sets its own CmdType there.
    /// </summary>
    public Cmd()
    {
      type = CmdType.Invalid;
      id = System.Guid.NewGuid();
    }
    /// <summary>
    /// Same contract as on ResultCmd: size, write and read cover the same fields in the same order;
    /// Type and Id are not written by any subclass shown here.
    /// </summary>
    public abstract int GetStreamSize();
    public abstract void ToStream(MemoryStream stream);
    public abstract void FromStream(MemoryStream stream);

    private CmdType type;

    private Guid id;

    public CmdType Type
    {
      get { return type; }
      set { type = value; }
    }

    public Guid Id
    {
      get { return id; }
      set { id = value; }
    }

  }
  /// <summary>
  /// Request a web report generation to be returning immediatly after request is submited.
  /// </summary>
  public class CmdWebRep : Cmd
  {
    /// <summary>
    /// These codes sit just above CmdType.WebRep (700) and are written as the first four-byte int
    /// of the payload.
    /// </summary>
    public enum OperationType
    {
      Undefined = 0,
      GenRep = 701,
      SubmitData = 702,
      ValidateData = 703,
      SubmitCorrection = 704,
      Reset = 705  // Only intended for internal situations.
    }

    public OperationType OpType;
    public int TransferId = -1;
    public string ReportName = "";
    public string InstanceName = "";
    public string UserName = "";
    protected System.Guid _TriggerId = new System.Guid();
    /// <summary>
    /// A non-empty value has to be in a format the Guid constructor accepts or it throws
    /// FormatException; an empty string leaves the stored id unchanged, and null throws on the
    /// Length check. The getter returns the Guid's default hyphenated string form.
    /// </summary>
    public string TriggerId { set { if (value.Length > 0) _TriggerId = new System.Guid(value); } get { return _TriggerId.ToString(); } }
    public string SerializedState = "";
    public WebTemplateType TemplateType;
    public WebElementList WebElements = new WebElementList();

    public CmdWebRep()
      : base()
    {
      this.Type = CmdType.WebRep;
    }
    public override int GetStreamSize()
    {
      // 8 covers the two ints written first, OpType and TransferId; the fixed 4 further down is
      // TemplateType, also written as an int. The remaining terms follow ToStream's order.
      int iTmp = 8;
      iTmp += Serializer.StringSize(ReportName);
      iTmp += Serializer.StringSize(InstanceName);
      iTmp += Serializer.StringSize(UserName);
      iTmp += Serializer.GuidStreamSize(_TriggerId);
      iTmp += Serializer.StringSize(SerializedState);
      iTmp += 4; // Web template type.
      iTmp += WebElements.GetStreamSize();
      return (iTmp);
    }
    public override void ToStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      Encoding encoding = new UTF8Encoding();
      // The same writer instance is passed to every Serializer call and to WebElements, so every
      // field is appended at the writer's current position in turn.
      BinaryWriter writer = new BinaryWriter(stream, encoding);
      writer.Write((int)OpType);
      writer.Write(TransferId);
      Serializer.StringToStream(ReportName, writer);
      Serializer.StringToStream(InstanceName, writer);
      Serializer.StringToStream(UserName, writer);
      Serializer.GuidToStream(_TriggerId, writer);
      Serializer.StringToStream(SerializedState, writer);
      writer.Write((int)TemplateType);
      WebElements.ToStream(writer);
    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      Encoding encoding = new UTF8Encoding();
      BinaryReader reader = new BinaryReader(stream, encoding);
      // Enum casts do not validate, so an unknown operation code read from the stream is kept as
      // its raw number.
      OpType = (OperationType)reader.ReadInt32();
      TransferId = reader.ReadInt32();
      Serializer.StringFromStream(ref ReportName, reader);
      Serializer.StringFromStream(ref InstanceName, reader);
      Serializer.StringFromStream(ref UserName, reader);
      Serializer.GuidFromStream(ref _TriggerId, reader);
      Serializer.StringFromStream(ref SerializedState, reader);
      TemplateType = (WebTemplateType)reader.ReadInt32();
      WebElements.FromStream(reader);
    }
  }

  #region RemoteCommand
  /// <summary>
  /// Reply carrying an error code and an ordered list of strings.
  /// </summary>
  public class ResultCmdMrcInfo : ResultCmd
  {
    /// <summary>
    /// One static UTF-8 encoding is shared by every reader and writer this class creates.
    /// </summary>
    private static System.Text.UTF8Encoding m_encoding = new System.Text.UTF8Encoding();

    public Err m_RetCode;
    public List<string> m_ResultList;


    public ResultCmdMrcInfo()
    {
      m_RetCode = Err.Ok;
      m_ResultList = new List<string>();
    }

    public override int GetStreamSize()
    {
      int iRet = 0;

      // Marshal.SizeOf of Int32 is 4, so the header is 8 bytes: the return code and the item
      // count. Worked example: two strings a and b give 8 + StringSize(a) + StringSize(b).
      iRet += Marshal.SizeOf(System.Type.GetType("System.Int32"));
      iRet += 4; // Count


      foreach (string strTemp in m_ResultList)
      {
        iRet += Serializer.StringSize(strTemp);
      }

      return (iRet);
    }
    public override void ToStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      // 8 byte aligned data
      BinaryWriter writer = new BinaryWriter(stream, m_encoding);
      writer.Write((int)m_RetCode);
      // The count goes before the items so FromStream knows how many strings to read.
      writer.Write(m_ResultList.Count);
      foreach (string strTemp in m_ResultList)
      {
        Serializer.StringToStream(strTemp, stream);
      }

    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      // 8 byte aligned data
      BinaryReader reader = new BinaryReader(stream, m_encoding);
      m_RetCode = (Err)reader.ReadInt32();

      int len = reader.ReadInt32();
      // Items are appended to m_ResultList without clearing it, so reading into an object that
      // already holds entries keeps the old ones ahead of the new; a count of zero or less reads
      // no strings.
      for (int i = 0; i < len; i++)
      {
        string strTemp = "";
        Serializer.StringFromStream(ref strTemp, stream);
        m_ResultList.Add(strTemp);
      }

    }

  }
  #endregion

  /// <summary>
  /// Request holding an operation code, a source name and a list of values; MveDataWrite 411 is the
  /// one code defined, just above CmdType.MveData 410.
  /// </summary>
  public class CmdMveData : Cmd
  {
    public enum CommandTypes
    {
      MveDataWrite = 411,
    }

    public int m_iOperationType;
    public String m_strSrcName;
    public MveValuesList m_MveValuesList;


    public CmdMveData()
    {
      Type = CmdType.MveData;
      m_iOperationType = 0;
      m_strSrcName = "";
      m_MveValuesList = new MveValuesList();
    }
    public override int GetStreamSize()
    {
      // Worked example: 4 for the operation int, plus the source name's serialized size, plus
      // whatever the values list reports for itself.
      return (4 + Serializer.StringSize(m_strSrcName) + m_MveValuesList.GetStreamSize());
    }
    public override void ToStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryWriter writer = new BinaryWriter(stream, encoding);
      writer.Write(m_iOperationType);
      Serializer.StringToStream(m_strSrcName, stream);
      // The list writes itself to the same stream right after the name, so its bytes start where
      // Serializer left the position.
      m_MveValuesList.ToStream(ref stream);
    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryReader reader = new BinaryReader(stream, encoding);
      m_iOperationType = reader.ReadInt32();
      Serializer.StringFromStream(ref m_strSrcName, stream);
      m_MveValuesList.FromStream(ref stream);
    }
  }
  #region RemoteCommand

  /// <summary>
  /// Request whose whole payload is one four-byte operation code.
  /// </summary>
  public class CmdInfoWeb : Cmd
  {
    public enum CommandTypes
    {
      /// <summary>
      /// Codes sit just above CmdType.InfoWeb (350); m_iOperationType is a plain int, so these are
      /// cast when assigned.
      /// </summary>
      WebEnabled = 351,
      WebStation = 352,
      WebEnabledAndStation = 353,
    }

    public int m_iOperationType;

    public CmdInfoWeb()
    {
      Type = CmdType.InfoWeb;
      m_iOperationType = 0;
    }
    public override int GetStreamSize()
    {
      return (4);
    }
    public override void ToStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      // 8 byte aligned data
      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryWriter writer = new BinaryWriter(stream, encoding);
      writer.Write(m_iOperationType);
    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryReader reader = new BinaryReader(stream, encoding);
      m_iOperationType = reader.ReadInt32();
    }
  }

  /// <summary>
  /// No header of its own: the stream holds only the report file list, so the size is exactly the
  /// list's size.
  /// </summary>
  public class ResultInfoFile : ResultCmd
  {
    public ReportFileList m_ReportFileList = new ReportFileList();

    public override int GetStreamSize()
    {
      return (m_ReportFileList.GetStreamSize());
    }
    public override void ToStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      // 8 byte aligned data
      m_ReportFileList.ToStream(ref stream);

    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      // 8 byte aligned data
      m_ReportFileList.FromStream(ref stream);
    }
  }
  /// <summary>
  /// Reply to a web report request holding a return code and a request id.
  /// </summary>
  public class ResultCmdWebRep : ResultCmd
  {
    public Err Rc;
    public System.Guid RqId = new System.Guid();

    public ResultCmdWebRep()
    {
      RqId = new System.Guid();
      Rc = Err.Undefined;   // 19 is for in progress.
    }

    public override int GetStreamSize()
    {
      // Worked example: 4 bytes for Rc plus GuidStreamSize(RqId), in the order ToStream writes
      // them.
      int Size = 4;   // Enough to store Rc.
      Size += Serializer.GuidStreamSize(RqId);
      return (Size);
    }

    public override void ToStream(MemoryStream stream)
    {
      Serializer.ToStream(stream, (Int32)Rc);
      Serializer.GuidToStream(stream, RqId);
    }
    public override void FromStream(MemoryStream stream)
    {
      // Rc is read into an Int32 temporary and then cast, because an enum field can't be passed by
      // ref where an Int32 is expected.
      Int32 tmp = 0;
      Serializer.FromStream(stream, ref tmp);
      Rc = (Err)tmp;
      Serializer.GuidFromStream(stream, ref RqId);
    }
  }

  public class CmdReload : Cmd
  {
    public int m_iOperationType;

    public enum CommandTypes
    {
      ReloadReport = 121,
      ReloadProject = 122,
      ReloadLogger = 123,
      ReloadGenerator = 124
    }

    /// <summary>
    /// Only the four-byte m_iOperationType is sent; it stays 0 until the caller sets one of the
    /// CommandTypes values.
    /// </summary>
    public CmdReload()
    {
      Type = Cmd.CmdType.Reload;
      m_iOperationType = 0;
    }
    public override int GetStreamSize()
    {
      return (4);
    }
    public override void ToStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      // 8 byte aligned data
      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryWriter writer = new BinaryWriter(stream, encoding);
      writer.Write(m_iOperationType);
    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      // 8 byte aligned data
      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryReader reader = new BinaryReader(stream, encoding);
      m_iOperationType = reader.ReadInt32();
    }
  }

  /// <summary>
  /// Request for data on one tag between a start and an end time; DataUpdate 631 is its only
  /// operation code, just above CmdType.MrcData 630.
  /// </summary>
  public class CmdMrcData : Cmd
  {
    public enum CommandTypes
    {
      DataUpdate = 631,
    }
    private static System.Text.UTF8Encoding m_encoding = new System.Text.UTF8Encoding();

    public CommandTypes m_OperationType;
    public String m_strTagName;
    public System.DateTime m_stStartTime;
    public System.DateTime m_stEndTime;

    public CmdMrcData()
    {
      Type = CmdType.MrcData;
      m_OperationType = CommandTypes.DataUpdate;
    }
    public override int GetStreamSize()
    {
      // Worked example: 4 for the operation int, the tag name's serialized size, and
      // SystemtimeSize once for each of the two times.
      int iRet = 4;
      iRet += Serializer.StringSize(m_strTagName);
      iRet += Serializer.SystemtimeSize();
      iRet += Serializer.SystemtimeSize();
      return (iRet);
    }
    public override void ToStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      // 8 byte aligned data
      BinaryWriter writer = new BinaryWriter(stream, m_encoding);
      writer.Write((int)m_OperationType);
      Serializer.StringToStream(m_strTagName, stream);
      // Start time is written before end time, and FromStream reads them back in that order.
      Serializer.SystemtimeToStream(m_stStartTime, stream);
      Serializer.SystemtimeToStream(m_stEndTime, stream);
    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      // 8 byte aligned data
      BinaryReader reader = new BinaryReader(stream, m_encoding);
      m_OperationType = (CommandTypes)reader.ReadInt32();
      Serializer.StringFromStream(ref m_strTagName, stream);
      Serializer.SystemtimeFromStream(ref m_stStartTime, stream);
      Serializer.SystemtimeFromStream(ref m_stEndTime, stream);
    }
  }

  #endregion

  /// <summary>
  /// Unlike CmdWebRep, the payload has no operation code or transfer id and starts directly with
  /// the report name.
  /// </summary>
  public class CmdGetRepObjVal : Cmd
  {
    protected Guid _TriggerId = new Guid();

    public string ReportName = "";
    public string InstanceName = "";
    /// <summary>
    /// Same rules as CmdWebRep.TriggerId: non-empty values are parsed as a Guid, an empty string
    /// keeps the current id.
    /// </summary>
    public string TriggerId { set { if (value.Length > 0) _TriggerId = new Guid(value); } get { return _TriggerId.ToString(); } }

    public WebElementList WebElements = new WebElementList();

    public CmdGetRepObjVal()
      : base()
    {
      Type = Cmd.CmdType.GetRepObjVal;
    }

    public override int GetStreamSize()
    {
      // No fixed-size header: two strings, the trigger Guid and the element list, in write order.
      int iSize = 0;
      iSize += Serializer.StringSize(ReportName);
      iSize += Serializer.StringSize(InstanceName);
      iSize += Serializer.GuidStreamSize(_TriggerId);
      iSize += WebElements.GetStreamSize();
      return (iSize);
    }

    public override void ToStream(MemoryStream stream)
    {
      if (stream != null)
      {
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        BinaryWriter writer = new BinaryWriter(stream, encoding);

        Serializer.StringToStream(ReportName, writer);
        Serializer.StringToStream(InstanceName, writer);
        Serializer.GuidToStream(_TriggerId, writer);

        WebElements.ToStream(writer);
      }
    }

    public override void FromStream(MemoryStream stream)
    {
      if (stream != null)
      {
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        BinaryReader reader = new BinaryReader(stream, encoding);

        Serializer.StringFromStream(ref ReportName, reader);
        Serializer.StringFromStream(ref InstanceName, reader);
        Serializer.GuidFromStream(ref _TriggerId, reader);
        WebElements.FromStream(reader);
      }
    }
  }
  public class CmdDBatchCtl : Cmd
  {
    /// <summary>
    /// Codes sit just above CmdType.DBatchCtl (830) and are written as the first four-byte int.
    /// </summary>
    public enum OperationType
    {
      Undefined = 0,
      GetBatchId = 831,
      StartBatch = 832,
      StopBatch = 833,
      RecordData = 834
    }

    public OperationType OpType;

    public DBatchBatchDefinition BatchDefInfo = new DBatchBatchDefinition();


    public CmdDBatchCtl()
      : base()
    {
      Type = CmdType.DBatchCtl;
    }

    public override int GetStreamSize()
    {
      int iSize = 0;
      iSize += sizeof(int);
      iSize += BatchDefInfo.GetStreamSize();
      return (iSize);
    }

    public override void ToStream(MemoryStream stream)
    {
      if (stream != null)
      {
        // The static encoding declared at the end of the class is initialised before the class's
        // static members are first used, so its position after these methods doesn't matter.
        BinaryWriter writer = new BinaryWriter(stream, CmdDBatchCtl.encoding);
        writer.Write((Int32)OpType);
        BatchDefInfo.ToStream(writer);
      }
    }

    public override void FromStream(MemoryStream stream)
    {
      if (stream != null)
      {
        BinaryReader reader = new BinaryReader(stream, CmdDBatchCtl.encoding);
        OpType = (OperationType)reader.ReadInt32();
        BatchDefInfo.FromStream(reader);
      }
    }

    /// <summary>
    /// One encoding instance is shared by every reader and writer this class creates.
    /// </summary>
    private static Encoding encoding = new System.Text.UTF8Encoding();
  }

  /// <summary>
  /// Reply with three feature flags, a client count and a list of stations, preceded by a return
  /// code.
  /// </summary>
  public class ResultCmdInfoProjWeb : ResultCmd
  {
    public bool WebEnabled { get; set; }
    public bool UmEnabled { get; set; }
    public bool MveEnabled { get; set; }

    public int WebClientCount { get; set; }

    public WebStationsList WebStnList { get; set; }

    /// <summary>
    /// Rc isn't set by the constructor, so it starts at the int default of 0.
    /// </summary>
    public int Rc { get; set; }

    public ResultCmdInfoProjWeb()
    {
      WebEnabled = false;
      UmEnabled = false;
      MveEnabled = false;

      WebClientCount = 0;
      WebStnList = new WebStationsList();
    }

    public override int GetStreamSize()
    {
      // Worked example: 4 for Rc, three BoolSize terms, 4 for WebClientCount, then the stations
      // list's own size, matching ToStream's order.
      int size = 0;
      size += 4;   // Rc
      size += Serializer.BoolSize();
      size += Serializer.BoolSize();
      size += Serializer.BoolSize();
      size += 4; // WebClientCount
      size += WebStnList.GetStreamSize();
      return (size);
    }
    public override void ToStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryWriter writer = new BinaryWriter(stream, encoding);
      writer.Write(Rc);
      Serializer.BoolToStream(WebEnabled, stream);
      Serializer.BoolToStream(UmEnabled, stream);
      Serializer.BoolToStream(MveEnabled, stream);
      writer.Write(WebClientCount);
      // The stations list writes itself to the same stream right after the client count.
      WebStnList.ToStream(ref stream);
    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryReader reader = new BinaryReader(stream, encoding);
      Rc = reader.ReadInt32();

      // One temporary is reused for all three flags because properties can't be passed by ref.
      Boolean tmpBool = false;
      Serializer.BoolFromStream(ref tmpBool, stream);
      WebEnabled = tmpBool;
      Serializer.BoolFromStream(ref tmpBool, stream);
      UmEnabled = tmpBool;
      Serializer.BoolFromStream(ref tmpBool, stream);
      MveEnabled = tmpBool;
      WebClientCount = reader.ReadInt32();
      WebStnList.FromStream(ref stream);
    }
  }
  public class ResultCmdDBatchMessageCtl : ResultCmd
  {
    public Err result = Err.Undefined;       // 19 = RPT_ERR_NOT_DONE.
    public List<DBatchMessage> Messages = new List<DBatchMessage>();

    public ResultCmdDBatchMessageCtl()
      : base()
    { }

    public override int GetStreamSize()
    {
      // Two ints, the result code and the message count, then each message adds its own size.
      int Size = sizeof(Int32) + sizeof(Int32);
      foreach (DBatchMessage Msg in Messages)
      {
        Size += Msg.GetStreamSize();
      }
      return (Size);
    }

    public override void ToStream(MemoryStream stream)
    {
      if (stream != null)
      {
        BinaryWriter writer = new BinaryWriter(stream, encoding);
        writer.Write((int)result);
        writer.Write(Messages.Count);
        foreach (DBatchMessage Info in Messages)
        {
          Info.ToStream(writer);
        }
      }
    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream != null)
      {
        BinaryReader reader = new BinaryReader(stream, encoding);
        result = (Err)reader.ReadInt32();
        int count = reader.ReadInt32();
        // The list is cleared first so reading replaces earlier content; a message whose
        // FromStream returns false is not added, so Messages.Count can end up below the count that
        // was read.
        Messages.Clear();
        for (int i = 0; i < count; i++)
        {
          DBatchMessage Info = new DBatchMessage();
          if (Info.FromStream(reader))
          {
            Messages.Add(Info);
          }
        }
      }
    }

    private static Encoding encoding = new System.Text.UTF8Encoding();
  }

  /// <summary>
  /// Reply holding a result code, a batch definition and a list of diagnostic strings.
  /// </summary>
  public class ResultCmdDBatchCtl : ResultCmd
  {
    public Err result = Err.Undefined;       // 19 = RPT_ERR_NOT_DONE.
    public DBatchBatchDefinition BatchDefInfo = new DBatchBatchDefinition();
    public List<string> DiagMessages = new List<string>();

    public ResultCmdDBatchCtl()
      : base()
    { }

    public override int GetStreamSize()
    {
      int Size = 0;
      // 4 for the result code, then the definition's size and the size of the string list, in the
      // order ToStream writes them.
      Size += sizeof(int);
      Size += BatchDefInfo.GetStreamSize();
      Size += Serializer.StringVectorSize(DiagMessages);
      return (Size);
    }

    public override void ToStream(MemoryStream stream)
    {
      if (stream != null)
      {
        BinaryWriter writer = new BinaryWriter(stream, encoding);
        writer.Write((int)result);
        BatchDefInfo.ToStream(writer);

        Serializer.StringVectortoStream(DiagMessages, writer);
      }
    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream != null)
      {
        BinaryReader reader = new BinaryReader(stream, encoding);
        result = (Err)reader.ReadInt32();

        BatchDefInfo.FromStream(reader);
        // DiagMessages is passed by ref, so the call is able to replace the list instance itself,
        // not just its contents.
        Serializer.StringVectorFromStream(ref DiagMessages, reader);
      }
    }

    private static Encoding encoding = new System.Text.UTF8Encoding();
  }

  public class ResultCmdCtlGenRqQueue : ResultCmd
  {
    public Err Result = Err.Undefined;   // 19 in progress.
    public List<InfoGenRq> Queue = new List<InfoGenRq>();

    public ResultCmdCtlGenRqQueue()
      : base()
    { }

    public override int GetStreamSize()
    {
      // The two ints cover Result and Queue.Count as written by ToStream; each queue entry then
      // adds its own size.
      int Size = sizeof(Int32);  // Also used to store the size of the queue.
      Size += sizeof(Int32);
      foreach (InfoGenRq Info in Queue)
      {
        Size += Info.GetStreamSize();
      }
      return (Size);
    }
    public override void ToStream(MemoryStream stream)
    {
      if (stream != null)
      {
        BinaryWriter writer = new BinaryWriter(stream, encoding);
        writer.Write((int)Result);
        writer.Write(Queue.Count);
        foreach (InfoGenRq Info in Queue)
        {
          Info.ToStream(writer);
        }
      }
    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream != null)
      {
        BinaryReader reader = new BinaryReader(stream, encoding);
        Result = (Err)reader.ReadInt32();
        // Entries are appended without clearing Queue, so reading into a reused object keeps its
        // earlier entries; a count of zero or less reads nothing past the header.
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
          InfoGenRq Inf = new InfoGenRq();
          Inf.FromStream(reader);
          Queue.Add(Inf);
        }
      }
    }

    private static Encoding encoding = new System.Text.UTF8Encoding();
  }

  /// <summary>
  /// A list of instance entries (name, description, last and next generation times) with its own
  /// size, write and read methods that take the stream by ref; it isn't derived from Cmd or
  /// ResultCmd.
  /// </summary>
  public class InstanceInfoList
  {
    public struct InstanceInfoStruct
    {
      public String m_strInstanceName;
      public String m_strInstanceDesc;
      public System.DateTime m_dtLastGenerationTime;
      public System.DateTime m_dtNextGenerationTime;
    };
    /// <summary>
    /// GetInstanceList hands out this same list, so changes made through it show up in the next
    /// ToStream.
    /// </summary>
    private List<InstanceInfoStruct> m_InstanceList;

    public InstanceInfoList()
    {
      m_InstanceList = new List<InstanceInfoList.InstanceInfoStruct>();
    }


    public int GetStreamSize()
    {
      int iRet = 0;

      // Marshal.SizeOf of Int32 is 4, for the entry count written first; each entry then adds its
      // own size.
      iRet += Marshal.SizeOf(System.Type.GetType("System.Int32"));
      foreach (InstanceInfoStruct stTemp in m_InstanceList)
      {
        iRet += GetInfoStructSize(stTemp);
      }
      return (iRet);
    }
    public void ToStream(ref MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryWriter writer = new BinaryWriter(stream, encoding);
      writer.Write(m_InstanceList.Count);
      foreach (InstanceInfoStruct stTemp in m_InstanceList)
      {
        PutInfoStructToStream(ref stream, stTemp);
      }
    }
    public void FromStream(ref MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryReader reader = new BinaryReader(stream, encoding);
      int iLen = reader.ReadInt32();
      for (int i = 0; i < iLen; i++)
      {
        // The struct is filled through ref into this local; Add then stores a copy of it in the
        // list.
        InstanceInfoStruct stTmp = new InstanceInfoStruct();
        GetInfoStructFromStream(ref stream, ref stTmp);
        m_InstanceList.Add(stTmp);
      }
    }
    public void AddInstance(InstanceInfoStruct instance)
    {
      m_InstanceList.Add(instance);
    }
    public List<InstanceInfoStruct> GetInstanceList()
    {
      return (m_InstanceList);
    }

    private int GetInfoStructSize(InstanceInfoStruct data)
    {
      int iRet = 0;
      iRet += Serializer.StringSize(data.m_strInstanceName);
      iRet += Serializer.StringSize(data.m_strInstanceDesc);
      // Each time is counted as eight 2-byte fields, 16 bytes, so an entry with name size a and
      // description size b adds a + b + 32.
      iRet += 8 * sizeof(short);
      iRet += 8 * sizeof(short);
      return (iRet);
    }
    private void PutInfoStructToStream(ref MemoryStream stream, InstanceInfoStruct data)
    {
      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryWriter writer = new BinaryWriter(stream, encoding);
      Serializer.StringToStream(data.m_strInstanceName, stream);
      Serializer.StringToStream(data.m_strInstanceDesc, stream);
      Serializer.SystemtimeToStream(data.m_dtLastGenerationTime, stream);
      Serializer.SystemtimeToStream(data.m_dtNextGenerationTime, stream);
    }
    private void GetInfoStructFromStream(ref MemoryStream stream, ref InstanceInfoStruct data)
    {
      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryReader reader = new BinaryReader(stream, encoding);
      // Strings and times are read by ref straight into the struct's fields, in the order
      // PutInfoStructToStream writes them.
      Serializer.StringFromStream(ref data.m_strInstanceName, stream);
      Serializer.StringFromStream(ref data.m_strInstanceDesc, stream);
      Serializer.SystemtimeFromStream(ref data.m_dtLastGenerationTime, stream);
      Serializer.SystemtimeFromStream(ref data.m_dtNextGenerationTime, stream);
    }
  };

  // The controller should only allow for 2 generation threads.
  // There does not need to be additional calls to match CmdGenRep or CmdGenTime.
  // For updating the description field in the web system statue Guid Id can be used.
  // (the handling in the ctl will be different.
  public class CmdGetGenRqState : Cmd
  {
    /// <summary>
    /// Replaces the random Id from the Cmd constructor with a default-constructed Guid; the request
    /// being asked about is carried in RqId.
    /// </summary>
    public CmdGetGenRqState()
    {
      Type = Cmd.CmdType.GetGenRqState;
      this.Id = new Guid();
    }

    public Guid RqId { get; set; }

    public override int GetStreamSize()
    {
      // Only RqId is sent, so the size is just the Guid's serialized size.
      return (Serializer.GuidStreamSize(RqId));
    }
    public override void ToStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }
      Serializer.GuidToStream(stream, RqId);
    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }
      // A local is read and then assigned because RqId is a property and can't be passed by ref.
      Guid tmp = new Guid();
      Serializer.GuidFromStream(stream, ref tmp);
      RqId = tmp;
    }
  }

  /// <summary>
  /// Reply holding only a four-byte return code, which is 0 until set.
  /// </summary>
  public class ResultReload : ResultCmd
  {
    public int m_iReturnCode;

    public ResultReload()
    {
      m_iReturnCode = 0;
    }
    public override int GetStreamSize()
    {
      return (4);
    }
    public override void ToStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      // 8 byte aligned data
      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryWriter writer = new BinaryWriter(stream, encoding);
      writer.Write(m_iReturnCode);
    }
    public override void FromStream(MemoryStream stream)
    {
      if (stream == null)
      {
        return;
      }

      // 8 byte aligned data
      ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
      BinaryReader reader = new BinaryReader(stream, encoding);
      m_iReturnCode = reader.ReadInt32();
    }
  }
}
