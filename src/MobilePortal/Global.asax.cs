/*
 * Keeps a count of live ASP.NET sessions and a lock-guarded map keyed by session ID. Both are
 * reset when the application starts, and a session's entry is removed when that session ends. The
 * static fields are shared by every request in the application domain.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;

namespace MobilePortal
{
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// Changed only through Interlocked, so concurrent session starts and ends do not lose
        /// counts.
        /// </summary>
        public static int sessions = 0;
        /// <summary>
        /// Every access locks on the dictionary itself, because Dictionary is not safe for
        /// concurrent writers.
        /// </summary>
        public static Dictionary<string, string> authSessions = new Dictionary<string, string>();
        protected void Application_Start(object sender, EventArgs e)
        {
            sessions = 0;
            lock (authSessions)
                authSessions.Clear();
            
        }

        protected void Session_Start(object sender, EventArgs e)
        {
            // ASP.NET measures this timeout in minutes, so an idle session expires and reaches
            // Session_End after about one minute.
            Session.Timeout = 1;
            Interlocked.Increment(ref sessions);
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
 
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {

        }

        protected void Application_Error(object sender, EventArgs e)
        {
 
        }

        protected void Session_End(object sender, EventArgs e)
        {
            Interlocked.Decrement(ref sessions);
            // Removing a key that is absent does nothing, so ending a session that never got an
            // entry is harmless.
            lock (authSessions)
                authSessions.Remove(Session.SessionID);

        }

        protected void Application_End(object sender, EventArgs e)
        {
 
        }
    }
}
