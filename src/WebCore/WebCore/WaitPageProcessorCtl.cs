/*
 * Drives one long-running job per session behind a wait page, keeping the IWaitPageProcessor and
 * its state in the session under "WaitProcessor" and "WaitProcessorState". The expected order is
 * SetupWaitProcess, then RunWaitProcess, which calls OnStart, then repeated CheckProcessDone polls
 * until IsDone moves the state to Done. FinalizeWaitProcess then calls OnDone, while
 * CancelWaitProcess calls OnCancel on a running job. Every method needs HttpContext.Current with a
 * session.
 */
namespace WebCore
{
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public class WaitPageProcessorCtl
{

public enum ProcessState
{
	None,
	Setup,
	Running,
	Done,
	Finished,
	Canceled
};


protected static void SetProcessState(ProcessState state)
{
	HttpContext.Current.Session["WaitProcessorState"] = state;
}


/// <summary>
/// A missing session entry reads as None, which is how a reset session looks.
/// </summary>
public static ProcessState GetProcessState()
{
	Object o = HttpContext.Current.Session["WaitProcessorState"];
	if(o != null)
		return (ProcessState) o;

	return ProcessState.None;
}


/// <summary>
/// A new processor is accepted only when no job is set up or running; in Setup or Running the
/// existing one is kept and false is returned.
/// </summary>
public static bool SetupWaitProcess(IWaitPageProcessor proc)
{
	switch(GetProcessState()) {
		case ProcessState.None:
		case ProcessState.Done:
		case ProcessState.Finished:
		case ProcessState.Canceled: {			
			HttpContext.Current.Session["WaitProcessor"] = proc;
			SetProcessState(ProcessState.Setup);
			return true;
		}
		default: {
			break;
		}
	}

	return false;
}


/// <summary>
/// OnStart runs before the state moves to Running, so if it throws the state stays Setup.
/// </summary>
public static bool RunWaitProcess(string sessionId)
{
	if(GetProcessState() == ProcessState.Setup) {
		IWaitPageProcessor proc = GetWaitProcessor();
		if(proc != null) {
			proc.OnStart(sessionId);
			SetProcessState(ProcessState.Running);
			return true;
		}
	}
	return false;
}


/// <summary>
/// Refused while Running; otherwise both session entries are cleared.
/// </summary>
public static bool ResetWaitProcess(string sessionId)
{
	ProcessState	state = GetProcessState();
	if(state == ProcessState.Running)
		return false;

	SetProcessState(ProcessState.None);
	HttpContext.Current.Session["WaitProcessor"] = null;
	HttpContext.Current.Session["WaitProcessorState"] = null;
	return true;
}


/// <summary>
/// CheckProcessDone runs first, so a job that has already completed becomes Done and is not
/// canceled. True is returned even when no redirect happens.
/// </summary>
public static bool CancelWaitProcess(string sessionId, bool redirect)
{
ProcessState	state = CheckProcessDone(sessionId);

	if(state == ProcessState.Running){
	IWaitPageProcessor proc = GetWaitProcessor();
		if(proc != null) {
			proc.OnCancel(sessionId);
			SetProcessState(ProcessState.Canceled);

		string url = proc.CancelReturnURL(sessionId);
			if(url.Length > 0) {
				if(redirect)
					HttpContext.Current.Response.Redirect(url, true);
			}
			return true;
		}
	}

	return false;
}


/// <summary>
/// Only a Running job is polled; the returned state reflects any change made here.
/// </summary>
public static ProcessState CheckProcessDone(string sessionId)
{
	if(GetProcessState() == ProcessState.Running) {
	IWaitPageProcessor proc = GetWaitProcessor();
		if(proc != null) {
			if(proc.IsDone(sessionId)) {
				SetProcessState(ProcessState.Done);
			}
		}else {
			// Running with no processor in the session is treated as lost and reset to None; the
			// state leaves Running first, as ResetWaitProcess refuses a running process.
			SetProcessState(ProcessState.None);
			ResetWaitProcess(sessionId);
		}
	}
	
	return GetProcessState();
}


/// <summary>
/// The state becomes Finished before OnDone, so a repeated call returns false and never calls
/// OnDone twice.
/// </summary>
public static bool FinalizeWaitProcess(string sessionId, bool redirect)
{
	if(GetProcessState() == ProcessState.Done) {
	IWaitPageProcessor proc = GetWaitProcessor();
		if(proc != null) {
			SetProcessState(ProcessState.Finished);
			proc.OnDone(sessionId);
			return true;
		}
	}

	return false;
}


/// <summary>
/// Returns an empty string when no processor is stored, whatever the state.
/// </summary>
public static string GetProcessTitle(string sessionId)
{
IWaitPageProcessor proc = GetWaitProcessor();

	if(proc != null)
		return proc.GetTitle(sessionId);

return "";
}


public static string GetProcessMessage(string sessionId)
{
IWaitPageProcessor proc = GetWaitProcessor();

	if(proc != null)
		return proc.GetMessage(sessionId);

return "";
}


/// <summary>
/// A stored value of another type yields null through the as cast.
/// </summary>
protected static IWaitPageProcessor GetWaitProcessor()
{
	if(HttpContext.Current.Session["WaitProcessor"] != null)
		return HttpContext.Current.Session["WaitProcessor"] as IWaitPageProcessor;

	return null;
}

}

}
