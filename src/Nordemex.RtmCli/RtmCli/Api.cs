/*
 * Publishes a static entry point in which every method forwards its arguments, unchanged and in
 * the same order, to the ApiImpl method of the same name and returns that method's result without
 * looking at it. No state is held here, so calls are independent at this layer and any rule about
 * call order lives in ApiImpl. Results come back in two ways: the return value (an int code, an
 * Err, or a RequestState for GetGenerationRequestStateEx) and ref parameters, through which
 * ApiImpl writes into the caller's own variables. C# requires ref arguments to be definitely
 * assigned, so callers must initialise every ref variable before the call, even when it only
 * carries output.
 */
using System;
using System.Collections.Generic;

using Nordemex.Build;
using Nordemex.CommLib;
using Nordemex.RemoteCommand;
using Nordemex.Report;

using Nordemex.Core.Data;
using Nordemex.Core.Generation;

namespace Nordemex.RtmCli 
{
	/// <summary>
	/// Holds no fields. Changing a signature here changes the public surface, and the matching
	/// ApiImpl signature must be kept in step or the forwarding call stops compiling.
	/// </summary>
	public static class Api
	{
		/// <summary>
		/// Both DateTime arguments are structs passed by value, so nothing the callee does can
		/// alter the caller's copies.
		/// </summary>
		static public string AbsoluteToString( DateTime dtDate, DateTime dtTime )
		{
			return ApiImpl.AbsoluteToString(dtDate, dtTime);
		}			

		static public string RelativeToString(int iDay, DateTime dtTime)
		{
			return ApiImpl.RelativeToString(iDay, dtTime);
		}

		/// <summary>
		/// rtmState is passed by reference, so ApiImpl can overwrite the caller's variable, while
		/// the int it returns is handed back untouched.
		/// </summary>
		static public int RtmState(
			string							host,
			ref ResultInfoSys.SRtmState		rtmState)
		{
			return ApiImpl.RtmState(host, ref rtmState);
		}

		static public int GetRtmSysInfo(
			string							host,
			ref	ResultInfoSys				rtmInfo)
		{
			return ApiImpl.GetRtmSysInfo(host, ref rtmInfo);
		}

		/// <summary>
		/// PathToFile is the only ref argument; TmpDirPath and the names go in by value, so any
		/// path ApiImpl produces reaches the caller only through PathToFile.
		/// </summary>
		static public int GetRepFile(
			string							host,
			Nordemex.RemoteCommand.CmdGetRepFile.FileTypes	FileType,
			string							strReportName,
			string							strInstanceName,
			string							TmpDirPath,
			ref string						PathToFile)
		{
			return ApiImpl.GetRepFile(
				host, 
				FileType, 
				strReportName, 
				strInstanceName, 
				TmpDirPath, 
				ref PathToFile
				);
		}

		static public int GetLicense(
			string							host,
			ref ResultInfoSys.SLicense		LicenseInfo)
		{
			return ApiImpl.GetLicense(host, ref LicenseInfo);
		}

		/// <summary>
		/// Three ref arguments (sessionId, iState and backupState) are filled by one forwarded
		/// call, so a caller reads all three together.
		/// </summary>
		static public int RtmInfo(
			string							host,
			ref Guid						sessionId,
			ref Nordemex.RemoteCommand.CmdInfoProj.ProjectState	iState,
			ref Nordemex.RemoteCommand.CmdInfoProj.BackupState	backupState)
		{
			return ApiImpl.RtmInfo(host, ref sessionId, ref iState, ref backupState);
		}

		static public int StartProject(
			string							host,
			string							projectPath
			)
		{
			return ApiImpl.StartProject(host, projectPath);
		}

		static public int ShutProject(
			string host)
		{
			return ApiImpl.ShutProject(host);
		}

		static public int ReloadProject(
			string host 
			)
		{
			return ApiImpl.ReloadProject(host);
		}

		static public int ReloadReport(
			string host
			)
		{
			return ApiImpl.ReloadReport(host);
		}

		/// <summary>
		/// Because batchDefList is ref, ApiImpl may assign a new List instance to the caller's
		/// variable instead of filling the one passed in, so callers should reread the variable
		/// after the call rather than keep an earlier reference.
		/// </summary>
		static public int BatchDefList(
			string							host,
			ref List<string>				batchDefList
			)
		{
			return ApiImpl.BatchDefList(host, ref batchDefList);
		}

