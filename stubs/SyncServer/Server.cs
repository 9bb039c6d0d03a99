// Stand-in for the online task service that the sync client EldeTec.Net.Toodledo
// (src/Net/Toodledo) talks to, which cannot be had here. It answers the client's calls - form
// posts to /api/{path}, answered in JSON - from what it has been sent, kept in memory: accounts,
// session keys, contexts, folders, goals, tasks and notes. It stamps modified and last-edit times
// with its own clock and logs deletions.
// Run: mono SyncServer.exe PORT (listens on http://127.0.0.1:PORT/).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace SyncServer
{
	/// <summary>
	/// Serves the sync calls on one background thread that Start launches, one request at a time:
	/// Serve reads each body as a URL-encoded form, Answer routes on the /api/kind/verb path, and
	/// the result, or the message and code of a thrown Refusal, is written back as JSON. Apart from
	/// ping and the account calls other than info, each call goes through Authorised, which maps a
	/// token issued by account/token to its Account until four hours after issue. Contexts, folders
	/// and goals go through ListCall, and tasks and notes through ItemsCall. Both write through
	/// Store and Delete, which set the edit and delete stamps that account/info reports. A single
	/// nextID counter numbers added items across all accounts and kinds. Dispose closes the
	/// listener, which ends the Serve loop.
	/// </summary>
	public class Server : IDisposable
	{
		static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		static readonly TimeSpan TokenLife = TimeSpan.FromHours(4);

		readonly JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
		readonly HttpListener listener = new HttpListener();
		readonly List<Account> accounts = new List<Account>();
		readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
		Thread thread;
		int nextID = 1;

		class Account
		{
			public int UserID;
			public string Email, Password;
			// kind ("tasks", "folders"...) -> ID -> item as received
			public Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> Items =
				new Dictionary<string, SortedDictionary<int, Dictionary<string, object>>>();
			// kind -> deletions: ID and time
			public Dictionary<string, List<Dictionary<string, object>>> Deleted = new Dictionary<string, List<Dictionary<string, object>>>();
			// AccountInfo name (LastTaskEdit...) -> Unix time
			public Dictionary<string, double> Stamps = new Dictionary<string, double>();

			public SortedDictionary<int, Dictionary<string, object>> Of(string kind)
			{
				if (!Items.ContainsKey(kind))
					Items[kind] = new SortedDictionary<int, Dictionary<string, object>>();
				return Items[kind];
			}
		}

		class Session
		{
			public Account Account;
			public DateTime Expires;
		}

		class Refusal : Exception
		{
			public readonly int Code;
			public Refusal(string message, int code) : base(message) { Code = code; }
		}

		public static void Main(string[] args)
		{
			int port;
			if (args.Length < 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("Usage: SyncServer PORT");
				Environment.Exit(2);
				return;
			}
			Server server = new Server(port);
			server.Start();
			Console.WriteLine("Sync stand-in listening on " + server.Url);
			server.thread.Join();
		}

		public Server(int port)
		{
			Url = "http://127.0.0.1:" + port;
			listener.Prefixes.Add(Url + "/");
		}

		/// <summary>
		/// The base address to put in Settings.ToodledoURL.
		/// </summary>
		public string Url { get; private set; }

		public void Start()
		{
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "SyncServer" };
			thread.Start();
		}

		public void Dispose()
		{
			listener.Close();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;	// closed
				}
				string text;
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					text = reader.ReadToEnd();
				object answer;
				try
				{
					answer = Answer(context.Request.Url.AbsolutePath.TrimEnd('/'), HttpUtility.ParseQueryString(text));
				}
				catch (Refusal r)
				{
					answer = Error(r.Message, r.Code);
				}
				byte[] body = Encoding.UTF8.GetBytes(json.Serialize(answer));
				context.Response.ContentType = "application/json; charset=utf-8";
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		static Dictionary<string, object> Error(string text, int code)
		{
			return new Dictionary<string, object> { { "error", text }, { "code", code } };
		}

		static double Now()
		{
			return (DateTime.UtcNow - Epoch).TotalSeconds;
		}

		object Answer(string path, NameValueCollection form)
		{
			string[] parts = path.Split('/');	// "", "api", kind, verb
			if (parts.Length == 3 && parts[1] == "api" && parts[2] == "ping")
				return new Dictionary<string, object> { { "time", Now() } };
			if (parts.Length != 4 || parts[1] != "api")
				throw new Refusal("Unknown call " + path, 1);
			string kind = parts[2], verb = parts[3];
			if (kind == "account" && verb != "info")
				return AccountCall(verb, form);

			Account account = Authorised(form["key"]);
			if (kind == "account")
			{
				Dictionary<string, object> info = new Dictionary<string, object> { { "Pro", false } };
				foreach (string name in new[] { "LastTaskEdit", "LastTaskDelete", "LastFolderEdit", "LastContextEdit", "LastGoalEdit", "LastNotebookEdit", "LastNotebookDelete" })
					info[name] = account.Stamps.ContainsKey(name) ? account.Stamps[name] : 0.0;
				return info;
			}
			switch (kind)
			{
				case "contexts": return ListCall(account, kind, verb, form, "LastContextEdit");
				case "folders": return ListCall(account, kind, verb, form, "LastFolderEdit");
				case "goals": return ListCall(account, kind, verb, form, "LastGoalEdit");
				case "tasks": return ItemsCall(account, kind, verb, form, "LastTaskEdit", "LastTaskDelete");
				case "notes": return ItemsCall(account, kind, verb, form, "LastNotebookEdit", "LastNotebookDelete");
			}
			throw new Refusal("Unknown call " + path, 1);
		}

		object AccountCall(string verb, NameValueCollection form)
		{
			Account account;
			switch (verb)
			{
				case "create":
					if (accounts.Any(a => string.Equals(a.Email, form["email"], StringComparison.OrdinalIgnoreCase)))
						throw new Refusal("Email address is in use", 3);
					account = new Account { UserID = accounts.Count + 1, Email = form["email"], Password = form["pass"] };
					accounts.Add(account);
					return new Dictionary<string, object> { { "userid", account.UserID.ToString() } };
				case "lookup":
					account = accounts.FirstOrDefault(a => string.Equals(a.Email, form["email"], StringComparison.OrdinalIgnoreCase) && a.Password == form["pass"]);
					if (account == null)
						throw new Refusal("Invalid email or password", 4);
					return new Dictionary<string, object> { { "userid", account.UserID.ToString() } };
				case "token":
					account = accounts.FirstOrDefault(a => a.UserID.ToString() == form["userid"] && a.Password == form["pass"]);
					if (account == null)
						throw new Refusal("Invalid user ID or password", 4);
					string token = Guid.NewGuid().ToString("N");
					Session session = new Session { Account = account, Expires = DateTime.UtcNow + TokenLife };
					sessions[token] = session;
					return new Dictionary<string, object> { { "token", token }, { "expires", (session.Expires - Epoch).TotalSeconds } };
			}
			throw new Refusal("Unknown call account/" + verb, 1);
		}

		Account Authorised(string key)
		{
			Session session;
			if (key == null || !sessions.TryGetValue(key, out session) || session.Expires < DateTime.UtcNow)
				throw new Refusal("key did not validate", 2);
			return session.Account;
		}

		/// <summary>
		/// Contexts, folders and goals: one item per call; a change stamps the kind's edit time.
		/// </summary>
		object ListCall(Account account, string kind, string verb, NameValueCollection form, string editStamp)
		{
			SortedDictionary<int, Dictionary<string, object>> items = account.Of(kind);
			switch (verb)
			{
				case "get":
					return items.Values.ToList();
				case "add":
				case "edit":
					object answer = Store(account, kind, verb, json.DeserializeObject(form["item"]), editStamp);
					if (answer is Dictionary<string, object> && ((Dictionary<string, object>)answer).ContainsKey("error"))
						throw new Refusal("Invalid ID", 7);
					return answer;
				case "delete":
					int id;
					if (!int.TryParse(form["id"], out id) || !items.ContainsKey(id))
						throw new Refusal("Invalid ID", 7);
					Delete(account, kind, id, editStamp);
					return new Dictionary<string, object> { { "deleted", id } };
			}
			throw new Refusal("Unknown call " + kind + "/" + verb, 1);
		}

		/// <summary>
		/// Tasks and notes: lists of items per call, answered item by item in request order.
		/// </summary>
		object ItemsCall(Account account, string kind, string verb, NameValueCollection form, string editStamp, string deleteStamp)
		{
			switch (verb)
			{
				case "get":
					double after = ParseTime(form["modafter"]);
					return account.Of(kind).Values.Where(i => Convert.ToDouble(i["Modified"]) > after).ToList();
				case "add":
				case "edit":
					List<object> answers = new List<object>();
					foreach (object item in (IEnumerable)json.DeserializeObject(form["items"]))
						answers.Add(Store(account, kind, verb, item, editStamp));
					return answers;
				case "delete":
					List<int> deleted = new List<int>();
					foreach (object id in (IEnumerable)json.DeserializeObject(form["ids"]))
					{
						int n = Convert.ToInt32(id);
						if (account.Of(kind).ContainsKey(n))
						{
							Delete(account, kind, n, deleteStamp);
							deleted.Add(n);
						}
					}
					return deleted;
				case "deleted":
					double since = ParseTime(form["after"]);
					List<Dictionary<string, object>> log;
					if (!account.Deleted.TryGetValue(kind, out log))
						return new object[0];
					return log.Where(d => (double)d["Modified"] > since).ToList();
			}
			throw new Refusal("Unknown call " + kind + "/" + verb, 1);
		}

		static double ParseTime(string text)
		{
			double time;
			return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out time) ? time : 0;
		}

		/// <summary>
		/// Adds an item under a new ID (keeping its Ref) or updates the stored item with the same
		/// ID; answers the stored item, or an error for an unknown ID.
		/// </summary>
		object Store(Account account, string kind, string verb, object received, string editStamp)
		{
			Dictionary<string, object> item = (Dictionary<string, object>)received;
			SortedDictionary<int, Dictionary<string, object>> items = account.Of(kind);
			Dictionary<string, object> stored;
			if (verb == "add")
			{
				stored = new Dictionary<string, object>(item);
				stored["ID"] = nextID++;
				items[(int)stored["ID"]] = stored;
			}
			else
			{
				int id = item.ContainsKey("ID") ? Convert.ToInt32(item["ID"]) : 0;
				if (!items.TryGetValue(id, out stored))
					return Error("Invalid ID", 7);
				foreach (KeyValuePair<string, object> field in item)
					stored[field.Key] = field.Value;
			}
			double now = Now();
			if (item.ContainsKey("Modified"))
				stored["Modified"] = now;
			account.Stamps[editStamp] = now;
			return stored;
		}

		void Delete(Account account, string kind, int id, string stamp)
		{
			double now = Now();
			account.Of(kind).Remove(id);
			if (!account.Deleted.ContainsKey(kind))
				account.Deleted[kind] = new List<Dictionary<string, object>>();
			account.Deleted[kind].Add(new Dictionary<string, object> { { "ID", id }, { "Modified", now } });
			account.Stamps[stamp] = now;
		}
	}
}
