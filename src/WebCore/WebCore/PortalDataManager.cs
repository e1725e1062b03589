/*
 * Keeps per-session portal state for the web application in static members shared by all requests.
 * portalDataDict maps ASP.NET session ids to PortalData objects and is locked on each access. The
 * parameterless helpers find the current request's session through HttpContext, then read or
 * change authentication, load and error state on that session's object. When no PortalData is
 * registered they return empty, zero, false or null. connectedUsers maps session ids to user, IP
 * address and an allowed flag, and is used for counting sessions, users and hosts. Delayed
 * redirect links and delayed credentials are kept in ASP.NET session state, not in these
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Security.Cryptography;

namespace WebCore
{
    public class PortalDataManager
    {
        /// <summary>
        /// Static, so a single value applies to every session in the application.
        /// </summary>
        public static bool SessionTimeoutEnabled = true;

        public class SessionUser
        {
            public string sesisonId;
            public string IPAddress;
            public string username;
            public bool allowed;
        }
        /// <summary>
        /// Keyed by session id; none of the methods here add entries, and RegisterUser,
        /// AllowSession and DisableSession only change entries that already exist.
        /// </summary>
        public static Dictionary<string, SessionUser> connectedUsers = new Dictionary<string, SessionUser>();
        /// <summary>
        /// Keyed by ASP.NET session id; every read and write below takes a lock on this dictionary.
        /// </summary>
        protected static Dictionary<string, PortalData> portalDataDict = new Dictionary<string, PortalData>();

        #region Handling portal data
        /// <summary>
        /// Each read does a fresh locked lookup for the current session, so a method that reads
        /// portalData several times performs several lookups and may see a different object if the
        /// entry is replaced in between.
        /// </summary>
        protected static PortalData portalData
        {
            get
            {
                return GetPortalData();
            }
            set
            {
                SetPortalData(value);
            }
        }

        public static PortalData GetPortalData()
        {
            // Returns null outside an HTTP request, e.g. on a background thread where
            // HttpContext.Current is null.
            if (HttpContext.Current != null)
            {
                return GetPortalData(HttpContext.Current.Session.SessionID);
            }
            return null;
        }

        /// <summary>
        /// Returns null for an id that has no entry, so callers can tell an unregistered session
        /// from a registered one.
        /// </summary>
        public static PortalData GetPortalData(string sessionId)
        {
            lock (portalDataDict)
            {
                if (portalDataDict.Keys.Contains(sessionId))
                {
                    return portalDataDict[sessionId];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Adds or replaces the entry for the current request's session; a null data value is
        /// stored as a null entry rather than removing the key, and without an HttpContext the
        /// property access throws NullReferenceException.
        /// </summary>
        public static void SetPortalData(PortalData data)
        {
            lock (portalDataDict)
            {
                portalDataDict[HttpContext.Current.Session.SessionID] = data;
            }
        }

        /// <summary>
        /// Only changes ids that are already present, so this overload cannot register a new
        /// session; passing null removes the entry.
        /// </summary>
        public static void SetPortalData(string sessionId, PortalData data)
        {
            lock (portalDataDict)
            {
                if (portalDataDict.Keys.Contains(sessionId))
                {
                    if (data != null)
                    {
                        portalDataDict[sessionId] = data;
                    }
                    else
                    {
                        portalDataDict.Remove(sessionId);
                    }
                }
            }
        }

        public static string GetQueryString(string name)
        {
            // A missing query parameter comes back as an empty string, never null.
            string str = HttpContext.Current.Request.QueryString[name];
            if (str != null) return str;
            else return string.Empty;
        }

        public static bool IsNeedAuth()
        {
            // True only when PortalData exists and its bUmDef flag is set; every authentication
            // helper below branches on this.
            return portalData != null && GetPortalData().bUmDef;
        }

        public static bool IsLoggedIn()
        {
            // When no authentication is required, any session that has PortalData counts as logged
            // in.
            return (portalData != null && (!IsNeedAuth() || portalData.LoggedIn));
        }

        /// <summary>
        /// Returns the stored login only when authentication is required; in every other case it
        /// returns an empty string.
        /// </summary>
        public static string GetAuthLogin()
        {
            if (portalData != null)
            {
                if (IsNeedAuth())
                {
                    return portalData.AuthLogin;
                }
                else
                {
                    return "";
                }
            }
            return "";
        }

        public static string GetAuthPassword()
        {
            if (portalData != null)
            {
                if (IsNeedAuth())
                {
                    return portalData.AuthPassword;
                }
                else
                {
                    return "";
                }
            }
            return "";
        }

        /// <summary>
        /// With no PortalData the result is 0; with authentication required it is the stored mask
        /// once logged in and 0 before; without authentication it is the fixed value 1022 cast to
        /// the mask type.
        /// </summary>
        public static Nordemex.RemoteCommand.ResultInfoUM.AccesMask GetAuthAccessMask()
        {
            if (portalData != null)
            {
                if (IsNeedAuth())
                {
                    if (IsLoggedIn())
                    {
                        return portalData.AuthAccessMask;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return (Nordemex.RemoteCommand.ResultInfoUM.AccesMask)1022;
                }
            }
            return 0;
        }

        public static bool IsDataLoaded()
        {
            return (portalData != null && GetPortalData().bResultLoadData);
        }

        public static bool IsWebEnabled()
        {
            return (portalData != null && GetPortalData().bWebEnabled);
        }

        /// <summary>
        /// When no authentication is required web reports are always allowed; otherwise the
        /// ACCESS_WEB_GENERATE bit must be set in the mask.
        /// </summary>
        public static bool IsWebReportEnabled()
        {
            // With no PortalData, IsNeedAuth is false and this returns true.
            if (IsNeedAuth())
            {
                Nordemex.RemoteCommand.ResultInfoUM.AccesMask mask = GetAuthAccessMask();
                // The masked value must equal the flag itself, so only that bit decides the result
                // and other bits are ignored.
                if ((mask & Nordemex.RemoteCommand.ResultInfoUM.AccesMask.ACCESS_WEB_GENERATE) == Nordemex.RemoteCommand.ResultInfoUM.AccesMask.ACCESS_WEB_GENERATE)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Stores all three values and marks the session logged in; returns false and stores
        /// nothing when the session has no PortalData.
        /// </summary>
        public static bool SetAuthCredentials(string login, string password, Nordemex.RemoteCommand.ResultInfoUM.AccesMask accessMask)
        {
            if (portalData != null)
            {
                portalData.AuthLogin = login;
                portalData.AuthPassword = password;
                portalData.AuthAccessMask = accessMask;
                portalData.LoggedIn = true;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Clears the credentials and mask and sets LoggedIn to false, so IsLoggedIn then depends
        /// only on whether authentication is required.
        /// </summary>
        public static void ResetAuthCredentials()
        {
            if (portalData != null)
            {
                portalData.AuthLogin = "";
                portalData.AuthPassword = "";
                portalData.AuthAccessMask = 0;
                portalData.LoggedIn = false;
            }
        }

        public static void AddErrorMessage(String message)
        {
            if (portalData != null)
            {
                portalData.RuntimeErrors.Add(message);
            }
        }

        public static bool HasErrors()
        {
            if (portalData != null)
            {
                if (portalData.RuntimeErrors.Count > 0) return true;
                else return false;
            }
            return false;
        }

        public static List<String> GetErrors()
        {
            if (portalData != null)
            {
                // Returns the session's own list rather than a copy, so changes the caller makes
                // affect the stored errors.
                return portalData.RuntimeErrors;
            }
            return null;
        }

        public static void ResetErrors()
        {
            if (portalData != null)
            {
                portalData.RuntimeErrors.Clear();
            }
        }
        #endregion

        #region Register User
        /// <summary>
        /// An unknown session id is ignored and no entry is created.
        /// </summary>
        public static void RegisterUser(string sessionId, string username)
        {
            if (connectedUsers.ContainsKey(sessionId))
            {
                SessionUser su = connectedUsers[sessionId];
                su.username = username;
                connectedUsers[sessionId] = su;
            }
        }

        public static void AllowSession(string sessionId)
        {
            if (connectedUsers.ContainsKey(sessionId))
            {
                SessionUser su = connectedUsers[sessionId];
                su.allowed = true;
                connectedUsers[sessionId] = su;
            }
        }

        public static void DisableSession(string sessionId)
        {
            if (connectedUsers.ContainsKey(sessionId))
            {
                SessionUser su = connectedUsers[sessionId];
                su.allowed = false;
                connectedUsers[sessionId] = su;
            }
        }

        /// <summary>
        /// Unknown session ids count as not allowed.
        /// </summary>
        public static bool IsSessionAllowed(string sessionId)
        {
            if (connectedUsers.ContainsKey(sessionId))
            {
                SessionUser su = connectedUsers[sessionId];
                if (su.allowed) return true;
                else return false;
            }
            return false;
        }

        public static int GetNumberOfSessions()
        {
            return connectedUsers.Count;
        }

        /// <summary>
        /// Counts distinct non-empty usernames, using a dictionary as a set, e.g. sessions with
        /// usernames "a", "a" and "" give 1.
        /// </summary>
        public static int GetNumberOfRegisteredUsers()
        {
            Dictionary<string, SessionUser> set = new Dictionary<string, SessionUser>();

            foreach (var elem in connectedUsers)
            {
                if (elem.Value.username.Length > 0 && !set.ContainsKey(elem.Value.username))
                {
                    set.Add(elem.Value.username, elem.Value);
                }
            }

            return set.Count;
        }

        /// <summary>
        /// Counts distinct IP addresses across sessions and skips null entries, e.g. three sessions
        /// from two addresses give 2.
        /// </summary>
        public static int GetNumberOfHosts()
        {
            Dictionary<string, SessionUser> set = new Dictionary<string, SessionUser>();

            foreach (var elem in connectedUsers)
            {
                if (elem.Value != null && !set.ContainsKey(elem.Value.IPAddress))
                {
                    set.Add(elem.Value.IPAddress, elem.Value);
                }
            }

            return set.Count;
        }
        #endregion

        #region Delay redirection
        public static void SetDelayedRedirectLink(string url)
        {
            if (HttpContext.Current != null)
            {
                // The value lives in ASP.NET session state under a fixed key, so it lasts for the
                // session and not in portalDataDict.
                HttpContext.Current.Session["DRDelayedRedirect"] = url;
            }
        }

        public static string GetDelayedRedirectLink()
        {
            if (HttpContext.Current != null)
            {
                if (HttpContext.Current.Session["DRDelayedRedirect"] != null)
                {
                    // A stored value that is not a string comes back as null through the as cast.
                    return HttpContext.Current.Session["DRDelayedRedirect"] as String;
                }
                else
                {
                    return "";
                }
            }
            return "";
        }

        public static void ResetDelayedRedirectLink()
        {
            if (HttpContext.Current != null)
            {
                // Setting the key to null makes GetDelayedRedirectLink return an empty string
                // again.
                HttpContext.Current.Session["DRDelayedRedirect"] = null;
            }
        }

        public static void SetDelayedCredentials(string login, string pass)
        {
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Session["DRDelayedAuthLogin"] = login;
                HttpContext.Current.Session["DRDelayedAuthPassword"] = pass;
            }
        }

        /// <summary>
        /// Both keys must be present; on false the ref arguments keep the values the caller passed
        /// in.
        /// </summary>
        public static bool GetDelayedCredentials(ref string login, ref string pass)
        {
            if (HttpContext.Current != null)
            {
                if (HttpContext.Current.Session["DRDelayedAuthLogin"] != null && HttpContext.Current.Session["DRDelayedAuthPassword"] != null)
                {
                    login = HttpContext.Current.Session["DRDelayedAuthLogin"] as String;
                    pass = HttpContext.Current.Session["DRDelayedAuthPassword"] as String;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        public static void ResetDelayedCredentials()
        {
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Session["DRDelayedAuthLogin"] = null;
                HttpContext.Current.Session["DRDelayedAuthPassword"] = null;
            }
        }
        #endregion
    }
}