		static public int BatchIdList(
			string							host,
			string							batchDefName,
			ref List<string>				batchIdList
			)
		{
			return ApiImpl.BatchIdList(host, batchDefName, ref batchIdList);
		}

		static public int ReportList(
			string							host,
			ref List<ReportInfoStruct>		resultList)
		{
			return ApiImpl.ReportList(host, ref resultList);
		}

		static public int InstanceList(
			string							host,
			string							reportName,
			ref List<InstanceInfoList.InstanceInfoStruct>		resultList)
		{
			return ApiImpl.InstanceList(host, reportName, ref resultList);
		}

		static public int ReportStatus(
			string							host,
			string							reportName,
			string							instanceName,
			ref List<ReportInfoStruct>		resultList
			)
		{
			return ApiImpl.ReportStatus(host, reportName, instanceName, ref resultList);
		}

		/// <summary>
		/// Passes two ref lists in one forward, so the caller gets both the ReportInfoStruct list
		/// and the ReportFileStruct list from a single call.
		/// </summary>
		static public int ReportStatusInfoFile(
			string							host,
			string							reportName,
			string							instanceName,
			ref List<ReportInfoStruct>		resultInfoList,
			ref List<ReportFileStruct>		resultFileList
			)
		{
			return ApiImpl.ReportStatusInfoFile(host, reportName, instanceName, ref resultInfoList, ref resultFileList);
		}

		/// <summary>
		/// The search window from dtStartSearchTime to dtEndSearchTime is forwarded as given; no
		/// check that start precedes end happens here.
		/// </summary>
		static public int ReportFileList(
			string							host,
			string							reportName,
			string							instanceName,
			DateTime						dtStartSearchTime,
			DateTime						dtEndSearchTime,
			ref List<ReportFileStruct>		resultList
			)
		{
			return ApiImpl.ReportFileList(host, reportName, instanceName, dtStartSearchTime, dtEndSearchTime, ref resultList);
		}

		static public int UmEnabled(
			string							host,
			ref bool						UmEnabled
			)
		{
			return ApiImpl.UmEnabled(host, ref UmEnabled);
		}

		/// <summary>
		/// login and password go in by value as plain strings; only accessMask comes back to the
		/// caller.
		/// </summary>
		static public int LoginReq(
			string							host,
			string							login,
			string							password,
			ref ResultInfoUM.AccesMask		accessMask
			)
		{
			return ApiImpl.LoginReq(host, login, password, ref accessMask);
		}

		static public int AuthReportList(
			string							host,
			string							login,
			ref List<string>				reportList
			)
		{
			return ApiImpl.AuthReportList(host, login, ref reportList);
		}

		static public int AuthInstanceList(
			string							host,
			string							login,
			string							reportName,
			 ref List<string>				m_InstanceList
			)
		{
			return ApiImpl.AuthInstanceList(host, login, reportName, ref m_InstanceList);
		}

		static public int GetProjectInfo(
			string							host,
			ref ResultInfoSys.SProjectInfo	projInfo
			)
		{
			return ApiImpl.GetProjectInfo(host, ref projInfo);
		}

		/// <summary>
		/// Unlike the other Generate methods, this one takes currTime rather than a
		/// TimePeriodStruct variant. rqId is ref, so the Guid ApiImpl writes reaches the caller.
		/// </summary>
		static public int GenerateStaticReport(
			string							host,
			string							reportName,
			string							instanceName,
			string							userName,
			DateTime						currTime,
			FormatType						formatMask,
			TargetType						targetMask,
			ItemList						itemList,
			ref Guid						rqId
			)
		{
			return ApiImpl.GenerateStaticReport(
				host,
				reportName,
				instanceName,
				userName,
				currTime,
				formatMask,
				targetMask,
				itemList,
				ref rqId);
		}

		/// <summary>
		/// Takes rqId by value, unlike the Generate methods that receive it by ref, so it accepts a
		/// Guid the caller already holds; genRc and state come back through ref.
		/// </summary>
		static public int GetGenerationRequestState(
			string							address,
			Guid							rqId,
			ref int							genRc,
			ref RequestState				state)
		{
			return ApiImpl.GetGenerationRequestState( address, rqId, ref genRc, ref state);
		}

