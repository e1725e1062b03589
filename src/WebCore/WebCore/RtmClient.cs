namespace     WebCore
{
    using     System;
    using     System.Collections;
    using     System.Collections.Generic;
    using     Nordemex;
    using     Nordemex.RemoteCommand;
    using     Nordemex.RtmCli;
    using     Nordemex.CommLib;
    using     Nordemex.Core.Data;
    using     Nordemex.Core.Generation;
    
    /// <summary>
    /// Wraps one Client built from the configured server address and turns each portal query into a
    /// server command/result pair. Most list methods return true even when the server call fails,
    /// so an empty list is the only sign of failure there.
    /// </summary>
    public class RtmClient
    {
        

        /** DEFAULT_RTM_SRV_ADDRESS declaration
        *
        */
        public static string DEFAULT_RTM_SRV_ADDRESS = AppSettingsProxy.Instance["DefaultRtmServerAddress"];

        /**
        * protected ref to main Client object
        */
        private Client cli;

        /** Constructor used to initialize the client with address of the
        * machine where has the RTM Server, by default it takes localhost and the
        * port 10777
        */
        public RtmClient()
        {
            // The setting is read once into a static field. An empty value is replaced here and
            // the replacement is kept for every later instance and for GetReportGenStatus, which
            // reads the same field.
            if (DEFAULT_RTM_SRV_ADDRESS == "")
            {
                DEFAULT_RTM_SRV_ADDRESS = "localhost:10777";
            }
            // Each RtmClient owns its own Client, and every command in this class goes through it.
            cli = new Client(DEFAULT_RTM_SRV_ADDRESS);
        }
        /**
        * get the client object initialized
        */
        public Client GetClient()
        {
            return cli;
        }

        /**
        * gets if the RTM Server is started and with the generator
        * or the logger or both started, so the rtm has sense to run
        * otherwise the RTM has no sense to run with neither the
        * generator or the logger started, returns true if success
        * @return true if success
        */
	public bool GetRtmEnabled(ref bool bRtmEnabled)
        {
            // create command
            CmdInfoSys cmd = new CmdInfoSys();
            // The state query is the only operation this command carries. The result is cast to
            // ResultInfoSys below, so the result object must be created as that type.
            cmd.m_iOperationType = CmdInfoSys.CommandType.InfoSysRtmState;
            // create result
            ResultCmd res = new ResultInfoSys();
            // execute command
            Err err = cli.ExecuteCommand(cmd, res);
            // if success
            if (err == Err.Ok)
            {
                ResultInfoSys infosys = (ResultInfoSys)res;
                // The server counts as enabled when either the generator or the logger is running.
                // It counts as disabled only when both are stopped.
                if ((infosys.m_RtmState.m_bGeneratorState)
                     || (infosys.m_RtmState.m_bLoggerState))
                {
                    bRtmEnabled = true;
                }
		else
		{
			bRtmEnabled = false;
		}
		// A true return means the state was read, not that the server is enabled. Callers must
		// check bRtmEnabled as well.
		return true;
            }
            // On failure bRtmEnabled keeps whatever value the caller passed in.
            return false;
        }

        /**
        * Updates the database table of datasource Tags Values with the values
        * as a mve file does it it visible here the source and
        * ArListValues both syncronised with the same length
        * returns true if success
        * @param source is the name of the datasource
        * @param ArListValues is the list of values that are wanted to be updated in the rtm database
        * @return true is correct other fail
        */
        public bool     MveUpdateDb(string source, ArrayList ArListValues)
        {
            // create  command
            CmdMveData cmd = new     CmdMveData();
            cmd.m_iOperationType     = (int)CmdMveData.CommandTypes.MveDataWrite;
            cmd.m_strSrcName = source;

            // A fresh struct is made for each item so no value from one item reaches the next.
            MveValuesList.MveValueStruct    val;

            // Each element must be an SMveData, or the foreach cast throws InvalidCastException. A
            // null list throws before anything is sent. An empty list still sends a command with
            // no values.
            foreach(SMveData mData in ArListValues)
            {
                val = new     MveValuesList.MveValueStruct();
                // This resets all fields, so only one of m_strVal or m_dblVal is set below and the
                // other keeps its initial value.
                val.InitValues();
                    
                val.m_strTagName = mData.Name;
						
                // A non-empty string wins and the item is sent as text. A null or empty string
                // falls back to the double value, so "" cannot be sent as a string.
                if(mData.StrVal != null)
                {
                    if(mData.StrVal.Length > 0)
                    {
                        val.m_strVal = mData.StrVal;
                        //sent  as string
                    }
                    else
                    {
                        val.m_dblVal = mData.DblVal;
                    }
                }
                else
                {
                    val.m_dblVal = mData.DblVal;
                }
                    
                // The field is named as UTC and gets mData.Timestamp unchanged. No conversion
                // happens here.
                val.m_dtTimestampUTC = mData.Timestamp;
						
                cmd.m_MveValuesList.AddValue(val);
            }
					
            // create result
            ResultCmd    res = new     ResultMveData();
            // execute command; true only when the server took the values (no error, zero result)
            return cli.ExecuteCommand(cmd, res) == Err.Ok && ((ResultMveData)res).m_iResult == 0;
        }

        /**
        * Get the folder Directory where is located the report files
        * returns true is the folder is returned
        * @return true is correct other fail
        */
        public bool     GetReportsFolder(ref string strReportsFolder)
        {
            CmdInfoSys cmd = new CmdInfoSys();
            cmd.m_iOperationType = CmdInfoSys.CommandType.InfoSysProject;
            ResultInfoSys resInfo = new ResultInfoSys();
            Err err = cli.ExecuteCommand(cmd, resInfo);
						   		      
            if (err == Err.Ok)
            {
                // strReportsFolder is written only on success. On failure it keeps the caller's
                // value.
                strReportsFolder =   resInfo.m_ProjectInfo.m_strReportsFolderPath;
                return true;
            }
            return false;
        }

        /**
        * Get the list of BatchDefinition as vector of strings
        * returns true is the BatchDef is filled
        * @return true is correct other fail
        */
        public bool     GetBatchDefList(ref ArrayList ArBatchDefList)
        {
            // An existing list is not cleared, so entries are appended to whatever the caller
            // passed in.
            if(ArBatchDefList == null)
            {
                ArBatchDefList = new ArrayList();
            }
		
		    CmdInfoBatch cmd = new CmdInfoBatch();
		    cmd.m_iOperationType = (int)CmdInfoBatch.CommandTypes.BatchDefList;
            ResultCmd resInfo = new ResultInfoBatch();
						
		    // The error is ignored. m_ResultList is read whether or not the call succeeded.
		    cli.ExecuteCommand(cmd, resInfo);
						
            ResultInfoBatch resultInfo = (ResultInfoBatch)resInfo;
		    foreach(string str in resultInfo.m_ResultList)
		    {
			    ArBatchDefList.Add(str);
		    }
		    return true;		
        }

        /// <summary>
        /// Lists the batch IDs of one batch definition between start and end. On failure infoList
        /// is left as the caller passed it. On success it is replaced by the result's list itself,
        /// not a copy.
        /// </summary>
        public bool GetBatchIdInfoList(string batchDefName, DateTime start, DateTime end, 
            ref List<BatchIdInfo> infoList)
        {
            CmdInfoBatchIdList cmd = new CmdInfoBatchIdList();
            ResultCmdInfoBatchIdList resInfo = new ResultCmdInfoBatchIdList();
            cmd.BatchDefName = batchDefName;
            cmd.TimeStart = start;
            cmd.TimeEnd = end;
            Err err = this.cli.ExecuteCommand(cmd, resInfo);
            if (err != Err.Ok)
            {
                return false;
            }
            infoList = resInfo.IdList;
            return true;
        }

        /**
        * Get the list of reports in the database RTM
        * with it's corresponding license and properties File inside
        * also has the list of instances of each report and in each instance
        * the properties file and the actual last pdf and excel that has generated
        * returns true is the list is filled
        * @return true is correct other fail
        */
        public bool     GetReports(ref List<SReport> ArReports)
        {
            // Unlike GetBatchDefList, an existing list is cleared first, so the result holds only
            // this call's reports.
            if(ArReports == null)
            {
                ArReports = new List<SReport>();
            }
            else
            {
                ArReports.Clear();
            }
		
            CmdInfoRep    cmd = new     CmdInfoRep();
            cmd.m_iOperationType     = CmdInfoRep.CommandTypes.ReportList;
            ResultInfoRep resInfo = new ResultInfoRep();
						
            // The error is ignored, so a failed call gives whatever the result object holds by
            // default.
            cli.ExecuteCommand(cmd, resInfo);
						
            // cnt is the position of the report in the server's list and is passed to SReport as
            // its index.
            int cnt = 0;
            foreach(ReportInfoStruct rep in resInfo.m_ReportInfoList.GetReportList())
            {
                SReport sRep = new SReport(rep,cnt);

                // One more round trip per report fetches its files, so the cost grows with the
                // number of reports.
                CmdInfoRep cmd2 = new CmdInfoRep();
                cmd2.m_iOperationType = CmdInfoRep.CommandTypes.ReportFileList;
                cmd2.m_strReportName = rep.m_strNameReport;
                // The search window runs from a fixed early date up to local now, so in practice
                // it asks for every file of the report.
                cmd2.m_dtStartSearchTime = new System.DateTime(1970,2,1);
                cmd2.m_dtEndSearchTime = DateTime.Now;

                ResultInfoRep resInfo2 = new ResultInfoRep();
                cli.ExecuteCommand(cmd2, resInfo2);
						
                List<SReportFile> ArFilesR = new List<SReportFile>();
				
                foreach(ReportFileStruct xRep in resInfo2.m_ReportFileList.GetInfoFileList())
                {	
                    // if exist the pdf
                    if( xRep.m_strPdfFile.Length != 0 && xRep.m_strXlsFile.Length == 0)
                    {
                        SReportFile rf = new SReportFile(sRep);
                        rf.Format = SReportFile.EFormat.FORMAT_PDF;
                        rf.fileName = xRep.m_strPdfFile;
                        rf.fileTime = xRep.m_dtPdfTimestamp;
                        ArFilesR.Add(rf);
                    }
                    // if exist the xls
                    else if( xRep.m_strPdfFile.Length == 0 && xRep.m_strXlsFile.Length != 0)
                    {
                        SReportFile rf = new SReportFile(sRep);
                        rf.Format = SReportFile.EFormat.FORMAT_EXCEL;
                        rf.fileName = xRep.m_strXlsFile;
                        rf.fileTime = xRep.m_dtXlsTimestamp;
                        ArFilesR.Add(rf);
                    }
                    // if exist both pdf and xls
                    else if( xRep.m_strPdfFile.Length != 0 &&
                             xRep.m_strXlsFile.Length != 0)
                    {
                        SReportFile rf = new SReportFile(sRep);
                        rf.Format = SReportFile.EFormat.FORMAT_PDF;
                        rf.fileName = xRep.m_strPdfFile;
                        rf.fileTime = xRep.m_dtPdfTimestamp;
                        ArFilesR.Add(rf);
						
                        rf = new SReportFile(sRep);
                        rf.Format = SReportFile.EFormat.FORMAT_EXCEL;
                        rf.fileName = xRep.m_strXlsFile;
                        rf.fileTime = xRep.m_dtXlsTimestamp;
                        ArFilesR.Add(rf);
                    }
                }
                // Files are attached to the report before it is added, so callers never see a
                // report without its file list.
                sRep.ArReportFiles = ArFilesR;
                ArReports.Add(sRep);
                cnt ++;
            }		
            return true;
        }

        /**
        * Get the instances of the report given as name
        * and returns in ArInstances
        * with it's corresponding propertis file and the actual
        * files generated pdf and excel
        * returns true is the list of instances is filled
        * @return true is correct other fail
        */
        public bool     GetInstances(SReport rep, ref List<SInstance> ArInstances)
        {
            // Only the report name is sent to the server. The SReport itself becomes the parent of
            // each SInstance and file.
            String repName = rep.strNameReport;
            if(ArInstances == null)
            {
                ArInstances = new List<SInstance>();
            }
            else
            {
                ArInstances.Clear();
            }
		
            CmdInfoRep cmd1 = new CmdInfoRep();
		    cmd1.m_iOperationType = CmdInfoRep.CommandTypes.InstanceList;
		    cmd1.m_strReportName = repName;
            ResultCmd resInfo1 = new     ResultInfoRep();
		
            cli.ExecuteCommand(cmd1, resInfo1);
		
            ResultInfoRep result1 = (ResultInfoRep)resInfo1;
		
            // cnt is the instance's position in the server list and is passed to SInstance as its
            // index.
            int cnt = 0;
            foreach(InstanceInfoList.InstanceInfoStruct inst in result1.m_InstanceInfoList.GetInstanceList())
            {	
                SInstance sInst = new SInstance(rep,cnt);
                sInst.strNameInstance = inst.m_strInstanceName;
                sInst.strDescInstance = inst.m_strInstanceDesc;
                sInst.dtLastGenerationTime = inst.m_dtLastGenerationTime;
                sInst.dtNextGenerationTime = inst.m_dtNextGenerationTime;
			
                // One extra request per instance fetches its files over the same open-ended window
                // as GetReports.
                CmdInfoRep cmd2 = new CmdInfoRep();
                cmd2.m_iOperationType = CmdInfoRep.CommandTypes.InstanceFileList;
                cmd2.m_strReportName = repName;
                cmd2.m_strInstanceName = inst.m_strInstanceName;
                cmd2.m_dtStartSearchTime = new System.DateTime(1970,2,1);
                cmd2.m_dtEndSearchTime = System.DateTime.Now;
                ResultCmd resInfo2 = new     ResultInfoRep();
                cli.ExecuteCommand(cmd2, resInfo2);
			
                ResultInfoRep result2 = (ResultInfoRep)resInfo2;
			
                List<SReportFile> ArFilesI = new List<SReportFile>();
			
                foreach(ReportFileStruct xRep in result2.m_ReportFileList.GetInfoFileList())
                {		
                    // if exist the pdf
                    if( xRep.m_strPdfFile.Length != 0 && xRep.m_strXlsFile.Length == 0)
                    {
                        // Instance files are created with the instance as parent, so they link
                        // back to the instance, not straight to the report.
                        SReportFile rf = new SReportFile(sInst);
                        rf.Format = SReportFile.EFormat.FORMAT_PDF;
                        rf.fileName = xRep.m_strPdfFile;
                        rf.fileTime = xRep.m_dtPdfTimestamp;
                        ArFilesI.Add(rf);
                    }
                    // if exist the xls
                    else if( xRep.m_strPdfFile.Length == 0 && xRep.m_strXlsFile.Length != 0)
                    {
                        SReportFile rf = new SReportFile(sInst);
                        rf.Format = SReportFile.EFormat.FORMAT_EXCEL;
                        rf.fileName = xRep.m_strXlsFile;
                        rf.fileTime = xRep.m_dtXlsTimestamp;
                        ArFilesI.Add(rf);
                    }
                    // if exist both pdf and xls
                    else if( xRep.m_strPdfFile.Length != 0 &&
                             xRep.m_strXlsFile.Length != 0)
                    {
                        SReportFile rf = new SReportFile(sInst);
                        rf.Format = SReportFile.EFormat.FORMAT_PDF;
                        rf.fileName = xRep.m_strPdfFile;
                        rf.fileTime = xRep.m_dtPdfTimestamp;
                        ArFilesI.Add(rf);
					
                        rf = new SReportFile(sInst);
                        rf.Format = SReportFile.EFormat.FORMAT_EXCEL;
                        rf.fileName = xRep.m_strXlsFile;
                        rf.fileTime = xRep.m_dtXlsTimestamp;
                        ArFilesI.Add(rf);						
                    }
                }
			
                // The file list is set before the instance is added to the output.
                sInst.ArInstanceFiles = ArFilesI;
                ArInstances.Add(sInst);
			
                cnt ++;
            }
            return true;
        }

        /// <summary>
        /// Picks the parent of a new file entry. If instance is given it becomes the parent,
        /// otherwise the report does. This matches the request type chosen in the callers.
        /// </summary>
        private SReportFile NewReportInstanceFile(SReport report, SInstance instance)
        {
            SReportFile rep = null;
            if (instance != null)
            {
                rep = new SReportFile(instance);
            }
            else
            {
                rep = new SReportFile(report);
            }
            return rep;
        }
        /**
        * Gets the files of a report or an instance
        * that are of a certain time interval given by
        * fromTime to toTime
        * the result comes in ArFileReports vector of structs ReportFile
        * returns true is the vector is filled
        * @return true is correct other fail
        */
        public bool GetReportFilesTimeInterval(SReport report, SInstance instance, DateTime fromTime, DateTime toTime, ref List<SReportFile> ArFileReports)
        {
            if(ArFileReports == null)
            {
                ArFileReports = new List<SReportFile>();
            }
            else
            {
                ArFileReports.Clear();
            }
		
            CmdInfoRep cmd = new CmdInfoRep();
            // A null instance asks for the report's own files. Otherwise the instance's files are
            // asked for and its name is sent too.
            if(instance == null)
            {
	            cmd.m_iOperationType = CmdInfoRep.CommandTypes.ReportFileList;
            }
            else
            {
                cmd.m_iOperationType = CmdInfoRep.CommandTypes.InstanceFileList;
                cmd.m_strInstanceName = instance.strNameInstance;
            }

            // The caller's bounds are sent unchanged. Nothing here checks that fromTime is before
            // toTime.
            cmd.m_dtStartSearchTime = fromTime;
            cmd.m_dtEndSearchTime = toTime;
            cmd.m_strReportName = report.strNameReport;
	
            ResultCmd res = new ResultInfoRep();
		    // The error is ignored. A failed call gives an empty or default file list, and the
		    // method still returns true.
		    cli.ExecuteCommand(cmd, res);
		
            ResultInfoRep resultInfo = (ResultInfoRep)res;
		
            foreach(ReportFileStruct rep in resultInfo.m_ReportFileList.GetInfoFileList())
            {
                // This uses the same split as GetReports: a PDF-only record gives one entry,
                // Excel-only gives one, both gives PDF then Excel, and neither gives none.
                if( rep.m_strPdfFile.Length != 0 && rep.m_strXlsFile.Length == 0)
                {
                    SReportFile tempStruct = NewReportInstanceFile(report, instance);
                    tempStruct.Format = SReportFile.EFormat.FORMAT_PDF;
                    tempStruct.fileName = rep.m_strPdfFile;
                    tempStruct.fileTime = rep.m_dtPdfTimestamp;
                    ArFileReports.Add(tempStruct);
                }
                else if( rep.m_strPdfFile.Length == 0 && rep.m_strXlsFile.Length != 0)
                {
                    SReportFile tempStruct = NewReportInstanceFile(report, instance);
                    tempStruct.Format = SReportFile.EFormat.FORMAT_EXCEL;
                    tempStruct.fileName = rep.m_strXlsFile;
                    tempStruct.fileTime = rep.m_dtXlsTimestamp;
                    ArFileReports.Add(tempStruct);
                }
                else if( rep.m_strPdfFile.Length != 0 &&
                         rep.m_strXlsFile.Length != 0)
                {
                    SReportFile tempStruct = NewReportInstanceFile(report, instance);
                    tempStruct.Format = SReportFile.EFormat.FORMAT_PDF;
                    tempStruct.fileName = rep.m_strPdfFile;
                    tempStruct.fileTime = rep.m_dtPdfTimestamp;
                    ArFileReports.Add(tempStruct);
				
                    tempStruct = NewReportInstanceFile(report, instance);
                    tempStruct.Format = SReportFile.EFormat.FORMAT_EXCEL;
                    tempStruct.fileName = rep.m_strXlsFile;
                    tempStruct.fileTime = rep.m_dtXlsTimestamp;
                    ArFileReports.Add(tempStruct);						
                }
            }
            return true;
        }

        /**
        * waits until the request previously launched to
        * the generator is done
        * @return true if it is done without error, false if it failed or could not be polled
        */
        public bool     GetReportGenStatus(Guid rqid)
        {
            // This command object is built but never sent. Polling goes through Api with the
            // static server address instead.
            CmdGetGenRqState cmd = new CmdGetGenRqState();
		
		    int errCode = 0;
            RequestState st = RequestState.Invalid;
            // Polls once a second until the request reports done. A poll that fails, or answers
            // with no state, ends it with false.
            do{
                if(st != RequestState.Invalid) System.Threading.Thread.Sleep(1000);
                if(Api.GetGenerationRequestState(DEFAULT_RTM_SRV_ADDRESS,rqid, ref errCode, ref st) != 0 || st == RequestState.Invalid)
                    return false;
            }while(st != RequestState.Complete);
	
            // errCode is the generation's own result; a request done with an error gives false.
            return errCode == 0;
        }

        /**
        * gets the state of a report or of one of its instances
        * returns true if the state list is fetched correctly
        * @return true if the command is successful on the server
        */
        public bool GetReportStatus(string reportName, string instanceName, ref List<ReportInfoStruct> resultList)
        {
            CmdInfoRep cmd = new CmdInfoRep();
            cmd.m_iOperationType = CmdInfoRep.CommandTypes.ReportStatus;
            cmd.m_strReportName = reportName;
            // instanceName is sent as given and may be null to ask only about the report.
            cmd.m_strInstanceName = instanceName;
            ResultCmd resInfo = new ResultInfoRep();
            Err err = cli.ExecuteCommand(cmd, resInfo);
            if (err != Err.Ok)
            {
                return false;
            }
            ResultInfoRep result = (ResultInfoRep)resInfo;
            // On success resultList is replaced by the server's list. On failure it is left
            // unchanged.
            resultList = result.m_ReportInfoList.GetReportList();
            return true;
        }

        /**
        * Gets the information of the Project from the RTM Server
        * in parameters:
        * SesionId, the string it will contain the session guid in string format
        * State is protocol.CmdInfoProj.ProjectState 
        * returns true or false all correct
        */
        public bool GetInfoProject(ref Guid SessionId, ref CmdInfoProj.ProjectState State)
        {
            CmdInfoProj cmd = new CmdInfoProj();
            ResultCmdInfoProj resInfo = new ResultCmdInfoProj();
            Err err = cli.ExecuteCommand(cmd, resInfo);
            if (err == Err.Ok)
            {
                // SessionId and State are written only when the command succeeds.
                SessionId = resInfo.SessionId;
                State = resInfo.ProjectState;
                return true;
            }
            return false;
        }

        /**
        * Get the state of the WEB server if is enable to translate to html or not so if the
        * server is on and works correctly the conversion from rpt to html
        * @return true is operation success
        */
        public bool GetInfoProjWeb(ref bool webEnabled, ref int webClientCount, ref bool mveEnabled, ref bool umEnabled, ref ArrayList stationList)
        {
            CmdInfoProjWeb cmd = new CmdInfoProjWeb();
            ResultCmdInfoProjWeb resInfo = new ResultCmdInfoProjWeb();
            // The out values are copied before the error is checked, so on failure they hold the
            // result object's defaults.
            Err err = cli.ExecuteCommand(cmd, resInfo);
            webEnabled = resInfo.WebEnabled;
            webClientCount = resInfo.WebClientCount;
            mveEnabled = resInfo.MveEnabled;
            umEnabled = resInfo.UmEnabled;
            // An existing station list is not cleared, so stations are appended.
            if (stationList == null)
            {
                stationList = new ArrayList();
            }
            SStation sst;
            foreach(Nordemex.RemoteCommand.WebStationsList.WebStationStruct v in resInfo.WebStnList.GetWebStationsList())
            {
                sst = new SStation();
                sst.Name = v.m_strStnName;
                sst.URL = v.m_strStnUrl;
                stationList.Add(sst);
            }
            // When the server lists no stations, one named "DefaultStation" is added, with its URL
            // from app settings. Callers always get at least one new entry, even on failure.
            if (resInfo.WebStnList.GetWebStationsList().Count == 0)
            {
                sst = new SStation();
                sst.Name = "DefaultStation";
                sst.URL = AppSettingsProxy.Instance["DefaultStation"];
                stationList.Add(sst);                   
            }

            if (err == Err.Ok)
            {
                return true;
            }
            else
            {
                return false;
            }      
        }

        /*****************************************
        * Filter things
        *****************************************/

        /**
        * Login into the web server with the username and password 
        * if using the user manager is in the RTM Server database
        * @param username
        * @param password
        * @return true is success
        */
        public bool AuthUser( string username, string password, ref ResultInfoUM.AccesMask accessMask, ref string defaultReport)
        {
            // The access mask is reset before the call, so a failed login leaves no rights.
            // defaultReport is left unchanged on failure.
            accessMask = 0;
            CmdInfoUM                  cmd = new CmdInfoUM();
            cmd.m_iOperationType = CmdInfoUM.CommandTypes.LoginReq;
            cmd.m_strUserName = username;
            cmd.m_strPassword = password;
            ResultInfoUM res = new ResultInfoUM();
            // Only an OK result counts as successful authentication, and only then are rights and
            // the default report copied.
            if (cli.ExecuteCommand(cmd, res) == Err.Ok)
            {
               accessMask = res.m_UserAccessMask;
               defaultReport = res.UserDefaultReportName;
               return true; 
            }
            return false;
        }

        /**
        * get the list of reports where the logged user has permissions
        * @param username
        * @param password
        * @param ArReportsUser
        * @return true is success
        */
        public bool GetReportsUser(string username, string password, ref List<string> ArReportsUser)
        {
            // This default list is thrown away below, because the result's list always replaces
            // it.
            if(ArReportsUser == null)
            {
                ArReportsUser = new List<string>();
            }
	
            CmdInfoUM cmd = new CmdInfoUM();
            cmd.m_iOperationType = CmdInfoUM.CommandTypes.AuthRepList;
            cmd.m_strUserName = username;
            cmd.m_strPassword = password;
            ResultInfoUM res = new     ResultInfoUM();
		
            // The error is ignored, and the method returns true even if the server rejected the
            // credentials.
            cli.ExecuteCommand(cmd, res);
		
            // The caller gets the result object's own list, not a copy.
            ArReportsUser = res.m_ResultList;
            return true;
        }

        /**
        * gets the instances of a report list of instnaces where logged user has permissions
        * @param username
        * @param password
        * @param ArInstancesUser
        * @return true is success
        */
        public bool GetInstancesUser(string username, string password, string reportname, ref ArrayList ArInstancesUser)
        {
            // An existing list is not cleared, so instance names are appended.
            if(ArInstancesUser == null)
            {
                ArInstancesUser = new ArrayList();
            }
	
            CmdInfoUM cmd = new CmdInfoUM();
            cmd.m_iOperationType = CmdInfoUM.CommandTypes.AuthInstList;
            cmd.m_strUserName = username;
            cmd.m_strPassword = password;
            cmd.m_strReportName = reportname;
            ResultCmd res = new ResultInfoUM();
            // The error is ignored. On failure nothing may be appended, but true is still
            // returned.
            cli.ExecuteCommand(cmd, res);
            ResultInfoUM resultInfo = (ResultInfoUM)res;
		
            foreach(string str in resultInfo.m_ResultList)
            {
                ArInstancesUser.Add(str);
            }	
            return true;
        }

        /*****************************************
	    * Mve things
	    *****************************************/
        /**
        * gets the list of datasources as list of strings already filled
        * returns true is the vector is filled
        * @return true is correct other fail
        */
        public bool GetDatasources(ref ArrayList ArDatasources)
        {
            if(ArDatasources == null)
            {
                ArDatasources = new ArrayList();
            }
	
            CmdMveInfo cmd = new CmdMveInfo();
            cmd.m_iOperationType = (int)CmdMveInfo.CommandTypes.MveSrcList;
            ResultCmd res = new ResultMveInfo();
            cli.ExecuteCommand(cmd, res);
            ResultMveInfo resultInfo = (ResultMveInfo)res;
	
            foreach(string str in resultInfo.m_ResultList)
            {
                ArDatasources.Add(str);
            }

            return true;
        }

        /**
        * gets the list of datasources items as list of strings already filled
        * for a a particular source given as parameter
        * returns true is the vector is filled
        * @return true is correct other fail
        */
        public bool GetDatasourceItems(string datasource, ref ArrayList ArDsItems)
        {
            if(ArDsItems == null)
            {
                ArDsItems = new ArrayList();
            }

            CmdMveInfo cmd = new CmdMveInfo();
            // Items are wrapped in SDatasourceItem, unlike GetDatasources, which adds bare strings.
            cmd.m_iOperationType = (int)CmdMveInfo.CommandTypes.MveTagList;
            cmd.m_strSrcName = datasource;
            ResultCmd res = new ResultMveInfo();
            cli.ExecuteCommand(cmd, res);
            ResultMveInfo resultInfo = (ResultMveInfo)res;
	
            foreach(string str in resultInfo.m_ResultList)
            {
                SDatasourceItem dsItem = new SDatasourceItem();
                dsItem.Name = str;
                ArDsItems.Add(dsItem);
            }

            return true;
        }

        /*****************************************
	    * Get Find Stuff
	    *****************************************/
        /**
        * gets the list of files that matches the keywords ini filename
        * within the time interval dates provided
        * returns true if the file list is filled
        * @return true is correct other fail
        */
        public bool GetFindReportFile(
            SReport report, 
            SInstance instance, 
            DateTime dtFrom, 
            DateTime dtTo,
            string strKeywordFilename, 
            string strKeywordReportfile, 
            ref ArrayList ArListReportFile)
        {

            if(ArListReportFile == null)
            {
                ArListReportFile = new ArrayList();
            }
            else
            {
                ArListReportFile.Clear();
            }

            CmdInfoFile cmd = new CmdInfoFile();
            // The instance name is sent only when an instance is given, so a null instance
            // searches the report's own files.
            cmd.m_iOperationType = (int)CmdInfoFile.CommandTypes.FileFind;
            cmd.m_strReportName = report.strNameReport;
            if(instance != null)
            {
	            cmd.m_strInstanceName = instance.strNameInstance;
            }
            cmd.m_dtStartTime = dtFrom;
            cmd.m_dtEndTime = dtTo;
            // Two separate filters are sent: one for text in the file name and one for text in the
            // file body.
            cmd.m_strFileNameText = strKeywordFilename;
            cmd.m_strFileBodyText = strKeywordReportfile;

            ResultCmd res = new ResultInfoFile();
            cli.ExecuteCommand(cmd, res);	
	
            ResultInfoFile resultInfo = (ResultInfoFile)res;

            foreach(ReportFileStruct rep in resultInfo.m_ReportFileList.GetInfoFileList())
            {
                // This uses the same PDF/Excel split as the other file lists. Parents come from
                // NewReportInstanceFile to match the scope searched.
                if(rep.m_strPdfFile.Length != 0 && rep.m_strXlsFile.Length == 0)
                {
                    SReportFile tempStruct = NewReportInstanceFile(report, instance);
                    tempStruct.Format = SReportFile.EFormat.FORMAT_PDF;
                    tempStruct.fileName = rep.m_strPdfFile;
                    tempStruct.fileTime = rep.m_dtPdfTimestamp;
                    ArListReportFile.Add(tempStruct);
                }
                else if(rep.m_strPdfFile.Length == 0 && rep.m_strXlsFile.Length != 0)
                {
                    SReportFile tempStruct = NewReportInstanceFile(report, instance);
                    tempStruct.Format = SReportFile.EFormat.FORMAT_EXCEL;
                    tempStruct.fileName = rep.m_strXlsFile;
                    tempStruct.fileTime = rep.m_dtXlsTimestamp;
                    ArListReportFile.Add(tempStruct);
                }
                else if(rep.m_strPdfFile.Length != 0 && rep.m_strXlsFile.Length != 0)
                {
                    SReportFile tempStruct = NewReportInstanceFile(report, instance);
                    tempStruct.Format = SReportFile.EFormat.FORMAT_PDF;
                    tempStruct.fileName = rep.m_strPdfFile;
                    tempStruct.fileTime = rep.m_dtPdfTimestamp;
                    ArListReportFile.Add(tempStruct);
				
                    tempStruct = NewReportInstanceFile(report, instance);
                    tempStruct.Format = SReportFile.EFormat.FORMAT_EXCEL;
                    tempStruct.fileName = rep.m_strXlsFile;
                    tempStruct.fileTime = rep.m_dtXlsTimestamp;
                    ArListReportFile.Add(tempStruct);			
                }
            }
            return true;
        }

        /*****************************************
        * Listen things
        *****************************************/

        /**
        * gets the list of stations that listen to some instances
        * returns true if the file list is filled
        * @return true is correct other fail
        */
        public bool GetStations(ref ArrayList ArStations)
        {
            if(ArStations == null)
            {
                ArStations = new ArrayList();
            }
            else
            {
                ArStations.Clear();
            }
            CmdInfoWeb cmd = new CmdInfoWeb();

            cmd.m_iOperationType = (int)CmdInfoWeb.CommandTypes.WebStation;
            ResultCmd res = new ResultInfoWeb();
            cli.ExecuteCommand(cmd, res);
            ResultInfoWeb resultInfo = (ResultInfoWeb)res;

            SStation sst;
            foreach(Nordemex.RemoteCommand.WebStationsList.WebStationStruct v in resultInfo.m_listWeb.GetWebStationsList())
            {
                sst = new SStation();
                sst.Name = v.m_strStnName;
                sst.URL = v.m_strStnUrl;
                ArStations.Add(sst);
            }
            // This uses the same fallback as GetInfoProjWeb: with no stations from the server, one
            // "DefaultStation" entry is added from app settings.
            if (resultInfo.m_listWeb.GetWebStationsList().Count == 0)
            {
                sst = new SStation();
                sst.Name = "DefaultStation";
                sst.URL = AppSettingsProxy.Instance["DefaultStation"];
                ArStations.Add(sst);
            }
            return true;
        }

        /*****************************************
        * Generate things on Demand
        *****************************************/

        /**
        * generates a report in the folder configured
        * returns true is the call was correct
        * @return true is correct other fail
        */
        public bool GenStaticInstance(
            string reportName, 
            string instanceName, 
            string triggerId,
            string userName,
            Nordemex.Core.Data.WebElementList weList,
            ItemList itemList,
            ref Guid rqId)
        {
            CmdGenRep               cmd = new CmdGenRep();
            // Every generate method asks for both XLS and PDF and marks the request as coming from
            // the web. Only the operation type and its own fields differ.
            cmd.m_iOperationType    = CmdGenRep.OperationType.GenRep;
            cmd.m_nGenRequestSource = Nordemex.Report.GenRequestSource.WEB;
            cmd.m_strRepName        = reportName;
            cmd.m_strInstName       = instanceName;
            cmd.m_FormatMask        = Nordemex.Report.FormatType.Excel | Nordemex.Report.FormatType.Pdf;
            cmd.TriggerId           = triggerId;
            cmd.itemList            = itemList;
            cmd.UserName            = userName;
            // Web elements are set only when given, so a null list leaves the command's default in
            // place.
            if (weList != null)
            {
                cmd.WebElements = weList;
            }
            

            ResultCmdGenRep result = new ResultCmdGenRep();
            this.cli.ExecuteCommand(cmd, result);
            // rqId is the handle for polling progress with GetReportGenStatus. A failed call is
            // not reported, so rqId is whatever the result holds.
            rqId = result.RqId;
            return true;
        }

        /// <summary>
        /// Uses the same static instance operation but sends an explicit time instead of a trigger
        /// id, to generate for the period containing that time.
        /// </summary>
        public bool GenOriginalTimePeriod(
            string reportName,
            string instanceName,
            string userName,
            DateTime time,
            ItemList itemList,
            ref Guid rqId
            )
        {
            CmdGenRep cmd = new CmdGenRep();
            cmd.m_iOperationType = CmdGenRep.OperationType.GenRep;
            cmd.m_nGenRequestSource = Nordemex.Report.GenRequestSource.WEB;
            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            cmd.m_FormatMask = Nordemex.Report.FormatType.Excel | Nordemex.Report.FormatType.Pdf;
            cmd.currTime = time;
            cmd.itemList = itemList;
            cmd.UserName = userName;
            ResultCmdGenRep result = new ResultCmdGenRep();
            this.cli.ExecuteCommand(cmd, result);
            rqId = result.RqId;
            return true;
        }

        /**
        * generates a report in the folder configured
        * using as report timestamp the time/date actual
        * and as timestamp of the files itself the actual time/date
        * @return true is correct other fail
        */
        public bool     GenDynFixedReport(
            String reportName, 
            String instanceName,
            String userName,
            String timeDef,
            ItemList itemList,
            ref Guid rqId)
        {
            CmdGenTimeRep cmd = new CmdGenTimeRep();
            cmd.OpType = CmdGenTimeRep.OperationType.TimeFixed;
            cmd.m_nGenRequestSource = Nordemex.Report.GenRequestSource.WEB;
            cmd.m_FormatMask = Nordemex.Report.FormatType.Excel | Nordemex.Report.FormatType.Pdf;
            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            // The time definition string is passed to the server as is and is not parsed here.
            cmd.m_strFixTimeDef = timeDef;
            cmd.itemList = itemList;
            cmd.UserName = userName;
            ResultCmdGenRep result = new ResultCmdGenRep();
            cli.ExecuteCommand(cmd, result);
            rqId = result.RqId;
            return true;    
        }

        /**
        * generates a report in the folder configured
        * using as report timestamp the time/date actual
        * and as timestamp of the files itself the actual time/date
        * @return true is correct other fail
        */
        public bool     GenDynAbsoluteReport(
            String reportName, 
            String instanceName,
            String userName,
            String timeFrom, 
            String timeTo,
            ItemList itemList,
            bool utcTime,
            ref Guid rqId)
        {
            CmdGenTimeRep cmd = new CmdGenTimeRep();
            cmd.OpType = CmdGenTimeRep.OperationType.TimeAbsolute;
            cmd.m_nGenRequestSource = Nordemex.Report.GenRequestSource.WEB;
            cmd.m_FormatMask = Nordemex.Report.FormatType.Excel | Nordemex.Report.FormatType.Pdf;
            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            cmd.m_strStartTime = timeFrom;
            cmd.m_strEndTime = timeTo;
            // Only the absolute variant sends the UTC flag. The relative variant leaves it at the
            // command's default.
            cmd.m_bUTCTime = utcTime;
            cmd.itemList = itemList;
            cmd.UserName = userName;
            ResultCmdGenRep result = new ResultCmdGenRep();
            cli.ExecuteCommand(cmd, result);
            rqId = result.RqId;
            return true;
        }

        /**
        * generates a report in the folder configured
        * using as report timestamp the time/date actual
        * and as timestamp of the files itself the actual time/date
        * @return true is correct other fail
        */
        public bool     GenDynRelativeReport(
            String reportName, 
            String instanceName,
            String userName,
            String timeFrom, 
            String timeTo,
            ItemList itemList,
            ref Guid rqId)
        {
            CmdGenTimeRep cmd = new CmdGenTimeRep();
            cmd.OpType = CmdGenTimeRep.OperationType.TimeRelative;
            cmd.m_nGenRequestSource = Nordemex.Report.GenRequestSource.WEB;
            cmd.m_FormatMask = Nordemex.Report.FormatType.Excel | Nordemex.Report.FormatType.Pdf;
            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            cmd.m_strStartTime = timeFrom;
            cmd.m_strEndTime = timeTo;
            cmd.itemList = itemList;
            cmd.UserName = userName;
            ResultCmdGenRep result = new ResultCmdGenRep();
            cli.ExecuteCommand(cmd, result);
            rqId = result.RqId;
            return true;
        }

        /**
        * generates a report in the folder configured
        * using as report timestamp the time/date actual
        * and as timestamp of the files itself the actual time/date
        * @return true is correct other fail
        */
        public bool     GenBatchLast(
            String reportName, 
            String instanceName,
            String userName,
            String batchName,
            int nCountBatch,
            ItemList itemList,
            ref Guid rqId)
        {
            CmdGenBatchRep cmd = new CmdGenBatchRep();
            // The last and current variants share one operation and differ only in the relative
            // batch keyword. nCountBatch sets how many batches back are counted.
            cmd.OpType = CmdGenBatchRep.OperationType.BatchRelative;
            cmd.m_nGenRequestSource = Nordemex.Report.GenRequestSource.WEB;
            cmd.m_FormatMask = Nordemex.Report.FormatType.Excel | Nordemex.Report.FormatType.Pdf;
            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            cmd.m_strBatchDefName = batchName;
            cmd.m_iBatchCnt = nCountBatch;
            // This keyword is plain text. It must match what the server expects.
            cmd.m_strRelBatchDef = "last";
            cmd.itemList = itemList;
            cmd.UserName = userName;
            ResultCmdGenRep result = new ResultCmdGenRep();
            cli.ExecuteCommand(cmd, result);
            rqId = result.RqId;
            return true;            
        }

        /**
	    * generates a report in the folder configured
	    * using as report timestamp the time/date actual
	    * and as timestamp of the files itself the actual time/date
	    * @return true is correct other fail
	    */
        public bool GenBatchCurrent(
            String reportName, 
            String instanceName,
            String userName,
            String batchName,
            int nCountBatch,
            ItemList itemList,
            ref Guid rqId)
        {
            CmdGenBatchRep cmd = new CmdGenBatchRep();
            cmd.OpType = CmdGenBatchRep.OperationType.BatchRelative;
            cmd.m_nGenRequestSource = Nordemex.Report.GenRequestSource.WEB;
            cmd.m_FormatMask = Nordemex.Report.FormatType.Excel | Nordemex.Report.FormatType.Pdf;
            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            cmd.m_strBatchDefName = batchName;
            cmd.m_iBatchCnt = nCountBatch;
            cmd.m_strRelBatchDef = "current";
            cmd.itemList = itemList;
            cmd.UserName = userName;
            ResultCmdGenRep result = new ResultCmdGenRep();
            cli.ExecuteCommand(cmd, result);
            rqId = result.RqId;
            return true;
        }

        /**
        * generates a report in the folder configured
        * using as report timestamp the time/date actual
        * and as timestamp of the files itself the actual time/date
        * @return true is correct other fail
        */
        public bool     GenBatchGolden(
            String reportName, 
            String instanceName,
            String userName,
            String batchName, 
            ItemList itemList,
            ref Guid rqId)
        {
            CmdGenBatchRep cmd = new CmdGenBatchRep();
            // The golden variant sends only the batch definition name, with no ID or count.
            cmd.OpType = CmdGenBatchRep.OperationType.BatchGolden;
            cmd.m_nGenRequestSource = Nordemex.Report.GenRequestSource.WEB;
            cmd.m_FormatMask = Nordemex.Report.FormatType.Excel | Nordemex.Report.FormatType.Pdf;
            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            cmd.m_strBatchDefName = batchName;
            cmd.itemList = itemList;
            cmd.UserName = userName;
            ResultCmdGenRep result = new ResultCmdGenRep();
            cli.ExecuteCommand(cmd, result);
            rqId = result.RqId;
            return true;            
        }

        /**
        * generates a report in the folder configured  byu giving the id of the batch needed
        * @return true is correct other fail
        */
        public bool GenBatchAbsolute(
            string reportName, 
            string instanceName,
            string userName,
            string batchName, 
            string batchID,
            ItemList itemList,
            ref Guid rqId)
        {
            CmdGenBatchRep cmd = new CmdGenBatchRep();
            cmd.OpType = CmdGenBatchRep.OperationType.BatchAbsolute;
            cmd.m_nGenRequestSource = Nordemex.Report.GenRequestSource.WEB;
            cmd.m_FormatMask = Nordemex.Report.FormatType.Excel | Nordemex.Report.FormatType.Pdf;
            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            cmd.m_strBatchDefName = batchName;
            // A single batch is asked for as a range whose start and end are the same ID.
            cmd.m_strBatchIDStart = batchID;
            cmd.m_strBatchIDEnd = batchID;
            cmd.itemList = itemList;
            cmd.UserName = userName;
            ResultCmdGenRep result = new ResultCmdGenRep();
            cli.ExecuteCommand(cmd, result);
            rqId = result.RqId;
            return true;            
        }

        /**
        * generates a report in the folder configured
        * using as report timestamp the time/date actual
        * and as timestamp of the files itself the actual time/date
        * @return true is correct other fail
        */
        public bool GenBatchSpecificInterval(
            string reportName, 
            string instanceName,
            string userName,
            string batchName, 
            string startBatchID, 
            string endBatchID,
            ItemList itemList,
            ref Guid rqId)
        {
            CmdGenBatchRep cmd = new CmdGenBatchRep();
            // Uses the same absolute operation as GenBatchAbsolute, but with separate start and
            // end IDs, so it covers the whole range.
            cmd.OpType = CmdGenBatchRep.OperationType.BatchAbsolute;
            cmd.m_nGenRequestSource = Nordemex.Report.GenRequestSource.WEB;
            cmd.m_FormatMask = Nordemex.Report.FormatType.Excel | Nordemex.Report.FormatType.Pdf;
            cmd.m_strRepName = reportName;
            cmd.m_strInstName = instanceName;
            cmd.m_strBatchDefName = batchName;
            cmd.m_strBatchIDStart = startBatchID;
            cmd.m_strBatchIDEnd = endBatchID;
            cmd.itemList = itemList;
            cmd.UserName = userName;
            ResultCmdGenRep result = new ResultCmdGenRep();
            cli.ExecuteCommand(cmd, result);
            rqId = result.RqId;
            return true;
        }
    }
}
