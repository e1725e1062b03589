/*
 * Turns query-string parameters into a report generation request, checks access, and runs the
 * generation on a background thread through the wait page. Page_Load calls GetParams, which picks
 * one parser by report type. Each parser resolves the report first, then the instance, then its
 * own time, batch or period fields into the shared genData object. If the report is accessible and
 * enabled, GenerateReport registers this page as the wait-page processor. The wait page then calls
 * OnStart to launch GenerateThreadBody, polls IsDone, and ends with OnDone to redirect to the
 * result or post an error, or OnCancel to abort the thread.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Threading;
using WebCore;

namespace WebPortal
{
	public class generate : System.Web.UI.Page, IWaitPageProcessor
	{
	    /// <summary>
	    /// -1 means not resolved yet. ResolveReportNameId sets it, and ResolveInstanceNameId reads
	    /// it, so the report must be resolved before the instance.
	    /// </summary>
	    protected int reportId = -1;
	    protected int instanceId = -1;
		
		/// <summary>
		/// Holds every parsed parameter and, after the thread finishes, RunResult. It is shared
		/// between the request thread and the generation thread.
		/// </summary>
		private Generate genData = new Generate();

        /// <summary>
        /// Null until OnStart creates it. OnCancel sets it back to null.
        /// </summary>
        private Thread genThread = null;

	    protected int FindReportIdByName(string name)
	    {
	        return PortalDataManager.GetPortalData().reports.ReportIdByName(name);
	    }

	    protected string FindReportNameById(int id)
	    {
	        PortalData portalData = PortalDataManager.GetPortalData();
	        // Returns null when the portal data or the report is missing. Callers turn null into a
	        // parameter error.
	        if (portalData == null) return null;
	        SReport rep = portalData.reports.GetReport(id);
	        if (rep == null) return null;

	        return rep.strNameReport;
	    }

	    protected bool ResolveTriggerId()
		{
			if( Request.QueryString["TriggerId"] != null )
			{
				// The trigger id is stored on the shared WebRequestData, not in genData. An absent
				// TriggerId leaves that data untouched and still counts as success.
				string trID = Request.QueryString["TriggerId"];
				PortalData data = PortalDataManager.GetPortalData();
				if( data != null )
				{
					data.WebRequestData.TriggerId = trID;
					return true;
				}
				else
				{
					PortalDataManager.AddErrorMessage("Can't get PortalData structure while resolving trigger id");
					return false;
				}
			}
			else
			{
				return true;
			}
		}

		protected bool ResolveReportNameId()
		{
			if(( Request.QueryString["RepName"] != null )||( Request.QueryString["RepId"] != null ))
			{
				// RepId takes priority when both RepId and RepName are given.
				if( Request.QueryString["RepId"] != null )
				{
                    reportId = Convert.ToInt32(Request.QueryString["RepId"]);
					genData.reportName = FindReportNameById(reportId);
                    if (genData.reportName == null)
                    {
                        PortalDataManager.AddErrorMessage("Parameter error. Can't resolve report name by id.");
                        return false;
                    }
					return true;
				}
				else
				{
                    // ReportIdByName returns -1 for an unknown name. The name is then read back by
                    // id, so genData.reportName holds the stored name rather than the query text.
                    reportId = this.FindReportIdByName(Request.QueryString["RepName"]);
                    if (reportId == -1)
                    {
                        PortalDataManager.AddErrorMessage("Parameter error. Can't find report by name.");
                        return false;
                    }
					genData.reportName = FindReportNameById(reportId);
                    if (genData.reportName == null)
                    {
                        PortalDataManager.AddErrorMessage("Parameter error. Can't find report by id.");
                        return false;
                    }
                    return true;
				}
			}
			else
			{
                PortalDataManager.AddErrorMessage("Not enough parameters");
				return false;
			}
		}

		protected bool ResolveInstanceNameId()
		{
			if(( Request.QueryString["InstanceId"] != null )||( Request.QueryString["InstName"] != null ))
			{
				// InstanceId takes priority over InstName. On any failure, instanceName is reset
				// to "" and instanceId to -1 so no partial instance data is left behind.
				if( Request.QueryString["InstanceId"] != null )
				{
					this.instanceId = Convert.ToInt32(Request.QueryString["InstanceId"]);
                    SInstance si = PortalDataManager.GetPortalData().reports.GetInstance(this.reportId, this.instanceId);
					if(si != null)
					{
                        genData.instanceName = si.strNameInstance;
						return true;
					}
					else
					{
						PortalDataManager.AddErrorMessage("Parameter error. Can't resolve instance by id.");
						genData.instanceName = "";
						instanceId=-1;
						return false;
					}
				}
				else
				{
					genData.instanceName = Request.QueryString["InstName"];
                    instanceId = PortalDataManager.GetPortalData().reports.GetInstanceIdByName(reportId, genData.instanceName);

                    if (instanceId != -1)
					{
						return true;
					}
					else
					{
						PortalDataManager.AddErrorMessage("Parameter error. Can't resolve instance by name.");
						genData.instanceName = "";
						instanceId=-1;
						return false;
					}
				}
			}
			else
			{
                // With neither parameter given, the report is generated without an instance and
                // the method still succeeds.
                genData.instanceName = "";
                instanceId = -1;
				return true;
			}
		}

		protected bool GetWebParams()
		{
			return GetStaticParams();
		}

		protected bool GetStaticParams()
		{
			// The non-short-circuit "&" means the trigger id is resolved even when instance
			// resolution fails. The report is still resolved first through "&&", and a failure
			// there skips both.
			return ResolveReportNameId() && ResolveInstanceNameId() & ResolveTriggerId();
		}

		protected bool GetAbsoluteParams()
		{
			if( ResolveReportNameId() == false )return false;
			if( ResolveInstanceNameId() == false )return false;

            string strUTC = PortalDataManager.GetQueryString("UTCTime");
			// UTCTime must be present. "1" selects UTC, and any other non-empty value selects
			// local time.
			if( strUTC.Length > 0 )
			{
				if( strUTC == "1" )
				{
					genData.absoluteData.useUTCTime=true;
				}
				else
				{
					genData.absoluteData.useUTCTime=false;
				}
                string strFromDate = PortalDataManager.GetQueryString("ADateFrom");
				if( strFromDate.Length > 0 )
				{
                    // Parts 0, 1 and 2 of SplitDate are taken as day, month and year.
                    // Convert.ToInt32 throws FormatException for a non-numeric part.
                    string[] fromDateArr = TimeDef.SplitDate(strFromDate);
					genData.absoluteData.iFromDay = Convert.ToInt32(fromDateArr[0]);
					genData.absoluteData.iFromMonth = Convert.ToInt32(fromDateArr[1]);
					genData.absoluteData.iFromYear = Convert.ToInt32(fromDateArr[2]);
					// "&" rather than "&&" makes all three fields get read, so each missing or bad
					// one logs its own message before the single summary error.
					if( !( GetIntParam("ATimeFromH",ref genData.absoluteData.iFromHour) &
						GetIntParam("ATimeFromM",ref genData.absoluteData.iFromMinute) &
						GetIntParam("ATimeFromS",ref genData.absoluteData.iFromSecond)))
					{
                        PortalDataManager.AddErrorMessage("Parameter error. Time not specified.");
						return false;
					}

                    string strToDate = PortalDataManager.GetQueryString("ADateTo");
					if( strToDate.Length > 0 )
					{
                        string[] toDateArr = TimeDef.SplitDate(strToDate);
						genData.absoluteData.iToDay = Convert.ToInt32(toDateArr[0]);
						genData.absoluteData.iToMonth = Convert.ToInt32(toDateArr[1]);
						genData.absoluteData.iToYear = Convert.ToInt32(toDateArr[2]);
						return GetIntParam("ATimeToH",ref genData.absoluteData.iToHour) &
							GetIntParam("ATimeToM",ref genData.absoluteData.iToMinute) &
							GetIntParam("ATimeToS",ref genData.absoluteData.iToSecond);
					}
					else
					{
                        PortalDataManager.AddErrorMessage("Parameter error. ADateTo not specified.");
						return false;
					}
				}
				else
				{
                    PortalDataManager.AddErrorMessage("Parameter error. ADateFrom not specified.");
					return false;
				}
			}
			else
			{
                PortalDataManager.AddErrorMessage("Parameter error. UTC time flag not specified.");
				return false;
			}
		}

		protected bool GetOrigTimeParams()
		{
			if( ResolveReportNameId() == false )return false;
			if( ResolveInstanceNameId() == false )return false;

            string strDate = PortalDataManager.GetQueryString("OriginalDate");
			// The original date is optional. Without OriginalDate, originalData is left as it was
			// and the method succeeds.
			if( strDate.Length > 0 )
			{
                string[] dateArr = TimeDef.SplitDate(strDate);
				genData.originalData.iDay = Convert.ToInt32(dateArr[0]);
				genData.originalData.iMonth = Convert.ToInt32(dateArr[1]);
				genData.originalData.iYear = Convert.ToInt32(dateArr[2]);
				return GetIntParam("OriginalH",ref genData.originalData.iHour) &
					GetIntParam("OriginalM",ref genData.originalData.iMinute) &
					GetIntParam("OriginalS",ref genData.originalData.iSecond);
			}

			return true;
		}

        protected bool GetBatchParams()
        {
            if (ResolveReportNameId() == false) return false;
            if (ResolveInstanceNameId() == false) return false;

            genData.batchData.strBatchName = PortalDataManager.GetQueryString("BatchName");
            if (genData.batchData.strBatchName.Length <= 0)
            {
                PortalDataManager.AddErrorMessage("Parameter error. No BatchName specified.");
                return false;
            }

            string strBatchType = PortalDataManager.GetQueryString("BatchType");
            if (strBatchType.Length <= 0)
            {
                PortalDataManager.AddErrorMessage("Parameter error. No BatchType specified.");
                return false;
            }

            // int.Parse throws for a non-numeric BatchType. Modes 0 and 1 also need BatchCount,
            // mode 3 needs BatchAbsoluteID, and mode 2 needs nothing more.
            int bcType = int.Parse(strBatchType);
            switch(bcType)
            {
                case 0:
                    genData.batchData.strMode = "last";
                    if (GetIntParam("BatchCount", ref genData.batchData.iCount) == false)
                    {
                        PortalDataManager.AddErrorMessage("Parameter error. No BatchCount defined for last batch.");
                        return false;
                    }
                    break;
                case 1:
                    genData.batchData.strMode = "current";
                    if (GetIntParam("BatchCount", ref genData.batchData.iCount) == false)
                    {
                        PortalDataManager.AddErrorMessage("Parameter error. No BatchCount defined for current batch.");
                        return false;
                    }
                    break;
                case 2:
                    genData.batchData.strMode = "golden_batch";
                    break;
                case 3:
                    genData.batchData.strMode = "abs_batch_id";
                    genData.batchData.strAbsoluteName = PortalDataManager.GetQueryString("BatchAbsoluteID");
                    if (genData.batchData.strAbsoluteName.Length <= 0)
                    {
                        PortalDataManager.AddErrorMessage("Parameter error. No BatchAbsoluteID specified.");
                        return false;
                    }
                    break;
                default:
                    // Any other number selects a specific ID interval. BatchSpecIdGen is only
                    // checked for presence, and its value is not stored.
                    strBatchType = PortalDataManager.GetQueryString("BatchSpecIdGen");
                    if (strBatchType.Length <= 0)
                    {
                        PortalDataManager.AddErrorMessage("Parameter error. No BatchSpecIdGen specified.");
                        return false;
                    }
                    genData.batchData.specificBatchId.strBatchIdIntervalFrom = PortalDataManager.GetQueryString("BatchFrom");
                    genData.batchData.specificBatchId.strBatchIdIntervalTo = PortalDataManager.GetQueryString("BatchTo");
                    if (genData.batchData.specificBatchId.strBatchIdIntervalFrom.Length <= 0 ||
                        genData.batchData.specificBatchId.strBatchIdIntervalTo.Length <= 0)
                    {
                        PortalDataManager.AddErrorMessage("Parameter error. No BatchFrom or BatchTo specified.");
                        return false;
                    }
                    // The flag is set only after both interval ends are known to be non-empty.
                    genData.batchData.bSpecificBatchId = true;

                    break;
            }
            return true;
        }

        protected bool GetFixedParams()
        {
            if (ResolveReportNameId() == false) return false;
            if (ResolveInstanceNameId() == false) return false;

            // The try block turns exceptions from int.Parse, such as a non-numeric or overflowing
            // value, into a logged parameter error and a false result.
            try
            {
                string strMode = PortalDataManager.GetQueryString("FTimeMode");
                if (strMode.Length > 0)
                {
                    int nMode = int.Parse(strMode);
                    switch (nMode)
                    {
                        case 0:
                            genData.fixedData.strPeriod = "last";
                            break;
                        case 1:
                            genData.fixedData.strPeriod = "current";
                            break;
                        default:
                            PortalDataManager.AddErrorMessage("Parameter error. Unexpected data in FTimeMode.");
                            return false;
                    }
                }
                else
                {
                    PortalDataManager.AddErrorMessage("no FTimeMode specified");
                    return false;
                }

                string strValue = PortalDataManager.GetQueryString("FTimeNb");
                if (strValue.Length > 0)
                {
                    genData.fixedData.iValue = int.Parse(strValue);
                }
                else
                {
                    PortalDataManager.AddErrorMessage("Parameter error. No FTimeNb specified.");
                    return false;
                }


                // Mapping example: FTimeMode=0, FTimeNb=3, FTimePeriod=2 gives strPeriod "last",
                // iValue 3 and strType "day".
                string strPer = PortalDataManager.GetQueryString("FTimePeriod");
                if (strPer.Length > 0)
                {
                    int nPeriod = int.Parse(strPer);
                    switch (nPeriod)
                    {
                        case 0:
                            genData.fixedData.strType = "minute";
                            break;
                        case 1:
                            genData.fixedData.strType = "hour";
                            break;
                        case 2:
                            genData.fixedData.strType = "day";
                            break;
                        case 3:
                            genData.fixedData.strType = "week";
                            break;
                        case 4:
                            genData.fixedData.strType = "month";
                            break;
                        case 5:
                            genData.fixedData.strType = "quarter";
                            break;
                        case 6:
                            genData.fixedData.strType = "year";
                            break;
                        default:
                            PortalDataManager.AddErrorMessage("Parameter error. Unexpected data in FTimePeriod.");
                            return false;
                    }
                }
                else
                {
                    PortalDataManager.AddErrorMessage("Parameter error. No FTimePeriod specified.");
                    return false;
                }
            }
            catch (Exception e)
            {
                PortalDataManager.AddErrorMessage("Parameter error. Something goes wrong - " + e.Message);
                return false;
            }

            return true;
        }

		protected bool GetIntParam( string name, ref int value)
		{
            string sVal = PortalDataManager.GetQueryString(name);
			// An empty value and a parse failure both log a message and return false, and in
			// either case value keeps what it held before.
			if( sVal.Length > 0 )
			{
				try
				{
					value = int.Parse(sVal);
				}
				catch(Exception e)
				{
                    PortalDataManager.AddErrorMessage(string.Format("Parameter error. Error resolving integer parameter {0} - {1}",name,e.Message));
					return false;
				}
			}
			else
			{
                PortalDataManager.AddErrorMessage(string.Format("Parameter error. Integer parameter {0} not set",name)); 
				return false;
			}

			return true;
		}

		protected bool GetRelativeParams()
		{
			// "&&" resolves the report before the instance. The eight "&" terms are all evaluated,
			// so every missing or bad relative field is reported in one request.
			return
				( ResolveReportNameId() )&&(ResolveInstanceNameId())&&
				( 
				( GetIntParam("RDayFrom",ref genData.relativeData.iFromDays)) &
				( GetIntParam("RTimeFromH",ref genData.relativeData.iFromHours)) &
				( GetIntParam("RTimeFromM",ref genData.relativeData.iFromMinutes)) &
				( GetIntParam("RTimeFromS",ref genData.relativeData.iFromSeconds)) &
				( GetIntParam("RDayTo",ref genData.relativeData.iToDays )) &
				( GetIntParam("RTimeToH",ref genData.relativeData.iToHours)) &
				( GetIntParam("RTimeToM",ref genData.relativeData.iToMinutes)) &
				( GetIntParam("RTimeToS",ref genData.relativeData.iToSeconds))
				);
		}

        protected bool GetParams()
        {
            if (Request.QueryString["typeRep"] != null)
            {
                // The authenticated login is recorded for every report type before the
                // type-specific parser runs.
                genData.authUserName = WebCore.PortalDataManager.GetAuthLogin();

                // int.Parse throws for a non-numeric typeRep. A number outside the enum reaches
                // the default branch. Static and Web both end up in GetStaticParams.
                genData.generateType = (Generate.ReportType)int.Parse(Request.QueryString["typeRep"]);
                switch (genData.generateType)
                {
                    case Generate.ReportType.Static:
                        return GetWebParams();
                    case Generate.ReportType.Web:
                        return GetStaticParams();
                    case Generate.ReportType.Fixed:
                        return GetFixedParams();
                    case Generate.ReportType.Relative:
                        return GetRelativeParams();
                    case Generate.ReportType.Absolute:
                        return GetAbsoluteParams();
                    case Generate.ReportType.OrigTime:
                        return GetOrigTimeParams();
                    case Generate.ReportType.Batch:
                        return GetBatchParams();
                    default:
                        PortalDataManager.AddErrorMessage("Parameter error. Unknown report type - " + genData.generateType);
                        break;
                }
            }
            else
            {
                PortalDataManager.AddErrorMessage("Parameter error. No generation type specified.");
            }
            // Reached after an unknown type or a missing typeRep.
            return false;
        }

        public void GenerateThreadBody(object context)
        {
            // Runs on the generation thread. The context string passed to Thread.Start in OnStart
            // selects the portal data that the generation uses.
            genData.data = PortalDataManager.GetPortalData(context as string);

            switch (genData.generateType)
            {
                case Generate.ReportType.Static:
                    genData.GenerateStaticReport();
                    break;
                case Generate.ReportType.Fixed:
                    genData.GenerateDynFixedReport(genData.fixedData);
                    break;
                case Generate.ReportType.Relative:
                    genData.GenerateDynRelativeReport(genData.relativeData);
                    break;
                case Generate.ReportType.Absolute:
                    genData.GenerateDynAbsoluteReport(genData.absoluteData);
                    break;
                case Generate.ReportType.OrigTime:
                    genData.GenerateReportOrigTime(genData.originalData);
                    break;
                case Generate.ReportType.Batch:
                    genData.GenerateBatchReport(genData.batchData);
                    break;
                case Generate.ReportType.Web:
                    genData.GenerateWebReport();
                    break;
                default:
                    PortalDataManager.AddErrorMessage("System error. Unhandled report type generation - " + genData.generateType);
                    break;
            }
        }

		protected void GenerateReport()
		{
            // Running redirects to the wait page that is already in progress. Setup is treated as
            // a conflict. Any other state registers this page as the processor whose callbacks the
            // wait page will call.
            WaitPageProcessorCtl.ProcessState ps = WaitPageProcessorCtl.GetProcessState();

            switch(ps)
            {
                case WaitPageProcessorCtl.ProcessState.Running:
                    DRWeb.Redirect("wait.aspx");
                    break;
                case WaitPageProcessorCtl.ProcessState.Setup:
                    PortalDataManager.AddErrorMessage("System error. Wait process already running.");
                    DRWeb.RedirectDefault();
                    break;
                default:
                    if (WaitPageProcessorCtl.SetupWaitProcess(this))
                    {
                        DRWeb.Redirect("wait.aspx");
                    }
                    else
                    {
                        PortalDataManager.AddErrorMessage("System error. Can't setup wait process.");
                        DRWeb.RedirectDefault();
                    }
                    break;

            }
		}

		protected bool CheckGenerateAccess()
		{
			// Static and Web reports follow the showSRG setting, and the dynamic types follow
			// showDRG. An unknown type is refused.
			switch(this.genData.generateType)
			{
                case Generate.ReportType.Static:
                case Generate.ReportType.Web:
                    return DRWeb.showSRG;
                case Generate.ReportType.Fixed:
                case Generate.ReportType.Relative:
                case Generate.ReportType.Absolute:
                case Generate.ReportType.OrigTime:
                case Generate.ReportType.Batch:
                    return DRWeb.showDRG;
                default:
                    return false;
            }
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if(!IsPostBack)
			{
				this.Page.Title = DRWeb.GetLangString("TITLE_PAGE_GENERATE_REPORT");
				// Checks run in order: parameters, then the user's permission for this report
				// name, then the project setting. Only when all pass does generation start.
				if(GetParams())
				{
					if(DRWeb.IsReportAccessible(this.genData.reportName))
					{
						if(CheckGenerateAccess())
						{
                            GenerateReport();
						}
						else
						{
							PortalDataManager.AddErrorMessage("Report generation disabled by project settings. Check project web settings.");
						}
					}
					else
					{
						PortalDataManager.AddErrorMessage("Report is not accessible. Please check user permission for that report.");
					}
				}
				else
				{
					PortalDataManager.AddErrorMessage("Error while getting parameters.");
                }
            }
            // Reached on every request, including postbacks, after whichever branch above ran.
            DRWeb.RedirectDefault();
		}

        #region IWaitPageProcessor Members

        public string GetMessage(string context)
        {
            return DRWeb.GetLangString("PLEASE_WAIT");
        }

        public string GetTitle(string context)
        {
            return DRWeb.GetLangString("TITLE_PAGE_GENERATE_REPORT");
        }

        public bool IsDone(string context)
        {
            // False before OnStart has created the thread, and after OnCancel has cleared it. True
            // only once a started thread has finished.
            return (this.genThread != null)&&(!this.genThread.IsAlive);
        }

        public void OnDone(string context)
        {
            // RunResult is filled by the Generate methods on the generation thread. It is read
            // here only after IsDone has reported that the thread has finished.
            if (genData.RunResult.result)
            {
                // Portal data is reloaded before the redirect.
                WebPortal.DRWeb.ReloadPortalData();
                switch (genData.generateType)
                {
                    case WebCore.Generate.ReportType.Static:
                    case WebCore.Generate.ReportType.Absolute:
                    case WebCore.Generate.ReportType.Batch:
                    case WebCore.Generate.ReportType.Fixed:
                    case WebCore.Generate.ReportType.OrigTime:
                    case WebCore.Generate.ReportType.Relative:
                        DRWeb.RedirectToFileReport(genData.RunResult.reportName, genData.RunResult.instanceName);
                        break;
                    case WebCore.Generate.ReportType.Web:
                        // The report and instance names are URL-encoded. webPath is inserted as
                        // returned by the generator.
                        string redirectURL = DRWeb.GetRedirectBase() + string.Format("webreport.aspx?reportPath={0}&reportName={1}&instanceName={2}", genData.RunResult.webPath,
                            HttpUtility.UrlEncode(this.genData.reportName),
                            HttpUtility.UrlEncode(this.genData.instanceName));

                        DRWeb.Redirect(redirectURL);
                        break;
                    default:
                        WebCore.PortalDataManager.AddErrorMessage("Unhandled report type generation - " + genData.generateType);
                        DRWeb.RedirectDefault();
                        break;
                }
            }
            else
            {
                // Adds the generator's own message to the error when it has one.
                if (genData.RunResultMessage.Length > 0)
                {
                    WebCore.PortalDataManager.AddErrorMessage("Report generation was completed with error: " + genData.RunResultMessage);
                }
                else
                {
                    WebCore.PortalDataManager.AddErrorMessage("Report generation was completed with error.");
                }

                WebPortal.DRWeb.RedirectDefault();
            }
        }

        public void OnCancel(string context)
        {
            if(this.genThread != null && this.genThread.IsAlive)
            {
                try
                {
                    // Any exception from Abort is swallowed, and the reference is cleared either
                    // way. Afterwards IsDone returns false and OnStart may start a new thread.
                    this.genThread.Abort();
                }
                catch
                {
                }

                this.genThread = null;
            }
        }

        public void OnStart(string context)
        {
            // Only one generation thread is started per page instance, so a repeated OnStart call
            // does nothing.
            if(this.genThread == null)
            {
                this.genThread = new Thread(this.GenerateThreadBody);
                this.genThread.Start(context);
            }
        }

        public string CancelReturnURL(string context)
        {
            // After a cancel, the user is sent to main.aspx whatever the context.
            return "main.aspx";
        }

        #endregion
    }
}