		/// <summary>
		/// Returns a RequestState instead of an int code while still forwarding state by ref, so
		/// the caller gets a RequestState both as the return value and through state, plus
		/// fileInfo.
		/// </summary>
		static public RequestState GetGenerationRequestStateEx(
			string							address,
			Guid							rqId,
			ref int							genRc,
			ref RequestState				state,
			ref ReportFileStruct			fileInfo)
		{
			return ApiImpl.GetGenerationRequestStateEx(address, rqId, ref genRc, ref state, ref fileInfo);
		}

		static public int GenerateOriginalTimeReport(
			string							host,
			string							reportName,
			string							instanceName,
			string							userName,
			FormatType						formatMask,
			TargetType						targetMask,
			TimePeriodStruct.SOriginalTime	data,
			ItemList						itemList,
			ref Guid						rqId
			)
		{
			return ApiImpl.GenerateOriginalTimeReport(
				host,
				reportName,
				instanceName,
				userName,
				formatMask,
				targetMask,
				data,
				itemList,
				ref rqId);
		}

		/// <summary>
		/// iAbsRelType travels next to data unchanged; how it is interpreted is decided in ApiImpl,
		/// not here.
		/// </summary>
		static public int GenerateAbsRelReport(
			string							host,
			string							reportName,
			string							instanceName,
			string							userName,
			FormatType						formatMask,
			TargetType						targetMask,
			TimePeriodStruct.SAbsoluteRelative	data,
			int								iAbsRelType,
			ItemList						itemList,
			ref Guid						rqId
			)
		{
			return ApiImpl.GenerateAbsRelReport(
				host,
				reportName,
				instanceName,
				userName,
				formatMask,
				targetMask,
				data,
				iAbsRelType,
				itemList,
				ref rqId);
		}

		static public int GenerateFixedReport(
			string							host,
			string							reportName,
			string							instanceName,
			string							userName,
			FormatType						formatMask,
			TargetType						targetMask,
			TimePeriodStruct.SFixed			data,
			ItemList						itemList,
			ref Guid						rqId
			)
		{
			return ApiImpl.GenerateFixedReport(
				host,
				reportName,
				instanceName,
				userName,
				formatMask,
				targetMask,
				data,
				itemList,
				ref rqId
				);
		}

		static public int GenerateBatchReport(
			string							host,
			string							reportName,
			string							instanceName,
			string							userName,
			FormatType						formatMask,
			TargetType						targetMask,
			TimePeriodStruct.SBatchBased	data,
			ItemList						itemList,
			ref Guid						rqId
			)
		{
			return ApiImpl.GenerateBatchReport(
				host,
				reportName,
				instanceName,
				userName,
				formatMask,
				targetMask,
				data,
				itemList,
				ref rqId);
		}

		/// <summary>
		/// waitAnswer and folder are forwarded as given, and the Err from ApiImpl is returned
		/// without being checked.
		/// </summary>
		static public Err GenerateWebRep(
			string							host,
			string							repName,
			string							instName,
			string							userName,
			string							webTriggerId,
			WebElementList					elements,
			bool							waitAnswer,
			ref string						folder)
		{
			return ApiImpl.GenerateWebRep(
				host,
				repName,
				instName,
				userName,
				webTriggerId,
				elements,
				waitAnswer,
				ref folder);
		}

		/// <summary>
		/// Takes the same inputs as GenerateWebRep except waitAnswer, and hands back an rqId
		/// through ref instead of a folder.
		/// </summary>
		static public Err DoGenerateWebRepRq(
			string							host,
			string							repName,
			string							instName,
			string							userName,
			string							webTriggerId,
			WebElementList					elements,
			ref Guid						rqId)
		{
			return ApiImpl.DoGenerateWebRepRq(
				host,
				repName,
				instName,
				userName,
				webTriggerId,
				elements,
				ref rqId);
		}

		/// <summary>
		/// The returned Err and resultRc share the Err type, so the outcome of this call and the
		/// request's own result code are reported separately; folder also comes back by ref.
		/// </summary>
		static public Err GetGenWebRepRqState(
			string							host,
			Guid							rqId,
			ref RequestState				state,
			ref Err							resultRc,
			ref string						folder)
		{
			return ApiImpl.GetGenWebRepRqState( host, rqId, ref state, ref resultRc, ref folder);
		}
	}
}
