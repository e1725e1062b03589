/*
 * Provides a TreeView whose nodes each carry an SReportFile. Each node's view state holds only the
 * names of the file's report, instance and file, and the file is looked up again in the loaded
 * portal data on postback. Nodes can be searched depth-first for a given file. AppSettingsProxy is
 * a lazily created single instance that reads application settings, returning an empty string for
 * any missing key.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace WebCore
{
/// <summary>
///	Specialized TreeNode class that stores a SReportFile structure.
/// </summary>
public class FileTreeNode : System.Web.UI.WebControls.TreeNode
{
/// <summary>
/// FORMAT_UNSET is returned when no file is attached to the node.
/// </summary>
public SReportFile.EFormat	Format
{
	get
	{
		if(reportFile != null)
			return reportFile.Format;
		return SReportFile.EFormat.FORMAT_UNSET;
	}
}
	
public	SReportFile	reportFile;


public FileTreeNode() : base()
{
	reportFile = null;
}



public FileTreeNode(System.Web.UI.WebControls.TreeView owner, bool isRoot):base(owner, isRoot)
{
	reportFile = null;
}


#region StoreAndRecall

/// <summary>
/// Checks this node first with Same, then each child's subtree in order, returning the first match
/// or null.
/// </summary>
public FileTreeNode FindNodeByFile(SReportFile file)
{
FileTreeNode	n;

	if(reportFile != null && reportFile.Same(file))
	return this;

	foreach(FileTreeNode node in ChildNodes)
	{
	n = node.FindNodeByFile(file);
		if(n != null)
		return n;
	}

	return null;
}


/// <summary>
/// The state must be the two-element array built by SaveViewState: owner names first, then the base
/// state.
/// </summary>
protected override void LoadViewState(object state)
{
	object[]	states = state as object[];

	object[]	ownerStates = states[0] as object[];

	// The file is found again by its report, instance and name in the session's report list.
	if(ownerStates.Length == 3 && PortalDataManager.IsDataLoaded())
	{
	Report		reports = PortalDataManager.GetPortalData().reports;
	SReport		rep = reports.GetReport(ownerStates[0] as string);
	SInstance	inst = rep != null && ownerStates[1] != null ? reports.GetInstance(rep.id, ownerStates[1] as string) : null;
	// The instance's files are used when an instance was found, otherwise the report's own files,
	// so a null instance name selects report-level files.
	List<SReportFile>	files = inst != null ? inst.ArInstanceFiles : rep != null ? rep.ArReportFiles : null;
		if(files != null)
		reportFile = files.Find(f => f.fileName == (ownerStates[2] as string));
	}

	// Base state is restored whether or not the file was found, so the node keeps its text and
	// children even with reportFile still null.
	base.LoadViewState(states[1]);
}


protected override object SaveViewState()
{
	object[]	states = new object[2];

	// Only the names are kept, not the file with its report, instances and their files.
	SInstance	inst = reportFile != null ? reportFile.parentInstance : null;
	// A file owned by an instance takes its report from that instance; otherwise from its own
	// parentReport.
	SReport		rep = inst != null ? inst.parentReport : reportFile != null ? reportFile.parentReport : null;
	object[]	ownerStates = { rep != null ? rep.strNameReport : null, inst != null ? inst.strNameInstance : null, reportFile != null ? reportFile.fileName : null };

	states[0] = ownerStates;
	states[1] = base.SaveViewState();

	return states;
}


#endregion
	
};


/// <summary>
///	Custom TreeView class that creates FileTreeNode nodes.
/// </summary>
public class FileTree : System.Web.UI.WebControls.TreeView
{

/// <summary>
/// Makes the nodes the TreeView creates itself FileTreeNode instances, so their view state goes
/// through the overrides above.
/// </summary>
protected override System.Web.UI.WebControls.TreeNode CreateNode()
{
	return new FileTreeNode(this, false);
}



/// <summary>
/// Searches each root's subtree in turn; null when no node holds the file.
/// </summary>
public FileTreeNode FindNodeByFile(SReportFile file)
{
FileTreeNode	n;

	foreach(FileTreeNode node in Nodes)
	{
	n = node.FindNodeByFile(file);
		 if(n != null)			
			return n;
	}

 return null;
}

}



public class AppSettingsProxy
{
private static AppSettingsProxy _Instance;

/// <summary>
/// A missing key reads as an empty string instead of null.
/// </summary>
public string this[string idx] {
	get {
		string value = System.Configuration.ConfigurationManager.AppSettings[idx];
		if(value != null)
			return value;
		else
			return string.Empty;
	}
}


/// <summary>
/// The single instance is created on first read and then reused.
/// </summary>
public static AppSettingsProxy Instance {
	get {
		if(_Instance == null) {
			_Instance = new AppSettingsProxy();
		}
		return _Instance;
	}
}

};

}
