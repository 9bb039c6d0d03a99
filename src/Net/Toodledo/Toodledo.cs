/*
 * Wraps the task service's HTTP API. Every request goes through Call, which form-encodes name and
 * value pairs, posts them to BaseUrl plus "/api/" and a path through the proxy built from the
 * static connection settings, decodes the JSON answer and turns an error object into a
 * ToodleException. AccountLookup or CreateAccount set UserID, RenewToken uses UserID, Password and
 * AppID to get SessionToken and its expiry, and Key then carries that token into the data calls.
 * GetAccountInfo records whether the account is pro, which BaseUrl uses to choose https. A failed
 * connection or HTTP error surfaces as WebException except where a caller catches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace EldeTec.Net.Toodledo
{
    /// <summary>
    /// A session with the online task service: the account, its token and the contexts, folders
    /// and goals. Calls are form posts to the address in Settings.ToodledoURL, answered in JSON.
    /// </summary>
    public class Toodledo
    {
        /// <summary>
        /// One serializer is shared by every call; the length limit is raised to int.MaxValue so
        /// that long answers are not rejected by the serializer's default limit.
        /// </summary>
        static readonly JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        /// <summary>
        /// Set by RenewToken: the service's error text when getting a token fails, null after a
        /// success. GetError and IsExcessive read it.
        /// </summary>
        string lastError;

        public string AppID { get; set; }
        public string AppToken { get; set; }
        public string SessionToken { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// UTC time after which SessionToken is no longer used.
        /// </summary>
        public DateTime WhenTokenExpires { get; set; }

        /// <summary>
        /// The key that the data calls carry.
        /// </summary>
        public string Key
        {
            get { return SessionToken; }
        }

        #region Connection settings

        /// <summary>
        /// These settings are static and shared by every instance. GetProxy copies AllowSSL,
        /// UseProxy, UseDefaultProxy and ProxyAddress from App.Settings; the three proxy credential
        /// settings change only when something assigns them.
        /// </summary>
        public static bool ProxyAuthentication { get; set; }
        public static bool UseProxy { get; set; }
        public static bool UseDefaultProxy { get; set; }
        public static bool AllowSSL { get; set; }
        public static string ProxyUsername { get; set; }
        public static string ProxyPassword { get; set; }
        public static string ProxyAddress { get; set; }
        /// <summary>
        /// Set only by GetAccountInfo and false until then, so a URL without a scheme gets http
        /// before the first account info call.
        /// </summary>
        public static bool ProAccount { get; private set; }

        /// <summary>
        /// The service's base address: Settings.ToodledoURL as given when it names a scheme, else
        /// with https (a pro account allowing SSL) or http.
        /// </summary>
        static string BaseUrl
        {
            get
            {
                string url = App.Settings.ToodledoURL;
                if (!url.Contains("://"))
                    url = (AllowSSL && ProAccount ? "https://" : "http://") + url;
                return url.TrimEnd('/');
            }
        }

        static IWebProxy CreateProxy()
        {
            // A null proxy makes the request connect directly, ignoring any system proxy.
            if (!UseProxy)
                return null;
            if (UseDefaultProxy)
                return WebRequest.DefaultWebProxy;
            // Credentials are attached only when ProxyAuthentication is set.
            WebProxy proxy = new WebProxy(ProxyAddress);
            if (ProxyAuthentication)
                proxy.Credentials = new NetworkCredential(ProxyUsername, ProxyPassword);
            return proxy;
        }

        /// <summary>
        /// Describes the proxy that the saved settings give for reaching the service.
        /// </summary>
        public static string GetProxy()
        {
            // Reloads the saved settings first so that the description matches them; the values
            // stay set for later calls.
            AllowSSL = App.Settings.AllowSSL;
            UseProxy = App.Settings.UseProxy;
            UseDefaultProxy = App.Settings.UseDefaultProxy;
            ProxyAddress = App.Settings.ProxyAddress;
            Uri service = new Uri(BaseUrl);
            IWebProxy proxy = CreateProxy();
            // IWebProxy.GetProxy returns the destination itself when that address bypasses the
            // proxy, so equality with the service address means no proxy.
            Uri used = proxy == null ? service : proxy.GetProxy(service);
            if (used == null || used == service)
                return "No proxy is used to reach " + service;
            return "The proxy " + used + " is used to reach " + service;
        }

        /// <summary>
        /// Whether the service answers.
        /// </summary>
        public static bool IsInternetConnected
        {
            get
            {
                try
                {
                    // Any error answer still proves that the service replied, so ToodleException
                    // counts as connected. Only WebException counts as offline; any other
                    // exception propagates.
                    Call("ping");
                    return true;
                }
                catch (WebException)
                {
                    return false;
                }
                catch (ToodleException)
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Posts the fields (name, value pairs) to api/path and returns the decoded answer; an
        /// error answer throws ToodleException.
        /// </summary>
        internal static object Call(string path, params string[] fields)
        {
            StringBuilder form = new StringBuilder();
            // Fields go in as name and value pairs. If the count is odd, the last name is dropped.
            // Example: ("key", "a b", "ids", "[1,2]") gives "key=a+b&ids=%5b1%2c2%5d".
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                if (form.Length > 0)
                    form.Append('&');
                // Names are sent as given; only values are URL-encoded, and a null value is sent
                // as an empty one.
                form.Append(fields[i]).Append('=').Append(HttpUtility.UrlEncode(fields[i + 1] ?? ""));
            }
            // ContentLength must be the byte count, which differs from the string length for
            // non-ASCII text.
            byte[] body = Encoding.UTF8.GetBytes(form.ToString());

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BaseUrl + "/api/" + path);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // After 60 seconds the request or response call throws WebException.
            request.Timeout = 60000;
            request.Proxy = CreateProxy();
            request.ContentLength = body.Length;
            using (Stream s = request.GetRequestStream())
                s.Write(body, 0, body.Length);

            string text;
            // An HTTP error status throws WebException here, before any JSON is read.
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                text = reader.ReadToEnd();

            // JSON objects decode to string-keyed dictionaries and arrays to object arrays, which
            // AsError, ToItem and ToList expect.
            object answer = json.DeserializeObject(text);
            ToodleException error = AsError(answer);
            if (error != null)
                throw error;
            return answer;
        }

        internal static ToodleException AsError(object answer)
        {
            // Only a JSON object with an "error" key counts as an error. Example:
            // {"error":"text","code":2} gives a ToodleException with errorID 2, and a missing
            // "code" gives 0.
            IDictionary<string, object> fields = answer as IDictionary<string, object>;
            if (fields == null || !fields.ContainsKey("error"))
                return null;
            return new ToodleException(Convert.ToString(fields["error"]),
                fields.ContainsKey("code") ? Convert.ToInt32(fields["code"]) : 0);
        }

        internal static T ToItem<T>(object answer)
        {
            return json.ConvertToType<T>(answer);
        }

        internal static List<T> ToList<T>(object answer)
        {
            List<T> items = new List<T>();
            // A null answer yields an empty list rather than an exception.
            foreach (object item in (IEnumerable)answer ?? new object[0])
                items.Add(ToItem<T>(item));
            return items;
        }

        internal static string ToJson(object item)
        {
            return json.Serialize(item);
        }

        #endregion

        #region Account

        /// <summary>
        /// Looks the account up by e-mail and password and takes its user ID; null when the
        /// service does not know it.
        /// </summary>
        public string AccountLookup(string email, string password)
        {
            try
            {
                // Only UserID is stored; Password and Email must be assigned separately before
                // RenewToken can use them. WebException is not caught here.
                object answer = Call("account/lookup", "email", email, "pass", password);
                UserID = Convert.ToString(((IDictionary<string, object>)answer)["userid"]);
                return UserID;
            }
            catch (ToodleException)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates an account; an address already in use throws ToodleException.
        /// </summary>
        public bool CreateAccount(string email, string password)
        {
            // Returns true or throws; it never returns false.
            object answer = Call("account/create", "email", email, "pass", password);
            UserID = Convert.ToString(((IDictionary<string, object>)answer)["userid"]);
            return true;
        }

        /// <summary>
        /// Keeps the session token while it is valid, else asks for a new one.
        /// </summary>
        public bool Authenticate()
        {
            // The token is reused only if it is non-empty and expires later than now in UTC. After
            // ClearCache, WhenTokenExpires is MinValue, so a new token is always requested.
            if (!string.IsNullOrEmpty(SessionToken) && WhenTokenExpires > DateTime.UtcNow)
                return true;
            return RenewToken();
        }

        public bool RenewToken()
        {
            try
            {
                // Only service errors are caught and recorded; WebException propagates to the
                // caller.
                IDictionary<string, object> answer = (IDictionary<string, object>)Call("account/token",
                    "userid", UserID, "pass", Password, "appid", AppID);
                SessionToken = Convert.ToString(answer["token"]);
                // An "expires" of 0 converts to MinValue, which makes the next Authenticate renew
                // at once.
                WhenTokenExpires = ConvertFromUnixTimestamp(Convert.ToDouble(answer["expires"]), DateTimeKind.Utc);
                // Clearing the error on success makes IsExcessive false again.
                lastError = null;
                return true;
            }
            catch (ToodleException e)
            {
                lastError = e.Error;
                return false;
            }
        }

        public string GetError()
        {
            return lastError;
        }

        public bool IsExcessive
        {
            // A case-sensitive substring test on the last token error; an error from any other
            // call has no effect on it.
            get { return lastError != null && lastError.Contains("Excessive"); }
        }

        /// <summary>
        /// The account's last change times; null when the key is not recognised.
        /// </summary>
        public AccountInfo GetAccountInfo()
        {
            try
            {
                // ProAccount is static, so the most recent info fetched by any instance decides
                // what BaseUrl uses.
                AccountInfo info = ToItem<AccountInfo>(Call("account/info", "key", Key));
                ProAccount = info.Pro;
                return info;
            }
            catch (ToodleException)
            {
                return null;
            }
        }

        /// <summary>
        /// Forgets the session and user, for a change of account.
        /// </summary>
        public void ClearCache()
        {
            // Password, Email and ProAccount are left unchanged.
            SessionToken = null;
            WhenTokenExpires = DateTime.MinValue;
            UserID = null;
        }

        #endregion

        #region Contexts, folders and goals

        public IEnumerable<Context> Contexts
        {
            // Each read of these properties is a network call that can throw, so a caller should
            // enumerate once and keep the result.
            get { return ToList<Context>(Call("contexts/get", "key", Key)); }
        }

        public IEnumerable<Folder> Folders
        {
            get { return ToList<Folder>(Call("folders/get", "key", Key)); }
        }

        public IEnumerable<Goal> Goals
        {
            get { return ToList<Goal>(Call("goals/get", "key", Key)); }
        }

        public void AddContext(Context c)
        {
            // Only the ID assigned by the service is copied back; the other fields of the argument
            // keep their local values.
            c.ID = ToItem<Context>(Call("contexts/add", "key", Key, "item", ToJson(c))).ID;
        }

        public void AddFolder(Folder f)
        {
            f.ID = ToItem<Folder>(Call("folders/add", "key", Key, "item", ToJson(f))).ID;
        }

        public void AddGoal(Goal g)
        {
            g.ID = ToItem<Goal>(Call("goals/add", "key", Key, "item", ToJson(g))).ID;
        }

        public void EditContext(Context c)
        {
            // The answer is discarded; an error answer still throws ToodleException.
            Call("contexts/edit", "key", Key, "item", ToJson(c));
        }

        public void EditFolder(Folder f)
        {
            Call("folders/edit", "key", Key, "item", ToJson(f));
        }

        public void EditGoal(Goal g)
        {
            Call("goals/edit", "key", Key, "item", ToJson(g));
        }

        public bool DeleteContext(Context c)
        {
            return Delete("contexts", c.ID);
        }

        public bool DeleteFolder(Folder f)
        {
            return Delete("folders", f.ID);
        }

        public bool DeleteGoal(Goal g)
        {
            return Delete("goals", g.ID);
        }

        bool Delete(string kind, int id)
        {
            try
            {
                // A service error gives false, while WebException propagates to the caller.
                Call(kind + "/delete", "key", Key, "id", id.ToString());
                return true;
            }
            catch (ToodleException)
            {
                return false;
            }
        }

        #endregion

        #region Time conversion

        /// <summary>
        /// Unix seconds to a date; 0 (no date) gives DateTime.MinValue.
        /// </summary>
        public static DateTime ConvertFromUnixTimestamp(double timestamp, DateTimeKind kind)
        {
            // -62135596800 is the number of seconds from DateTime.MinValue to the Unix epoch.
            // Anything at or below it is clamped, because AddSeconds would underflow; 0 is also
            // treated as no date.
            if (timestamp == 0 || timestamp <= -62135596800)
                return DateTime.MinValue;
            // The epoch takes the given Kind, so 90 gives 90 seconds after midnight of the epoch
            // in that Kind.
            return new DateTime(1970, 1, 1, 0, 0, 0, kind).AddSeconds(timestamp);
        }

        /// <summary>
        /// Seconds since 1970-01-01 whatever the date's Kind; DateTime.MinValue gives 0.
        /// </summary>
        public static double ConvertToUnixTimestamp(DateTime date)
        {
            if (date == DateTime.MinValue)
                return 0;
            // Subtraction ignores Kind, so a local date is counted as if it were UTC. The epoch
            // itself gives 0, which ConvertFromUnixTimestamp turns back into MinValue.
            return (date - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        #endregion
    }
}
