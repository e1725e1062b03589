/*
 * Serializes a system-info reply made of three parts: RtmState, License and ProjectInfo. Each
 * nested struct only stores its fields and reports its StructSize, and GetStreamSize adds those
 * three sizes with no count or prefix. ToStream writes the parts in that order through a mix of
 * Serializer calls and a BinaryWriter on one stream, and FromStream reads them back in the
 * identical sequence. Because the field order on the wire differs from declaration order, the
 * write and read lists must be changed together.
 */
using System;
using System.IO;
using System.Text;
using Nordemex.Core.Data;
using Nordemex.Core.License;

namespace Nordemex.RemoteCommand
{
    public class ResultInfoSys : ResultCmd
    {
        public struct SRtmState
        {
            public string m_strProjectName;
            public string m_strLogLevel;
            public bool m_bLoggerState;     //běží logger, ano/ne
            public bool m_bGeneratorState;  //běží generátor, ano/ne

            public SRtmState(string strProjectName, string strLogLevel, bool bLoggerState, bool bGeneratorState)
            {
                m_strProjectName = strProjectName;
                m_strLogLevel = strLogLevel;
                m_bLoggerState = bLoggerState;
                m_bGeneratorState = bGeneratorState;
            }

            /// <summary>
            /// Two bool sizes plus the two strings. On the wire the two bools come first, logger
            /// then generator, before the project name and log level.
            /// </summary>
            public int StructSize()
            {
                return Serializer.BoolSize() + Serializer.BoolSize()+ Serializer.StringSize(m_strProjectName) + Serializer.StringSize(m_strLogLevel);
            }
        }

        public struct SLicense
        {
            public ulong ulLicenseID;           //ID kopie (omezeni velikosti projektu)
            public ulong ulTags;                //licencovaný počet polí
            public ulong ulWebClients;          //WEB klienti
            public DateTime dtExpirationDate;   //datum expirace licence
            public string strLicensedCompany;   //název zákazníka
            public Int32 iLicenseType;          //verze licence (licence se neliší, jenom šablona)
            /// <summary>
            /// Flags from Options, sent on the wire as a 4-byte uint and cast back on read.
            /// </summary>
            public Options options;

            public SLicense(ulong ilLicenseID, ulong ulTags, ulong ulWebClients, Int32 iLicenseType, DateTime dtExpirationDate, string strLicensedCompany, string strLicenseName, Int32 nItems, string strWeb, string strActivationID, Options options)
            {
                ulLicenseID = ilLicenseID;
                this.ulTags = ulTags;
                this.ulWebClients = ulWebClients;
                this.dtExpirationDate = dtExpirationDate;
                this.strLicensedCompany = strLicensedCompany;
                this.iLicenseType = iLicenseType;
                this.options = options;
            }

            /// <summary>
            /// The 24 is three 8-byte ulongs (ID, tags, web clients), and the two 4s are
            /// iLicenseType and the options written as uint. The total is therefore 32 plus the
            /// company string's size plus one SystemtimeSize.
            /// </summary>
            public int StructSize()
            {
                return 24 + Serializer.StringSize(strLicensedCompany) + 4 + Serializer.SystemtimeSize() + 4;
            }
        }

        public struct SProjectInfo
        {
            public string m_strProjectFolderPath;
            public string m_strProjectFileName;
            public string m_strReportsFolderPath;
            public string m_strLogFileFolderPath;
            public string m_strLogFileName;
            public string m_strWebFolderPath;
            public string m_strDatabaseFolderPath;
            public string m_strWebPortalAlias;
            public string m_strTimeDefDrgDefault;
            public Int32 umEnabled;

            public SProjectInfo(string strProjectFolderPath, string strProjectFileName, string strReportsFolderPath, string strLogFileFolderPath, string strLogFileName, string strWebFolderPath, string strDatabaseFolderPath, string strWebPortalAlias, string timeDefDrgDefault)
            {
                m_strProjectFolderPath = strProjectFolderPath;
                m_strProjectFileName = strProjectFileName;
                m_strReportsFolderPath = strReportsFolderPath;
                m_strLogFileFolderPath = strLogFileFolderPath;
                m_strLogFileName = strLogFileName;
                m_strWebFolderPath = strWebFolderPath;
                m_strDatabaseFolderPath = strDatabaseFolderPath;
                m_strWebPortalAlias = strWebPortalAlias;
                umEnabled = 0;
                m_strTimeDefDrgDefault = timeDefDrgDefault;
            }

            /// <summary>
            /// Nine string sizes plus 4 for the Int32 umEnabled.
            /// </summary>
            public Int32 StructSize()
            {
                return Serializer.StringSize(m_strProjectFolderPath) +
                Serializer.StringSize(m_strProjectFileName) +
                Serializer.StringSize(m_strReportsFolderPath) +
                Serializer.StringSize(m_strLogFileFolderPath) +
                Serializer.StringSize(m_strLogFileName) +
                Serializer.StringSize(m_strWebFolderPath) +
                Serializer.StringSize(m_strDatabaseFolderPath) +
                Serializer.StringSize(m_strWebPortalAlias) +
                4 + Serializer.StringSize(m_strTimeDefDrgDefault);
            }
        }

        /// <summary>
        /// These are value-type fields, so code that copies one of them into a local and edits it
        /// changes only the copy, while FromStream fills them in place.
        /// </summary>
        public SRtmState m_RtmState;
        public SLicense m_License;
        public SProjectInfo m_ProjectInfo;

