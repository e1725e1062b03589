using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Nordemex.Tests
{
    /// <summary>
    /// One user of a served WebForms site: a session cookie, redirects followed within the site, and
    /// postbacks that send back the page's hidden fields (__VIEWSTATE, __EVENTVALIDATION...).
    /// </summary>
    public sealed class Browser : IDisposable
    {
        readonly HttpClient http;
        readonly Uri site;
        readonly CookieContainer cookies;

        public string Url { get; private set; }
        public string Html { get; private set; }
        /// <summary>Charset of the last page's Content-Type.</summary>
        public string Charset { get; private set; }
        /// <summary>Last redirect that left the site (not followed).</summary>
        public string ExternalRedirect { get; private set; }

        public Browser(string baseUrl) : this(baseUrl, new CookieContainer())
        {
        }

        Browser(string baseUrl, CookieContainer cookies)
        {
            site = new Uri(baseUrl);
            this.cookies = cookies;
            http = new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = false })
                { Timeout = TimeSpan.FromSeconds(120) };
        }

        /// <summary>Another tab of the same user: the same session cookie, a page of its own.</summary>
        public Browser NewTab()
        {
            return new Browser(site.ToString(), cookies);
        }

        public string Get(string path)
        {
            return Send(HttpMethod.Get, new Uri(site, path), null);
        }

        /// <summary>Posts the current page's form: its hidden fields, then the given fields.</summary>
        public string Post(params string[] nameValues)
        {
            return Send(HttpMethod.Post, new Uri(Url), FormBody(Fields(Html, nameValues)));
        }

        /// <summary>Posts just the given fields to a page of the site, as a form on another page would.</summary>
        public string PostTo(string path, params string[] nameValues)
        {
            return Send(HttpMethod.Post, new Uri(site, path), FormBody(Fields("", nameValues)));
        }

        // not FormUrlEncodedContent: its Uri.EscapeDataString refuses a value (a view state) over 64K characters
        static StringContent FormBody(Dictionary<string, string> fields)
        {
            string body = string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
            return new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
        }

        /// <summary>Posts the current page's form as multipart/form-data with one file.</summary>
        public string PostMultipart(string fileField, string fileName, byte[] file, params string[] nameValues)
        {
            var form = new MultipartFormDataContent();
            foreach (var f in Fields(Html, nameValues).Where(f => f.Key != ""))
                form.Add(new StringContent(f.Value), f.Key);
            form.Add(new ByteArrayContent(file), fileField, fileName);
            return Send(HttpMethod.Post, new Uri(Url), form);
        }

        /// <summary>The hidden fields of a page's form, then the given fields.</summary>
        static Dictionary<string, string> Fields(string html, string[] nameValues)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(html, "<input[^>]*type=\"hidden\"[^>]*>"))
                fields[Attr(m.Value, "name")] = WebUtility.HtmlDecode(Attr(m.Value, "value"));
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                fields[nameValues[i]] = nameValues[i + 1];
            return fields;
        }

        /// <summary>A postback raised by a control such as a Timer or an AutoPostBack box.</summary>
        public string Postback(string eventTarget, params string[] nameValues)
        {
            return Post(new[] { "__EVENTTARGET", eventTarget, "__EVENTARGUMENT", "" }.Concat(nameValues).ToArray());
        }

        string Send(HttpMethod method, Uri uri, HttpContent content)
        {
            for (int hops = 0; hops < 10; hops++)
            {
                using (var rq = new HttpRequestMessage(method, uri) { Content = content })
                using (HttpResponseMessage rs = http.SendAsync(rq).Result)
                {
                    if ((int)rs.StatusCode / 100 == 3 && rs.Headers.Location != null)
                    {
                        Uri next = new Uri(uri, rs.Headers.Location);
                        if (next.Authority != site.Authority)
                        {
                            ExternalRedirect = next.ToString();
                            break;
                        }
                        uri = next;
                        method = HttpMethod.Get;
                        content = null;
                        continue;
                    }
                    Url = uri.ToString();
                    Html = rs.Content.ReadAsStringAsync().Result;
                    Charset = rs.Content.Headers.ContentType?.CharSet;
                    if ((int)rs.StatusCode >= 500)
                        throw new HttpRequestException(uri + ": " + (int)rs.StatusCode + "\n" + Html);
                    return Html;
                }
            }
            return Html;
        }

        static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : "";
        }

        public void Dispose()
        {
            http.Dispose();
        }
    }

    /// <summary>The portal (src/WebPortal, built with the given dll) as an AdmittedSite, admitting through PortalDataManager.AllowSession.</summary>
    public abstract class PortalSite : AdmittedSite
    {
        protected PortalSite(string builtDll, Action<RtmStandIn> start, bool lexicon = false)
            : base(Built("src/WebPortal", "bin/" + builtDll), "<%@ Page Language=\"C#\" %><% WebCore.PortalDataManager.AllowSession(Session.SessionID); %>admitted", start, lexicon)
        {
        }

        /// <summary>A new user, admitted, after the start page's reload timer, which loads the portal data from the RTM.</summary>
        public Browser AtLogin()
        {
            var b = new Browser(Site.BaseUrl);
            b.Get(AdmitPage);
            b.Get("Default.aspx");
            b.Postback("ctl00$MainContent$ReloadTimer");
            return b;
        }

        /// <summary>Logged in as admin (from the given login page or a new one); the signed-in session is counted again by the licence check and admitted again.</summary>
        public Browser LoggedIn(Browser atLogin = null)
        {
            Browser b = atLogin ?? AtLogin();
            b.Post("ctl00$MainContent$Login", "admin", "ctl00$MainContent$Password", "admin123", "ctl00$MainContent$BtnLogin", "Go");
            b.Get(AdmitPage);
            b.Get("Default.aspx");
            Assert.EndsWith("main.aspx", b.Url);
            return b;
        }
    }
}
