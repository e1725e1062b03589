/*
 * Builds the page for choosing a batch definition and browsing its batch IDs before generating a
 * dynamic report. On first load it checks that project data is loaded and that web reports and
 * report generation are enabled, and otherwise posts an error and redirects. If all checks pass it
 * fills the batch definition list and shows the report name and, when one is given, the instance
 * name. The browse button handlers fetch the batch ID list for the selected definition and fill
 * the From/To or absolute-ID drop-downs. Selection handlers copy the chosen batch's time into the
 * time text boxes and keep From and To on the same batch ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using WebCore;
using Nordemex.Core.Data;

namespace WebPortal
{
    public class drg : System.Web.UI.Page
    {
        /// <summary>
        /// Filled by ReadBatchNames and read by FillComboBatchNames, so ReadBatchNames must run
        /// first. Reused across calls by clearing it.
        /// </summary>
        public ArrayList batchNamesArray;
        /// <summary>
        /// Passed by ref to GetInstancesList in Page_Load, which fills it for the current report.
        /// </summary>
        public List<WebCore.SInstance> listInstances;

        protected HtmlTable idTableNames;
        protected HtmlGenericControl RepName;
        protected HtmlGenericControl RepInstance;
        protected UpdatePanel UpdatePanel_loadingError;
        protected HtmlGenericControl blockLoadingBrowseError;
        protected Label Label_batchLoadingError;
        protected UpdatePanel UpdatePanel_loading;
        protected HtmlGenericControl blockLoadingBrowse;
        protected Label Label_batchLoading;
        protected HtmlSelect batchDef;
        protected UpdatePanel UpdatePanel_absoluteBatchs;
        protected DropDownList batchAbsoluteId;
        protected UpdatePanel UpdatePanel_btnBrowseBatchIDs;
        protected Button btnBrowseAbsoluteId;
        protected UpdatePanel UpdatePanel_batchFrom;
        protected DropDownList batchFrom;
        protected UpdatePanel UpdatePanel_batchTo;
        protected DropDownList batchTo;
        protected UpdatePanel UpdatePanel_btnBatchBrowse;
        protected LinkButton batchBrowse;
        protected UpdatePanel UpdatePanel_batchTimeFrom;
        protected TextBox batchTimeFrom;
        protected UpdatePanel UpdatePanel_batchTimeTo;
        protected TextBox batchTimeTo;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.Page.Title = getLangString("DYN_REP_GEN");
                DRWeb.DRBodyAttrs = "onload=\"SwitchMode()\"";

                if (PortalDataManager.IsDataLoaded())
                {
                    if (PortalDataManager.IsWebEnabled())
                    {
                        if (PortalDataManager.IsWebReportEnabled())
                        {
                            if (!IsPostBack)
                            {
                                if (ReadBatchNames())
                                {
                                    FillComboBatchNames();
                                }

                                // Convert.ToInt32 throws FormatException when RepId is not
                                // numeric. The value is HTML-encoded before conversion.
                                int repId = Convert.ToInt32(Page.Server.HtmlEncode(Convert.ToString(Request.QueryString["RepId"])));

                                int idFile = Convert.ToInt32(Page.Server.HtmlEncode(Convert.ToString(Request.QueryString["FileId"])));

                                string repName = PortalDataManager.GetPortalData().reports.GetNameReport(repId);

                                RepName.InnerText = repName;

                                // With no InstanceId in the query, the second row of the names
                                // table is removed so no instance line is shown.
                                if (Request.QueryString["InstanceId"] == null)
                                {
                                    idTableNames.Rows.RemoveAt(1);
                                }
                                else
                                {
                                    int instanceId = Convert.ToInt32(Page.Server.HtmlEncode(Convert.ToString(Request.QueryString["InstanceId"])));
                                    // If the instance list cannot be read, the instance row is
                                    // dropped in the same way as when no InstanceId is given.
                                    bool bResult = PortalDataManager.GetPortalData().GetInstancesList(repId, ref listInstances);

                                    if (!bResult)
                                    {
                                        idTableNames.Rows.RemoveAt(1);
                                    }
                                    else
                                    {
                                        SInstance instance = PortalDataManager.GetPortalData().reports.GetInstance(repId, instanceId);
                                        RepInstance.InnerText = instance.strNameInstance;
                                    }
                                }
                                // Both the loading and error blocks start hidden. Their label
                                // texts are set here once, so later partial postbacks only toggle
                                // their visibility.
                                HideBrowseLoading();
                                HideBrowseLoadingError();
                                Label_batchLoadingError.Text = getLangString("BATCH_IDS_REQUEST_ERROR");
                                Label_batchLoading.Text = getLangString("BATCH_IDS_REQUEST_LOADING");
                            }
                        }
                        else
                        {
                            PortalDataManager.AddErrorMessage("Report generation disabled");

                            DRWeb.RedirectDefault();
                            return;
                        }
                    }
                    else
                    {
                        PortalDataManager.AddErrorMessage("Web reports disabled for project");

                        DRWeb.RedirectDefault();
                        return;
                    }
                }
                else
                {
                    PortalDataManager.AddErrorMessage("Project data did not loaded. Please reload project.");
                    DRWeb.RedirectDefault();
                }
            }
        }

        protected string GetSpinSize()
        {
            string val = WebCore.AppSettingsProxy.Instance["sizeSpinCtrl"];
            // An empty setting becomes "0".
            return val != "" ? val : "0";
        }

        protected string getLangString(string key)
        {
            return DRWeb.GetLangString(key);
        }

        protected string GetSource()
        {
            return Page.Server.HtmlEncode(Convert.ToString(Request.QueryString["source"]));
        }

        protected bool ReadBatchNames()
        {
            if (batchNamesArray != null)
            {
                batchNamesArray.Clear();
            }
            else
            {
                batchNamesArray = new System.Collections.ArrayList();
            }

            // The result reports whether the portal data could supply the list. When it is false,
            // Page_Load leaves the combo empty.
            return PortalDataManager.GetPortalData().GetBatchDefList(ref batchNamesArray);
        }

        protected void FillComboBatchNames()
        {
            // Sorted in place so the definitions appear in the drop-down in ArrayList's default
            // order. Every element is cast to string below.
            batchNamesArray.Sort();

            for (int i = 0; i < batchNamesArray.Count; i++)
            {
                batchDef.Items.Add((string)batchNamesArray[i]);
            }
        }

        protected void batchBrowse_Click(object sender, EventArgs e)
        {
            // The button is disabled while the request runs and re-enabled once the result is
            // known, whether it succeeded or failed.
            batchBrowse.Enabled = false;
            HideBrowseLoadingError();
            ShowBrowseLoading();
            string strBatchDefName = batchDef.Value;
            List<BatchIdInfo> idList = new List<BatchIdInfo>();

            // DateTime.MinValue is passed for both range bounds. idList is filled by ref.
            bool bResult = PortalDataManager.GetPortalData().GetBatchIdInfoList(strBatchDefName, new DateTime(), new DateTime(), ref idList);

            HideBrowseLoading();
            batchBrowse.Enabled = true;
            // On failure the error block is shown and the existing From/To items are left
            // unchanged.
            if (!bResult)
            {
                ShowBrowseLoadingError();
                return;
            }

            batchFrom.Items.Clear();
            batchTo.Items.Clear();
            // One SBatchId is reused for every row. Its fields are copied into new strings for
            // each ListItem, so reusing it does not affect earlier items.
            SBatchId batchId = new SBatchId();

            for (int i = 0; i < idList.Count; i++)
            {
                batchId.batchID = idList[i].Id;
                batchId.end = idList[i].TimeEnd;
                batchId.start = idList[i].TimeStart;

                string s;
                // Each item value has the form "ticks|[i]time". For example, row 2 starting at
                // 09:05:03 gives "<start ticks>|[2]M.D.Y 09:05:03". The row index keeps values
                // distinct when two batches share a start time, since a DropDownList identifies
                // the posted selection by value.
                s = batchId.start.Ticks.ToString() + "|[" + i.ToString() + "]" + getBatchStrTime(batchId.start);
                batchFrom.Items.Add(new ListItem(batchId.batchID, s));
                s = batchId.end.Ticks.ToString() + "|[" + i.ToString() + "]" + getBatchStrTime(batchId.end);
                batchTo.Items.Add(new ListItem(batchId.batchID, s));
            }
            UpdatePanel_batchFrom.Update();
            UpdatePanel_batchTo.Update();


            // After the lists are rebuilt, SelectedValue is the first item's value, or an empty
            // string for an empty list. RemoveNumRow strips everything through "]" and leaves only
            // the formatted time.
            batchTimeFrom.Text = RemoveNumRow(batchFrom.SelectedValue);
            UpdatePanel_batchTimeFrom.Update();

            batchBrowse.Enabled = true;
            batchTimeTo.Text = RemoveNumRow(batchTo.SelectedValue);
            UpdatePanel_batchTimeTo.Update();
        }

        protected string getBatchStrTime(DateTime time)
        {
            String strTime = "";

            // Month, day and year are not zero-padded. Hour, minute and second are padded to two
            // digits below. For example, 9:05:03 on the 7th of the 3rd month gives "3.7.<year>
            // 09:05:03".
            strTime = time.Month.ToString() + '.' + time.Day.ToString() + '.' + time.Year.ToString() + ' ';
            if (time.Hour < 10)
            {
                strTime = strTime + '0';
            }
            strTime = strTime + time.Hour.ToString() + ':';
            if (time.Minute < 10)
            {
                strTime = strTime + '0';
            }
            strTime = strTime + time.Minute.ToString() + ':';
            if (time.Second < 10)
            {
                strTime = strTime + '0';
            }
            strTime = strTime + time.Second.ToString();

            return strTime;
        }

        protected void HideBrowseLoading()
        {
            // The style is cleared first so no earlier visibility or position entry remains.
            // Absolute positioning takes the hidden block out of the page flow, so it leaves no
            // gap.
            blockLoadingBrowse.Style.Clear();
            blockLoadingBrowse.Style.Add("visibility", "hidden");
            blockLoadingBrowse.Style.Add("position", "absolute");
            // Asks the panel to re-render its content in the partial-page response, so the change
            // reaches the browser.
            UpdatePanel_loading.Update();
        }
        protected void HideBrowseLoadingError()
        {
            blockLoadingBrowseError.Style.Clear();
            blockLoadingBrowseError.Style.Add("visibility", "hidden");
            blockLoadingBrowseError.Style.Add("position", "absolute");
            UpdatePanel_loadingError.Update();
        }

        protected void ShowBrowseLoading()
        {
            blockLoadingBrowse.Style.Clear();
            blockLoadingBrowse.Style.Add("visibility", "visible");
            // Relative positioning puts the block back into the normal page flow while it is
            // visible.
            blockLoadingBrowse.Style.Add("position", "relative");
            UpdatePanel_loading.Update();
        }

        protected void ShowBrowseLoadingError()
        {
            blockLoadingBrowseError.Style.Clear();
            blockLoadingBrowseError.Style.Add("visibility", "visible");
            blockLoadingBrowseError.Style.Add("position", "relative");
            UpdatePanel_loadingError.Update();
        }

        /// <summary>
        /// Drops every character up to and including the first "]". If there is no "]", IndexOf
        /// gives -1, so zero characters are removed and the string comes back unchanged.
        /// </summary>
        protected string RemoveNumRow(string timeAndNumRow)
        {
            return timeAndNumRow.Remove(0, timeAndNumRow.IndexOf(']') + 1);
        }

        protected void batchAbsolute_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        protected void batchFrom_SelectedIndexChanged(object sender, EventArgs e)
        {
            // s[1] is the "[i]time" part of the value. The formatted time holds no "|", so the
            // split always gives two parts for items built by batchBrowse_Click.
            string[] s = batchFrom.SelectedValue.Split('|');
            batchTimeFrom.Text = RemoveNumRow(s[1]);
            // Both lists are built from the same idList in the same order, so the matching batch
            // ID is usually at the same index. With duplicate IDs, the first match wins.
            for (int i = 0; i < batchTo.Items.Count; i++)
            {
                if (batchTo.Items[i].Text == batchFrom.Items[batchFrom.SelectedIndex].Text)
                {
                    batchTo.SelectedIndex = i;
                    UpdatePanel_batchTo.Update();
                    s = batchTo.SelectedValue.Split('|');
                    batchTimeTo.Text = RemoveNumRow(s[1]);
                    UpdatePanel_batchTimeTo.Update();
                    return;
                }
            }
        }

        protected void batchTo_SelectedIndexChanged(object sender, EventArgs e)
        {
            string[] s = batchTo.SelectedValue.Split('|');
            batchTimeTo.Text = RemoveNumRow(s[1]);
        }

        /// <summary>
        /// Works like batchBrowse_Click but fills a single list whose values are
        /// "startTicks|endTicks".
        /// </summary>
        protected void btnBrowseAbsoluteId_Click(object sender, EventArgs e)
        {
            btnBrowseAbsoluteId.Enabled = false;
            UpdatePanel_absoluteBatchs.Update();
            HideBrowseLoadingError();
            ShowBrowseLoading();
            string strBatchDefName = batchDef.Value;
            List<BatchIdInfo> idList = new List<BatchIdInfo>();

            bool bResult = PortalDataManager.GetPortalData().GetBatchIdInfoList(strBatchDefName, new DateTime(), new DateTime(), ref idList);

            HideBrowseLoading();
            btnBrowseAbsoluteId.Enabled = true;
            if (!bResult)
            {
                ShowBrowseLoadingError();
                return;
            }

            batchAbsoluteId.Items.Clear();
            SBatchId batchId = new SBatchId();

            for (int i = 0; i < idList.Count; i++)
            {
                batchId.batchID = idList[i].Id;
                batchId.end = idList[i].TimeEnd;
                batchId.start = idList[i].TimeStart;
                batchAbsoluteId.Items.Add(new ListItem(batchId.batchID, batchId.start.Ticks.ToString() + '|' + batchId.end.Ticks.ToString()));
            }
            // On failure this Update is not reached, but the panel was already refreshed above to
            // show the disabled button.
            UpdatePanel_absoluteBatchs.Update();
        }
    }
}
