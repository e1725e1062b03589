using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace WebCore
{
/// <summary>
///	Specialized TreeNode class that stores a report or an instance; a node with neither is a
///	folder of the report path.
/// </summary>
public class ReportTreeNode : System.Web.UI.WebControls.TreeNode
{
public enum NodeType { Path, Report, Instance };

public	NodeType	nodeType;

/// <summary>
/// Setting the report or the instance also sets nodeType, so the last one set decides it.
/// </summary>
public	SReport		report
{
	get { return m_report; }
	set
	{
		m_report = value;
		nodeType = NodeType.Report;
	}
}

public	SInstance	instance
{
	get { return m_instance; }
	set
	{
		m_instance = value;
		nodeType = NodeType.Instance;
	}
}

private	SReport		m_report;
private	SInstance	m_instance;


public ReportTreeNode() : base()
{
	nodeType = NodeType.Path;
}



public ReportTreeNode(System.Web.UI.WebControls.TreeView owner, bool isRoot):base(owner, isRoot)
{
	nodeType = NodeType.Path;
}


#region StoreAndRecall

/// <summary>
/// Folders come first, then reports, then instances, each by name.
/// </summary>
public string SortKey()
{
	switch(nodeType) {
		case NodeType.Report:
			return "1" + m_report.strNameReport;
		case NodeType.Instance:
			return "2" + m_instance.strNameInstance;
		default:
			return "0" + Text;
	}
}


protected override void LoadViewState(object state)
{
	// The layout is [owner states, base state], written by SaveViewState.
	object[]	states = state as object[];

	object[]	ownerStates = states[0] as object[];

	// The report and instance are found again by name in the session's report list.
	if(ownerStates.Length == 3 && PortalDataManager.IsDataLoaded())
	{
	Report	reports = PortalDataManager.GetPortalData().reports;
	SReport	rep = reports.GetReport(ownerStates[0] as String);
	nodeType = (NodeType) ownerStates[2];
		if(nodeType == NodeType.Report)
		m_report = rep;
		else if(nodeType == NodeType.Instance && rep != null)
		m_instance = reports.GetInstance(rep.id, ownerStates[1] as String);
	}

	base.LoadViewState(states[1]);
}


protected override object SaveViewState()
{
	object[]	states = new object[2];

	// Only the names are kept, not the report with its instances and files.
	SReport		rep = m_instance != null ? m_instance.parentReport : m_report;
	object[]	ownerStates = { rep != null ? rep.strNameReport : null, m_instance != null ? m_instance.strNameInstance : null, nodeType };

	states[0] = ownerStates;
	states[1] = base.SaveViewState();

	return states;
}


#endregion

};


/// <summary>
///	Custom TreeView class that creates ReportTreeNode nodes.
/// </summary>
public class ReportTree : System.Web.UI.WebControls.TreeView
{

/// <summary>
/// Every node the tree builds, including nodes restored on postback, is a ReportTreeNode.
/// </summary>
protected override System.Web.UI.WebControls.TreeNode CreateNode()
{
	return new ReportTreeNode(this, false);
}



/// <summary>
/// Reports match by name and instances by report and instance name, so nodes of a reloaded
/// report list are found as well.
/// </summary>
public ReportTreeNode FindNodeByReport(SReport rep)
{
	return FindNode(Nodes, n => n.nodeType == ReportTreeNode.NodeType.Report && n.report.strNameReport == rep.strNameReport);
}



public ReportTreeNode FindNodeByInstance(SInstance inst)
{
	return FindNode(Nodes, n => n.nodeType == ReportTreeNode.NodeType.Instance && n.instance.strNameInstance == inst.strNameInstance
		&& n.instance.parentReport.strNameReport == inst.parentReport.strNameReport);
}



/// <summary>
/// Depth-first: a node is checked before its children.
/// </summary>
protected static ReportTreeNode FindNode(TreeNodeCollection nodes, Predicate<ReportTreeNode> match)
{
ReportTreeNode	n;

	foreach(ReportTreeNode node in nodes)
	{
		if(match(node))
		return node;
	n = FindNode(node.ChildNodes, match);
		if(n != null)
		return n;
	}

	return null;
}



public void Sort()
{
	SortNodes(Nodes);
}



protected static void SortNodes(TreeNodeCollection nodes)
{
List<ReportTreeNode>	list = new List<ReportTreeNode>();

	foreach(ReportTreeNode node in nodes)
	{
	SortNodes(node.ChildNodes);
	list.Add(node);
	}

	list.Sort((a, b) => String.Compare(a.SortKey(), b.SortKey(), StringComparison.CurrentCultureIgnoreCase));
	nodes.Clear();
	foreach(ReportTreeNode node in list)
	nodes.Add(node);
}

}

}
