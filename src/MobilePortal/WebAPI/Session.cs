/*
 * Tracks web API authorization for each ASP.NET session, together with a shared registry,
 * Global.authSessions, that holds the ids of authorized sessions and is capped by the user limit
 * the server reports. Server settings come from RtmClient.GetInfoProjWeb and are queried afresh on
 * each read of WebClientLimit, NeedAuth or WebAccessEnabled. Authorize checks the cap and verifies
 * the credentials with RtmClient.AuthUser, then stores the flag, the user name and the access
 * mask. SignOff clears all three, drops the per-session object and abandons the session. Other
 * services reach this state through Session.Instance, which creates one object per session on
 * demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;
using System.Collections;
using System.Web;
using System.ServiceModel.Channels;

using Nordemex;
using Nordemex.Core;
using Nordemex.Core.Data;
using Nordemex.CommLib;
using Nordemex.RemoteCommand;
using static Nordemex.RemoteCommand.WebStationsList;
using Nordemex.Report;

using WebCore;

using MobilePortal.Data;

using AccesMask = Nordemex.RemoteCommand.ResultInfoUM.AccesMask;

namespace MobilePortal.WebAPI
{
    [ServiceContract(Namespace = "", SessionMode = SessionMode.Allowed)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class Session
    {
        public int WebClientLimit
        {
            get
            {
                // Each read builds a new RtmClient and queries the server. The limit counts only
                // when the query succeeds and web access is enabled, so a failed query or disabled
                // access gives 0, which blocks every registration in the SessionAuthorized setter
                // and makes Authorize return 32.
                RtmClient rtm = new RtmClient();
                ArrayList enabledViews = null;
                bool bWebAccessEnabled = false;
                bool bWebAccessDemo = false;
                bool bWebNeedAuth = false;
                int iWebMaxUsers = 0;

                if (rtm.GetInfoProjWeb(ref bWebAccessEnabled, ref iWebMaxUsers, ref bWebAccessDemo, ref bWebNeedAuth, ref enabledViews) && bWebAccessEnabled)
                    return iWebMaxUsers;

                return 0;
            }
        }

        /// <summary>
        /// Counts authorized session ids across all sessions, not just this one, and is the number
        /// that is compared against WebClientLimit.
        /// </summary>
        public int WebClientCount { get { return Global.authSessions.Count; } }

        public bool SessionAuthorized
        {
            [OperationContract]
            get
            {
                // Without required authentication, both the session flag and the registry entry
                // must hold. With it, only the presence of the session id in Global.authSessions
                // counts, so a flag that is true for an id that was never registered still reads
                // as false.
                if (!NeedAuth())
                    if (HttpContext.Current != null)
                        if (HttpContext.Current.Session["WebAPIAuthorized"] != null)
                            if ((bool)HttpContext.Current.Session["WebAPIAuthorized"])
                                return Global.authSessions.ContainsKey(HttpContext.Current.Session.SessionID);
                            else
                                return false;
                        else
                            return false;
                    else
                        return false;
                else
                    return Global.authSessions.ContainsKey(HttpContext.Current.Session.SessionID);
            }
            set
            {
                if (HttpContext.Current != null)
                {
                    // The flag is stored even when registration below is refused, so a true flag
                    // alone does not mean the session is authorized.
                    HttpContext.Current.Session["WebAPIAuthorized"] = value;
                    
                    if (value)
                    {
                        if (!Global.authSessions.ContainsKey(HttpContext.Current.Session.SessionID))
                        {
                            // Registration is refused once the registry is full. With a limit of 5
                            // and 5 ids already present, a sixth session keeps its flag true but
                            // is not added, and the getter returns false for it.
                            if (Global.authSessions.Count < WebClientLimit)
                                Global.authSessions.Add(HttpContext.Current.Session.SessionID, HttpContext.Current.Session.SessionID);
                        }
                    } 
                    else
                    {
                        // Removing the id frees a slot under WebClientLimit for another session.
                        if (Global.authSessions.ContainsKey(HttpContext.Current.Session.SessionID))
                            Global.authSessions.Remove(HttpContext.Current.Session.SessionID);
                    }
                }
            }
        }

        public static Session Instance
        {
            get 
            {
                // One Session object lives in each ASP.NET session under WebAPISession and is
                // created on first use. Outside a request there is no context, and null is
                // returned.
                if (HttpContext.Current != null)
                {
                    if (HttpContext.Current.Session["WebAPISession"] == null)
                        HttpContext.Current.Session["WebAPISession"] = new Session();

                    return HttpContext.Current.Session["WebAPISession"] as Session;
                }
                return null;
            }
            // Setting null, as SignOff does, lets the next read inside a live session create a
            // fresh object.
            set { HttpContext.Current.Session["WebAPISession"] = value; }
        }

        public string SessionAuthUser {
            [OperationContract]
            get
            {
                if (HttpContext.Current != null)
                {
                    // A missing name reads as an empty string, so the command builders in WebCmd
                    // send "" for a session that never logged in.
                    string sUser = HttpContext.Current.Session["WebAPIAuthUser"] as string;
                    if (sUser != null)
                        return sUser;
                    else
                        return "";
                }
                return "";
            }
            set 
            { 
                if (HttpContext.Current != null)
                    HttpContext.Current.Session["WebAPIAuthUser"] = value;
            }
        }

        public int SessionAccessmask {
            [OperationContract]
            get
            {
                if (HttpContext.Current != null)
                {
                    // Reads 0 until Authorize has stored a mask.
                    if (HttpContext.Current.Session["WebAPIAccessMask"] != null)
                        return (int)HttpContext.Current.Session["WebAPIAccessMask"];
                    else
                        return 0;
                }
                return 0;
            }
            set 
            {
                if (HttpContext.Current != null)
                   HttpContext.Current.Session["WebAPIAccessMask"] = value;
            }
        }

        [OperationContract]
        public bool NeedAuth()
        {
            RtmClient rtm = new RtmClient();
            ArrayList enabledViews = null;
            bool bWebAccessEnabled = false;
            bool bWebAccessDemo = false;
            bool bWebNeedAuth = true;
            int iWebMaxUsers = 0;

            // Only a successful query with web access enabled can relax the requirement. A failed
            // query or disabled access falls back to requiring authentication.
            if (rtm.GetInfoProjWeb(ref bWebAccessEnabled, ref iWebMaxUsers, ref bWebAccessDemo, ref bWebNeedAuth, ref enabledViews) && bWebAccessEnabled)
                return bWebNeedAuth;

            return true;
        }

        [OperationContract]
        public bool WebAccessEnabled()
        {
            RtmClient rtm = new RtmClient();
            ArrayList enabledViews = null;
            bool bWebAccessEnabled = false;
            bool bWebAccessDemo = false;
            bool bWebNeedAuth = false;
            int iWebMaxUsers = 0;

            // Unlike NeedAuth and WebClientLimit, the flag is returned whenever the query
            // succeeds, whether it is true or false.
            if (rtm.GetInfoProjWeb(ref bWebAccessEnabled, ref iWebMaxUsers, ref bWebAccessDemo, ref bWebNeedAuth, ref enabledViews))
                return bWebAccessEnabled;

            return false;
        }

        [OperationContract]
        public bool IsAuthorized()
        {
            // When the server does not require login, asking is enough to mark the session
            // authorized, which also registers its id if the registry has room. The result still
            // depends on that registration.
            if (NeedAuth() == false)
                SessionAuthorized = true;

            return SessionAuthorized;
        }

        [OperationContract]
        public int Authorize(string username, string password)
        {
            // check if no more than allowed count of clients tries to login
            if (WebClientCount < WebClientLimit)
            {
                // check if web access is enabled
                if (WebAccessEnabled())
                {
                    // AuthUser fills both the mask and the LDAP group. The group is not used
                    // further here.
                    AccesMask iWebAccessMask = 0;
                    RtmClient rtmClient = new RtmClient();
                    string sLdapGroup = "";
                    bool bAuth = rtmClient.AuthUser(username, password, ref iWebAccessMask, ref sLdapGroup);
                    if (bAuth)
                    {
                        // check webaccessmask right 
                        if ((iWebAccessMask & AccesMask.ACCESS_WEB) == AccesMask.ACCESS_WEB)
                        {
                            // Setting the flag registers the session id in Global.authSessions
                            // only if the registry still has room.
                            SessionAuthorized = true;
                            SessionAuthUser = username;
                            SessionAccessmask = (int)iWebAccessMask;
                        }
                        else
                            SignOff();

                        // A mask without ACCESS_WEB is still returned, so the caller gets the user's
                        // rights even though the session was signed off; 0 means bad credentials
                        // or disabled web access.
                        return (int)iWebAccessMask;
                    }
                    else
                        return 0;
                }
                return 0; // Authorized Failed
            }
            // Returned when the registry is full. WebClientLimit is 0 whenever the server query
            // fails or web access is off, so 0 < 0 fails and 32 also comes back in those cases,
            // before WebAccessEnabled runs.
            return 32;
        }

        [OperationContract]
        public void SignOff()
        {
            // Clearing the flag removes this id from Global.authSessions. These setters run before
            // Abandon, so they act on the current session's values.
            SessionAuthorized = false;
            SessionAuthUser = "";
            SessionAccessmask = (int)AccesMask.ACCESS_DISABLED;
            // The per-session object is dropped before the session is abandoned, so later use
            // starts from a fresh object.
            Instance = null;
            HttpContext.Current.Session.Abandon();   
        }

		[OperationContract]
        public int GetIdleTimeout()
		{
            // A configured value must parse as an integer, or Int32.Parse throws. An empty value
            // gives the default of 60.
            string sIdleTimeOut = AppSettingsProxy.Instance["sessionTimeOut"];
            if (sIdleTimeOut.Length > 0)
                return Int32.Parse(sIdleTimeOut);
            else // Default timeout
                return 60;
		}

        [OperationContract]
        public RTMState CheckRTM()
        {
            // Only two states are produced: Authorized when this session is registered as
            // authorized, and Unknown otherwise.
            if (SessionAuthorized)
                return RTMState.Authorized;
            return RTMState.Unknown;
        }
    }
}
