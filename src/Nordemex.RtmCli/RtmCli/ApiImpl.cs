/*
 * Wraps remote operations on a report server in static calls. Each method fills a command object,
 * and ExecuteCommand opens a new client to host and sends it together with a matching result
 * object. The method then copies chosen result fields into its ref outputs. Report file download
 * goes to the generator port on the same host and writes the received buffer into a local folder,
 * after checking that the resolved path stays inside it. Generation calls hand back a request id
 * that the state methods take to poll progress, and GenerateWebRep does that polling itself. No
 * state is shared between calls apart from the port constant.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Nordemex.RemoteCommand;
using Nordemex.CommLib;
using Nordemex.Report;
using Nordemex.Core;
using Nordemex.Core.Data;
using Nordemex.Core.Generation;
using System.Threading;

namespace Nordemex.RtmCli
{
    /// <summary>
    /// Static wrappers that each build one remote command, send it to the server at host and copy
    /// fields out of the typed result. Most methods return the transport code and fill their ref
    /// outputs only when it is zero. The generation methods return it when it is not zero, and
    /// otherwise the code the server put in the result.
    /// </summary>
    class ApiImpl
    {
        /// <summary>
        /// Port number that GetRepFile puts after the host's colon, whatever port the caller gave.
        /// Every other call uses host exactly as passed.
        /// </summary>
        private const string GeneratorPort = "10779";
        /// <summary>
        /// Creates a new client for every call, so no connection is reused between methods. The
        /// client's error value is cast to Int32, which is why most wrappers can compare the result
        /// to zero.
        /// </summary>
        static private int ExecuteCommand(string host, Cmd cmd, ResultCmd result)
        {
            Nordemex.CommLib.Client client = new Nordemex.CommLib.Client(host);

            return (Int32)client.ExecuteCommand(cmd, result);
        }

        /// <summary>
        /// Builds "dd/MM/yyyy HH:mm:ss" from the date part of dtDate and the time-of-day part of
        /// dtTime, so the two values may come from different pickers. The slashes are appended as
        /// literals and stay fixed in any culture. The colons sit inside a custom format, where ':'
        /// stands for the current culture's time separator.
        /// </summary>
        static public string AbsoluteToString(DateTime dtDate, DateTime dtTime)
        {
            System.Text.StringBuilder sbDate = new System.Text.StringBuilder();

            sbDate.Append(dtDate.ToString("dd"));
            sbDate.Append("/");
            sbDate.Append(dtDate.ToString("MM"));
            sbDate.Append("/");
            sbDate.Append(dtDate.ToString("yyyy"));
            sbDate.Append(" ");
            string strTime = String.Format("{0:HH:mm:ss}", dtTime);

            return sbDate.ToString() + strTime;
        }

        /// <summary>
        /// Writes the day count, a dash, then the time, so day 3 at 08:15:00 becomes "3-08:15:00".
        /// A negative day keeps its sign, as in "-2-08:15:00". The g10 precision covers every
        /// Int32, since its largest value has ten digits, so the count never switches to exponent
        /// notation.
        /// </summary>
        static public string RelativeToString(int iDay, DateTime dtTime)
        {
            return String.Format("{0:g10}-{1:HH:mm:ss}", iDay, dtTime);
        }

        /// <summary>
        /// The ref output is left untouched when the transport call fails, so callers should test
        /// the return value before reading it.
        /// </summary>
        static public int RtmState(string host, ref ResultInfoSys.SRtmState rtmState)
        {
            CmdInfoSys cmd = new CmdInfoSys();
            cmd.m_iOperationType = CmdInfoSys.CommandType.InfoSysRtmState;

            ResultInfoSys result = new ResultInfoSys();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                rtmState = result.m_RtmState;
            }

            return rc;
        }

        /// <summary>
        /// Sends the same InfoSysRtmState operation as RtmState but hands back the whole result
        /// object instead of a single field. On a nonzero code the caller's reference is kept.
        /// </summary>
        static public int GetRtmSysInfo(string host, ref ResultInfoSys rtmInfo)
        {
            CmdInfoSys cmd = new CmdInfoSys();
            cmd.m_iOperationType = CmdInfoSys.CommandType.InfoSysRtmState;

            ResultInfoSys result = new ResultInfoSys();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                rtmInfo = result;
            }

            return rc;
        }

        /// <summary>
        /// Asks the generator service for one report or instance file, then writes the returned
        /// bytes into TmpDirPath under the name the server sent. PathToFile is set only when the
        /// buffer is non-empty and the combined path resolves inside that folder. Otherwise
        /// PathToFile keeps the caller's value.
        /// </summary>
        static public int GetRepFile(string host, CmdGetRepFile.FileTypes FileType, string strReportName, string strInstanceName, string TmpDirPath, ref string PathToFile)
        {
            CmdGetRepFile cmdRepFile = new CmdGetRepFile();
            cmdRepFile.FileType = FileType;
            cmdRepFile.RepName = strReportName;
            cmdRepFile.InstName = strInstanceName;


            ResultCmdGetRepFile resGetRepFile = new ResultCmdGetRepFile();

            // Keeps the host up to and including the first colon and swaps in the generator port,
            // so "srv:5000" becomes "srv:10779"; a host with no colon gets one, so "srv" does too.
            int i = host.IndexOf(":");
            host = (i < 0) ? host + ":" : host.Substring(0, (i + 1));
            host += GeneratorPort;

            Int32 rc = ExecuteCommand(host, cmdRepFile, resGetRepFile);

            // The folder is created on demand, including missing parent directories, before the
            // size and containment checks run.
            if (resGetRepFile != null)
            {
                string FileName = resGetRepFile.FileName;

                if (!System.IO.Directory.Exists(TmpDirPath))
                {
                    System.IO.Directory.CreateDirectory(TmpDirPath);
                }
                if ((System.IO.Directory.Exists(TmpDirPath)) && (resGetRepFile.BufferSize != 0))
                {
                    // FileName comes from the server, so the combined path is checked before
                    // anything is written. A name like "..\x" resolves outside TmpDirPath and is
                    // skipped.
                    string targetPath = Path.Combine(TmpDirPath, FileName);

                    if (IsInsideFolder(TmpDirPath, targetPath))
                    {
                        PathToFile = targetPath;

                        // FileMode.Create replaces any file already at that path. Only BufferSize
                        // bytes are written, not the full length of the array.
                        FileStream file = new FileStream(PathToFile, FileMode.Create, FileAccess.Write);
                        if (file != null)
                        {
                            file.Write(resGetRepFile.Buffer, 0, resGetRepFile.BufferSize);
                            file.Close();
                        }
                    }
                }
                // freeing buffers
                resGetRepFile.Buffer = null;
                // Drops the reference to the received buffer and forces a collection and finalizer
                // pass. This lets the memory held by a large downloaded file be reclaimed before
                // returning.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            return rc;
        }

        /// <summary>
        /// Normalises folder to its full path ending in exactly one separator. Path must then
        /// extend beyond that prefix, compared without regard to case. For folder "C:\tmp\" and
        /// path "C:\tmp\a.pdf", the base becomes "C:\tmp\", which the full path starts with and
        /// exceeds, so the result is true. For "C:\tmp\..\a.pdf", the full path is "C:\a.pdf", so
        /// the result is false. The length test also rejects the folder itself, as with an empty
        /// file name.
        /// </summary>
        static private bool IsInsideFolder(string folder, string path)
        {
            string baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.Length > baseFull.Length && full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Asks for the license part of the system info and copies it out of the result object.
        /// </summary>
        static public int GetLicense(string host, ref ResultInfoSys.SLicense LicenseInfo)
        {
            CmdInfoSys cmd = new CmdInfoSys();
            cmd.m_iOperationType = CmdInfoSys.CommandType.InfoSysLicense;

            ResultInfoSys result = new ResultInfoSys();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (result != null)
            {
                LicenseInfo = result.m_License;
            }

            return rc;
        }


        /// <summary>
        /// Sends a project info command with no operation type set. It returns the session id,
        /// project state and backup state together, all only on a zero code.
        /// </summary>
        static public int RtmInfo(string host, ref Guid sessionId, ref CmdInfoProj.ProjectState iState, ref CmdInfoProj.BackupState backupState)
        {
            CmdInfoProj cmd = new CmdInfoProj();

            ResultCmdInfoProj result = new ResultCmdInfoProj();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                sessionId = result.SessionId;
                iState = result.ProjectState;
                backupState = result.BackupState;
            }
            return rc;
        }

        /// <summary>
        /// The return code is the only feedback. The ResultStart object is filled by the call but
        /// nothing is read from it.
        /// </summary>
        static public int StartProject(string host, string projectPath)
        {
            CmdStart cmdStart = new CmdStart();
            cmdStart.SetParam(projectPath);
            cmdStart.m_iOperationType = ((Int32)CmdStart.CommandTypes.StartProject);

            ResultStart resStart = new ResultStart();

            return ExecuteCommand(host, cmdStart, resStart);
        }

        static public int ShutProject(string host)
        {
            CmdStop cmdStop = new CmdStop();
            cmdStop.m_iOperationType = ((Int32)CmdStop.CommandTypes.StopProject);

            ResultStop resStop = new ResultStop();

            return ExecuteCommand(host, cmdStop, resStop);
        }

        /// <summary>
        /// ReloadProject and ReloadReport send the same command type and differ only in the
        /// operation set on it.
        /// </summary>
        static public int ReloadProject(string host)
        {
            CmdReload cmdReload = new CmdReload();
            cmdReload.m_iOperationType = ((Int32)CmdReload.CommandTypes.ReloadProject);

            ResultReload resReload = new ResultReload();

            return ExecuteCommand(host, cmdReload, resReload);
        }

        static public int ReloadReport(string host)
        {
            CmdReload cmdReload = new CmdReload();
            cmdReload.m_iOperationType = ((Int32)CmdReload.CommandTypes.ReloadReport);

            ResultReload resReport = new ResultReload();

            return ExecuteCommand(host, cmdReload, resReport);
        }

        /// <summary>
        /// Lists batch definition names. Their entries can be passed to BatchIdList as batchDefName
        /// to get the ids under that definition.
        /// </summary>
        static public int BatchDefList(string host, ref List<string> batchDefList)
        {
            CmdInfoBatch cmd = new CmdInfoBatch();
            cmd.m_iOperationType = (Int32)Nordemex.RemoteCommand.CmdInfoBatch.CommandTypes.BatchDefList;

            ResultInfoBatch result = new ResultInfoBatch();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                batchDefList = result.m_ResultList;
            }

            return rc;
        }

        static public int BatchIdList(string host, string batchDefName, ref List<string> batchIdList)
        {
            CmdInfoBatch cmd = new CmdInfoBatch();
            cmd.m_iOperationType = (Int32)Nordemex.RemoteCommand.CmdInfoBatch.CommandTypes.BatchIdList;
            cmd.m_strBatchDefName = batchDefName;

            ResultInfoBatch result = new ResultInfoBatch();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                batchIdList = result.m_ResultList;
            }

            return rc;
        }

        /// <summary>
        /// Converts the server's report info list into a plain List through GetReportList before
        /// handing it to the caller.
        /// </summary>
        static public int ReportList(string host, ref List<ReportInfoStruct> resultList)
        {
            CmdInfoRep cmd = new CmdInfoRep();
            cmd.m_iOperationType = CmdInfoRep.CommandTypes.ReportList;

            ResultInfoRep result = new ResultInfoRep();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                resultList = result.m_ReportInfoList.GetReportList();
            }

            return rc;
        }

        static public int InstanceList(string host, string reportName, ref List<InstanceInfoList.InstanceInfoStruct> resultList)
        {
            CmdInfoRep cmd = new CmdInfoRep();
            cmd.m_iOperationType = CmdInfoRep.CommandTypes.InstanceList;
            cmd.m_strReportName = reportName;

            ResultInfoRep result = new ResultInfoRep();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                resultList = result.m_InstanceInfoList.GetInstanceList();
            }

            return rc;
        }
        static public int ReportStatus(string host, string reportName, string instanceName, ref List<ReportInfoStruct> resultList)
        {
            CmdInfoRep cmd = new CmdInfoRep();
            cmd.m_iOperationType = CmdInfoRep.CommandTypes.ReportStatus;
            cmd.m_strReportName = reportName;
            cmd.m_strInstanceName = instanceName;

            ResultInfoRep result = new ResultInfoRep();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                resultList = result.m_ReportInfoList.GetReportList();
            }

            return rc;
        }
        /// <summary>
        /// Uses the same ReportStatus operation as ReportStatus but also reads the file list
        /// carried in the same result. Both lists are replaced together or not at all.
        /// </summary>
        static public int ReportStatusInfoFile(string host, string reportName, string instanceName, ref List<ReportInfoStruct> resultInfoList, ref List<ReportFileStruct> resultFileList)
        {
            CmdInfoRep cmd = new CmdInfoRep();
            cmd.m_iOperationType = CmdInfoRep.CommandTypes.ReportStatus;
            cmd.m_strReportName = reportName;
            cmd.m_strInstanceName = instanceName;

            ResultInfoRep result = new ResultInfoRep();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                resultInfoList = result.m_ReportInfoList.GetReportList();
                resultFileList = result.m_ReportFileList.GetInfoFileList();
            }

            return rc;
        }

        static public int ReportFileList(string host, string reportName, string instanceName,
            DateTime dtStartSearchTime, DateTime dtEndSearchTime, ref List<ReportFileStruct> resultList)
        {
            CmdInfoRep cmd = new CmdInfoRep();
            // An empty instance name switches to a report-wide file search, while any other name
            // searches that instance. The name must not be null, since its Length is read.
            if (instanceName.Length == 0)
                cmd.m_iOperationType = CmdInfoRep.CommandTypes.ReportFileList;
            else
                cmd.m_iOperationType = CmdInfoRep.CommandTypes.InstanceFileList;

            cmd.m_strReportName = reportName;
            cmd.m_strInstanceName = instanceName;
            // The search window is passed through unchanged. Any check on the order of start and
            // end happens on the server side.
            cmd.m_dtStartSearchTime = dtStartSearchTime;
            cmd.m_dtEndSearchTime = dtEndSearchTime;

            ResultInfoRep result = new ResultInfoRep();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                resultList = result.m_ReportFileList.GetInfoFileList();
            }

            return rc;
        }


        static public int UmEnabled(string host, ref bool UmEnabled)
        {
            CmdInfoUM cmd = new CmdInfoUM();
            cmd.m_iOperationType = CmdInfoUM.CommandTypes.UmEnabled;

            ResultInfoUM result = new ResultInfoUM();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                UmEnabled = result.m_bUmEnabled;
            }
            return rc;
        }

        /// <summary>
        /// Sends the user name and password in the command. On success, the access mask the server
        /// grants that user replaces the caller's value.
        /// </summary>
        static public int LoginReq(string host, string login, string password, ref ResultInfoUM.AccesMask accessMask)
        {
            CmdInfoUM cmd = new CmdInfoUM();
            cmd.m_iOperationType = CmdInfoUM.CommandTypes.LoginReq;
            cmd.m_strUserName = login;
            cmd.m_strPassword = password;

            ResultInfoUM result = new ResultInfoUM();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                accessMask = result.m_UserAccessMask;
            }
            return rc;
        }

        static public int AuthReportList(string host, string login, ref List<string> reportList)
        {
            CmdInfoUM cmd = new CmdInfoUM();
            cmd.m_iOperationType = CmdInfoUM.CommandTypes.AuthRepList;
            cmd.m_strUserName = login;

            ResultInfoUM result = new ResultInfoUM();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                reportList = result.m_ResultList;
            }

            return rc;
        }

        /// <summary>
        /// Lists the instances of reportName that the given login may use. It pairs with
        /// AuthReportList, which lists the reports themselves.
        /// </summary>
        static public int AuthInstanceList(string host, string login, string reportName, ref List<string> instanceList)
        {
            CmdInfoUM cmd = new CmdInfoUM();
            cmd.m_iOperationType = CmdInfoUM.CommandTypes.AuthInstList;
            cmd.m_strReportName = reportName;
            cmd.m_strUserName = login;

            ResultInfoUM result = new ResultInfoUM();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                instanceList = result.m_ResultList;
            }

            return rc;
        }

        static public int GetProjectInfo(string host, ref ResultInfoSys.SProjectInfo projInfo)
        {
            CmdInfoSys cmd = new CmdInfoSys();
            cmd.m_iOperationType = CmdInfoSys.CommandType.InfoSysProject;

            ResultInfoSys result = new ResultInfoSys();

            Int32 rc = ExecuteCommand(host, cmd, result);

            if (rc == 0)
            {
                projInfo = result.m_ProjectInfo;
            }

            return rc;
        }

        /// <summary>
        /// Requests generation at the given current time with the source marked as RMC. It returns
        /// at once with a request id to poll through GetGenerationRequestState.
        /// </summary>
        static public int GenerateStaticReport(string host, string reportName, string instanceName, string userName,
                                               DateTime currTime, FormatType formatMask, TargetType targetMask, ItemList itemList, ref Guid rqId)
        {
            CmdGenRep cmd = new CmdGenRep();
            cmd.m_iOperationType = CmdGenRep.OperationType.GenRep;
            cmd.m_nGenRequestSource = GenRequestSource.RMC;
            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            cmd.m_FormatMask = formatMask;
            cmd.m_TargetMask = targetMask;
            cmd.currTime = currTime;
            cmd.itemList = itemList;
            cmd.UserName = userName;

            ResultCmdGenRep result = new ResultCmdGenRep();

            // rqId comes from the result object; a failed call returns its transport or server
            // code, a call that went through the code in the result.
            Int32 rc = ExecuteCommand(host, cmd, result);
            rqId = result.RqId;
            return (rc != 0) ? rc : (Int32)result.Rc;
        }

        /// <summary>
        /// Copies genRc and state only when the transport call succeeded, and then returns the
        /// code from the result object; a failed call returns its own code.
        /// </summary>
        static public int GetGenerationRequestState(string address, Guid rqId, ref int genRc, ref RequestState state)
        {
            CmdGetGenRqState cmd = new CmdGetGenRqState();
            cmd.RqId = rqId;

            ResultCmdGetGenRqState result = new ResultCmdGetGenRqState();

            Int32 rc = ExecuteCommand(address, cmd, result);

            if (rc == 0)
            {
                genRc = result.GenRc;
                state = result.RqState;
            }
             
            return (rc != 0) ? rc : result.Rc;
        }

        /// <summary>
        /// Returns the state read from the result object even when the transport call failed. In
        /// that case genRc, state and fileInfo stay as the caller passed them, and the transport
        /// code itself is not returned.
        /// </summary>
        static public RequestState GetGenerationRequestStateEx(string address, Guid rqId, ref int genRc, ref RequestState state, ref ReportFileStruct fileInfo)
        {
            CmdGetGenRqState cmd = new CmdGetGenRqState();
            cmd.RqId = rqId;

            ResultCmdGetGenRqState result = new ResultCmdGetGenRqState();

            Int32 rc = ExecuteCommand(address, cmd, result);

            if (rc == 0)
            {
                genRc = result.GenRc;
                state = result.RqState;
                fileInfo = result.GenFiles;
            }

            return result.RqState;
        }

        /// <summary>
        /// Uses the change time from data as the generation time. Otherwise it builds the same
        /// GenRep command as GenerateStaticReport.
        /// </summary>
        static public int GenerateOriginalTimeReport(string host, string reportName, string instanceName, string userName, FormatType formatMask, TargetType targetMask,
           TimePeriodStruct.SOriginalTime data, ItemList itemList, ref Guid rqId)
        {
            CmdGenRep cmd = new CmdGenRep();
            cmd.m_iOperationType = CmdGenRep.OperationType.GenRep;
            cmd.m_nGenRequestSource = GenRequestSource.RMC;
            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            cmd.currTime = data.m_dtChangeTime;
            cmd.m_FormatMask = formatMask;
            cmd.m_TargetMask = targetMask;
            cmd.itemList = itemList;
            cmd.UserName = userName;

            ResultCmdGenRep result = new ResultCmdGenRep();

            Int32 rc = ExecuteCommand(host, cmd, result);
            rqId = result.RqId;
            return (rc != 0) ? rc : (Int32)result.Rc;
        }
        static public int GenerateAbsRelReport(string host, string reportName, string instanceName, string userName, FormatType formatMask, TargetType targetMask,
            TimePeriodStruct.SAbsoluteRelative data, Int32 iAbsRelType, ItemList itemList, ref Guid rqId)
        {
            CmdGenTimeRep cmd = new CmdGenTimeRep();
            // Only the value 1 selects a relative period; 0, 2 or any other value gives an
            // absolute one.
            if (iAbsRelType == 1)
            {
                cmd.OpType = CmdGenTimeRep.OperationType.TimeRelative;
            }
            else
            {
                cmd.OpType = CmdGenTimeRep.OperationType.TimeAbsolute;
            }
            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            cmd.m_FormatMask = formatMask;
            cmd.m_TargetMask = targetMask;
            cmd.UserName = userName;

            // Start and end each travel as a filter period number plus a timestamp string, copied
            // from data without parsing.
            cmd.m_iFilterStartTime = (Int32)data.m_StartPeriod.m_FilterPeriod;
            cmd.m_strStartTime = data.m_StartPeriod.m_strTimestamp;
            cmd.m_iFilterEndTime = (Int32)data.m_EndPeriod.m_FilterPeriod;
            cmd.m_strEndTime = data.m_EndPeriod.m_strTimestamp;
            cmd.itemList = itemList;

            ResultCmdGenRep result = new ResultCmdGenRep();

            Int32 rc = ExecuteCommand(host, cmd, result);
            rqId = result.RqId;
            return (rc != 0) ? rc : (Int32)result.Rc;
        }

        static public int GenerateFixedReport(string host, string reportName, string instanceName, string userName, FormatType formatMask, TargetType targetMask,
            TimePeriodStruct.SFixed data, ItemList itemList, ref Guid rqId)
        {

            CmdGenTimeRep cmd = new CmdGenTimeRep();
            cmd.OpType = CmdGenTimeRep.OperationType.TimeFixed;
            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            // The fixed period also travels as text built by GetStringPeriodFixed, such as "last 3
            // day".
            cmd.m_strFixTimeDef = GetStringPeriodFixed(data);
            cmd.m_FormatMask = formatMask;
            cmd.m_TargetMask = targetMask;
            cmd.itemList = itemList;
            cmd.UserName = userName;
            
            // The duration count and unit are sent only when the flag is set, so the command
            // otherwise keeps its default values for them.
            if (data.m_bDuration == true)
            {
                cmd.m_iDurationCnt = data.m_Duration.m_iCount;
                cmd.m_iDurationUnit = (Int32)data.m_Duration.m_Period;
                cmd.m_bDuration = data.m_bDuration;
            }

            // The start day is 1-based in data and 0-based in the command, so day 1 becomes offset
            // 0 and day 15 becomes 14. Day 0 leaves the offset unset.
            if (data.m_StartDatetime.m_iDay != 0)
            {
                cmd.m_iOffsetDay = data.m_StartDatetime.m_iDay - 1;
            }

            // A time-of-day offset is sent only for periods of a day or longer. For minute and
            // hour periods the hour, minute and second offsets keep their defaults.
            if (data.m_Period != TimePeriodStruct.SFixed.EPeriod.minutes &&
                data.m_Period != TimePeriodStruct.SFixed.EPeriod.hours)
            {
                cmd.m_iOffsetHour = data.m_StartDatetime.m_dtTime.Hour;
                cmd.m_iOffsetMinute = data.m_StartDatetime.m_dtTime.Minute;
                cmd.m_iOffsetSecond = data.m_StartDatetime.m_dtTime.Second;
            }

            ResultCmdGenRep result = new ResultCmdGenRep();

            Int32 rc = ExecuteCommand(host, cmd, result);
            rqId = result.RqId;
            return (rc != 0) ? rc : (Int32)result.Rc;
        }

        static public int GenerateBatchReport(string host, string reportName, string instanceName, string userName, FormatType formatMask, TargetType targetMask,
            TimePeriodStruct.SBatchBased data, ItemList itemList, ref Guid rqId)
        {
            CmdGenBatchRep cmd = new CmdGenBatchRep();

            // Last and Current share one operation. A batch interval and every other mode go to
            // absolute batch selection.
            if ((data.m_Mode == TimePeriodStruct.SBatchBased.EMode.Last) ||
                (data.m_Mode == TimePeriodStruct.SBatchBased.EMode.Current))
            {
                cmd.OpType = CmdGenBatchRep.OperationType.BatchRelative;
            }
            else if (data.m_bTimeInterval)
            {
                cmd.OpType = CmdGenBatchRep.OperationType.BatchAbsolute;
            }
            else
            {
                cmd.OpType = CmdGenBatchRep.OperationType.BatchAbsolute;
            }

            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            cmd.m_strBatchDefName = data.m_strBatchName;
            cmd.m_FormatMask = formatMask;
            cmd.m_TargetMask = targetMask;
            cmd.itemList = itemList;
            cmd.UserName = userName;

            // Relative selection carries the batch count and the word "last" or "current".
            // Absolute selection leaves both unset.
            if ((data.m_Mode == TimePeriodStruct.SBatchBased.EMode.Last) ||
                (data.m_Mode == TimePeriodStruct.SBatchBased.EMode.Current))
            {
                cmd.m_iBatchCnt = data.m_LastCurrent.m_iCount;
                if (data.m_Mode == TimePeriodStruct.SBatchBased.EMode.Last)
                    cmd.m_strRelBatchDef = "last";
                else
                    cmd.m_strRelBatchDef = "current";
            }

            if (data.m_LastCurrent.m_bDuration == true)
            {
                cmd.m_bDuration = true;
                cmd.m_iCntDuration = data.m_LastCurrent.m_iDurationCount;
            }

            // An interval sends its from and to batch ids. A single absolute batch sends the same
            // id as both start and end, so the range covers just that batch.
            if (cmd.OpType == CmdGenBatchRep.OperationType.BatchAbsolute)
            {
                if (data.m_bTimeInterval == true)
                {
                    cmd.m_strBatchIDStart = data.m_TimeInterval.m_strBatchFrom;
                    cmd.m_strBatchIDEnd = data.m_TimeInterval.m_strBatchTo;
                }
                else
                {
                    cmd.m_strBatchIDStart = data.m_strAbsBatchId;
                    cmd.m_strBatchIDEnd = data.m_strAbsBatchId;
                }
            }

            ResultCmdGenRep result = new ResultCmdGenRep();

            Int32 rc = ExecuteCommand(host, cmd, result);
            rqId = result.RqId;
            return (rc != 0) ? rc : (Int32)result.Rc;
        }

        /// <summary>
        /// Unlike the integer wrappers, this keeps the client's Err value as it is. rqId is copied
        /// from the result even when the call fails.
        /// </summary>
        static public Err DoGenerateWebRepRq(string host, string repName, string instName, string userName, string webTriggerId, WebElementList elements, ref Guid rqId)
        {
            CmdWebRep cmd = new CmdWebRep();

            cmd.ReportName = repName;
            cmd.InstanceName = instName;
            cmd.OpType = CmdWebRep.OperationType.GenRep;
            cmd.TriggerId = webTriggerId;
            cmd.UserName = userName;

            if (elements != null)
            {
                cmd.WebElements = elements;
            }

            ResultCmdWebRep result = new ResultCmdWebRep();

            Client client = new Client(host);
            Err rc = client.ExecuteCommand(cmd, result);
            rqId = result.RqId;
            return rc;
        }

        /// <summary>
        /// Copies the state, result code and web path whether or not the transport call succeeded.
        /// Callers must check the returned Err first.
        /// </summary>
        static public Err GetGenWebRepRqState(string host, Guid rqId, ref RequestState state, ref Err resultRc, ref string folder)
        {
            CmdGetWebRepRqState cmd = new CmdGetWebRepRqState();
            cmd.OpType = CmdWebRep.OperationType.GenRep;
            cmd.RqId = rqId;

            ResultCmdGetWebRepRqState result = new ResultCmdGetWebRepRqState();

            Client client = new Client(host);
            Err rc = client.ExecuteCommand(cmd, result);
            state = result.RqState;
            resultRc = result.Rc;
            folder = result.WebPath;
            return rc;
        }

        /// <summary>
        /// Sends a web report request and, when waitAnswer is set, polls once a second until the
        /// request reaches Complete or either error code stops being OK. When waitAnswer is
        /// false, it still sleeps and polls exactly once, so folder gets the first reported path.
        /// </summary>
        static public Err GenerateWebRep(string host, string repName, string instName, string userName, string webTriggerId, WebElementList elements, bool waitAnswer, ref string folder)
        {
            // resRc starts as Ok, so when the request itself is rejected the loop is skipped and
            // the transport error is returned.
            Guid rqId = new Guid();
            Err resRc = Err.Ok;

            Err rc = DoGenerateWebRepRq(host, repName, instName, userName, webTriggerId, elements, ref rqId);

            if (rc == Err.Ok)
            {
                RequestState state = RequestState.WaitProcessing;
                do
                {
                    Thread.Sleep(1000);
                    rc = GetGenWebRepRqState(host, rqId, ref state, ref resRc, ref folder);
                } while (waitAnswer && (state != RequestState.Complete) && (rc == Err.Ok) && (resRc == Err.Ok));
            }

            // A transport error is reported before the server's result code. A request that
            // finished with an error returns that result code.
            if (rc != Err.Ok)
            {
                return rc;
            }

            if (resRc != Err.Ok)
            {
                return resRc;
            }

            return Err.Ok;
        }

        /// <summary>
        /// Joins type, count and unit with spaces, so Last, 3 and days give "last 3 day". A type
        /// other than Current or Last yields the text "wrong type". A period that matches no case
        /// adds nothing, leaving a trailing space.
        /// </summary>
        static private string GetStringPeriodFixed(TimePeriodStruct.SFixed data)
        {
            string strFix = "";
            switch (data.m_Type)
            {
                case TimePeriodStruct.SFixed.EType.Current:
                    strFix = "current";
                    break;
                case TimePeriodStruct.SFixed.EType.Last:
                    strFix = "last";
                    break;
                default:
                    strFix = "wrong type";
                    break;
            }

            strFix += " ";
            strFix += data.m_iCount.ToString();
            strFix += " ";
            switch (data.m_Period)
            {
                case TimePeriodStruct.SFixed.EPeriod.minutes:
                    strFix += "minute";
                    break;
                case TimePeriodStruct.SFixed.EPeriod.hours:
                    strFix += "hour";
                    break;
                case TimePeriodStruct.SFixed.EPeriod.days:
                    strFix += "day";
                    break;
                case TimePeriodStruct.SFixed.EPeriod.weeks:
                    strFix += "week";
                    break;
                case TimePeriodStruct.SFixed.EPeriod.months:
                    strFix += "month";
                    break;
                case TimePeriodStruct.SFixed.EPeriod.quarters:
                    strFix += "quarter";
                    break;
                case TimePeriodStruct.SFixed.EPeriod.years:
                    strFix += "year";
                    break;
            }
            return strFix;
        }

    }
}
