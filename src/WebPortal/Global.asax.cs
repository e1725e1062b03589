/*
 * Application and session handlers keep WebCore.PortalDataManager.connectedUsers in step with
 * sessions. The table is emptied at startup, gains an entry keyed by session ID when a session
 * starts, and loses that entry when the session ends. Startup also reaches into HttpRuntime by
 * reflection, and every request sets the response charset.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Reflection;
using System.Threading;

namespace WebPortal
{
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// Stops HttpRuntime's subdirectory file-change monitoring through reflection; skipped where
        /// HttpRuntime has no FileChangesMonitor (Mono), any other rename throws at startup.
        /// </summary>
        protected void Application_Start(object sender, EventArgs e)
        {
            // space for access to HttpRuntime private members
            if (typeof(System.Web.HttpRuntime).GetProperty("FileChangesMonitor", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static) != null) // Mono has none
            {
                // Each step feeds the next: the static monitor object, then its
                // subdirectory-monitor field, then that object's non-public StopMonitoring method,
                // which is invoked with no arguments.
                PropertyInfo p = typeof(System.Web.HttpRuntime).GetProperty("FileChangesMonitor", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
                object o = p.GetValue(null, null);
                FieldInfo f = o.GetType().GetField("_dirMonSubdirs", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
                object monitor = f.GetValue(o);
                MethodInfo m = monitor.GetType().GetMethod("StopMonitoring", BindingFlags.Instance | BindingFlags.NonPublic);
                m.Invoke(monitor, new object[] { });
            }
            // Empties the shared user table before any Session_Start adds entries to it.
            WebCore.PortalDataManager.connectedUsers.Clear();
        }

        protected void Session_Start(object sender, EventArgs e)
        {
            // session variables
            WebCore.PortalDataManager.SessionUser user = new WebCore.PortalDataManager.SessionUser();
            // A new visitor is recorded with an empty username and allowed set to false.
            // login.aspx later passes this same session ID to RegisterUser.
            user.sesisonId  = Session.SessionID;
            user.username   = "";
            user.IPAddress  = Request.UserHostAddress;
            user.allowed    = false;

            // The check stops a second Add for the same session ID, and an existing entry is left
            // unchanged.
            if(!WebCore.PortalDataManager.connectedUsers.ContainsKey(Session.SessionID))
                WebCore.PortalDataManager.connectedUsers.Add(Session.SessionID, user);

            // Timeout is measured in minutes, so a session that stays idle for two minutes
            // expires.
            Session.Timeout = 2;
        }

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
            // Mono names no charset in Content-Type until one is set; globalization's responseEncoding alone does not
            Response.Charset = "utf-8";
        }

        protected void Application_AuthenticateRequest(Object sender, EventArgs e)
        {
        }

        protected void Application_Error(Object sender, EventArgs e)
        {
        }

        protected void Session_End(Object sender, EventArgs e)
        {
            // Drops the session's portal data by storing null under its ID. It then removes the
            // user entry added in Session_Start, using the same SessionID key.
            WebCore.PortalDataManager.SetPortalData(Session.SessionID, null);
            Session.Abandon();
            WebCore.PortalDataManager.connectedUsers.Remove(Session.SessionID);
        }

        protected void Application_End(Object sender, EventArgs e)
        {
        }
    }
}