        public ResultInfoSys()
        {
            // Defaults are empty strings, both states false, zero license numbers and
            // Options.Empty.
            m_RtmState = new SRtmState("", "", false, false);
            m_License = new SLicense(0, 0, 0, 0, new DateTime(1970, 2, 1), "", "", 0, "", "", Options.Empty);
            m_ProjectInfo = new SProjectInfo("", "", "", "", "", "", "", "", "");
        }

        public override int GetStreamSize()
        {
            return m_RtmState.StructSize() + m_License.StructSize() + m_ProjectInfo.StructSize();
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            // The ASCII encoding never comes into play, since this writer only writes integers and
            // all string fields go through Serializer. The writer shares the stream position with
            // those Serializer calls because each write goes straight to the MemoryStream.
            ASCIIEncoding encoding = new ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, encoding);

            //struktura RtmState
            Serializer.BoolToStream(m_RtmState.m_bLoggerState, stream);
            Serializer.BoolToStream(m_RtmState.m_bGeneratorState, stream);
            Serializer.StringToStream(m_RtmState.m_strProjectName, stream);
            Serializer.StringToStream(m_RtmState.m_strLogLevel, stream);

            //struktura License
            writer.Write(m_License.ulLicenseID);
            writer.Write(m_License.ulTags);
            writer.Write(m_License.ulWebClients);
            // The company string comes after the three ulongs and before the license type, not in
            // declaration order.
            Serializer.StringToStream(m_License.strLicensedCompany, stream);
            writer.Write(m_License.iLicenseType);
            Serializer.SystemtimeToStream(m_License.dtExpirationDate, stream);
            // Casting to uint fixes the options at 4 bytes, matching the 4 counted in
            // SLicense.StructSize and the ReadUInt32 in FromStream.
            writer.Write((uint)m_License.options);

            //struktura ProjectInfo
            Serializer.StringToStream(m_ProjectInfo.m_strProjectFolderPath, stream);
            Serializer.StringToStream(m_ProjectInfo.m_strProjectFileName, stream);
            Serializer.StringToStream(m_ProjectInfo.m_strReportsFolderPath, stream);
            Serializer.StringToStream(m_ProjectInfo.m_strLogFileFolderPath, stream);
            Serializer.StringToStream(m_ProjectInfo.m_strLogFileName, stream);
            Serializer.StringToStream(m_ProjectInfo.m_strWebFolderPath, stream);
            Serializer.StringToStream(m_ProjectInfo.m_strDatabaseFolderPath, stream);
            Serializer.StringToStream(m_ProjectInfo.m_strWebPortalAlias, stream);
            // umEnabled goes out as an Int32 between the portal alias and the default time
            // definition string.
            Serializer.ToStream(stream, m_ProjectInfo.umEnabled);
            Serializer.StringToStream(m_ProjectInfo.m_strTimeDefDrgDefault, stream);
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            // Reading mirrors ToStream field by field. BinaryReader takes only the bytes each
            // ReadUInt64, ReadInt32 or ReadUInt32 needs, so the Serializer calls between them pick
            // up at the right offset.
            ASCIIEncoding encoding = new ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, encoding);

            //struktura RtmState
            Serializer.BoolFromStream(ref  m_RtmState.m_bLoggerState, stream);
            Serializer.BoolFromStream(ref m_RtmState.m_bGeneratorState, stream);
            Serializer.StringFromStream(ref m_RtmState.m_strProjectName, stream);
            Serializer.StringFromStream(ref m_RtmState.m_strLogLevel, stream);

            //struktura License
            m_License.ulLicenseID = reader.ReadUInt64();
            m_License.ulTags = reader.ReadUInt64();
            m_License.ulWebClients = reader.ReadUInt64();
            // A field of a struct stored in a class field is itself a variable, so it can be
            // filled in place through ref here.
            Serializer.StringFromStream(ref m_License.strLicensedCompany, stream);
            m_License.iLicenseType = reader.ReadInt32();
            Serializer.SystemtimeFromStream(ref m_License.dtExpirationDate, stream);
            // Any uint is cast to Options without a range check, so bits with no named flag come
            // back as they were sent.
            m_License.options = (Options)reader.ReadUInt32();

            //struktura ProjectInfo
            Serializer.StringFromStream(ref m_ProjectInfo.m_strProjectFolderPath, stream);
            Serializer.StringFromStream(ref m_ProjectInfo.m_strProjectFileName, stream);
            Serializer.StringFromStream(ref m_ProjectInfo.m_strReportsFolderPath, stream);
            Serializer.StringFromStream(ref m_ProjectInfo.m_strLogFileFolderPath, stream);
            Serializer.StringFromStream(ref m_ProjectInfo.m_strLogFileName, stream);
            Serializer.StringFromStream(ref m_ProjectInfo.m_strWebFolderPath, stream);
            Serializer.StringFromStream(ref m_ProjectInfo.m_strDatabaseFolderPath, stream);
            Serializer.StringFromStream(ref m_ProjectInfo.m_strWebPortalAlias, stream);
            Serializer.FromStream(stream, ref m_ProjectInfo.umEnabled);
            Serializer.StringFromStream(ref m_ProjectInfo.m_strTimeDefDrgDefault, stream);
        }
    }
}
