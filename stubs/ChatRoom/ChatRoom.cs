// Stand-in for the game's chat room server (and its version files), not the real service.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace ChatRoom
{
	/// <summary>
	/// The room in memory on http://127.0.0.1:port/, answering by the last segment of the path.
	/// Messages are "time*id#sender*text", users "id#name*status", each list joined by '|'.
	/// </summary>
	public class ChatRoomServer
	{
		readonly HttpListener listener = new HttpListener();
		readonly IDictionary<string, string> users;
		readonly string version, major;
		readonly Dictionary<string, string> names = new Dictionary<string, string>();	// id -> name
		readonly Dictionary<string, string> status = new Dictionary<string, string>();
		readonly Dictionary<string, DateTime> seen = new Dictionary<string, DateTime>();
		readonly HashSet<string> online = new HashSet<string>();
		// The room opens with one line, so its lastID is never "0", the value that means a fresh login.
		readonly List<string> messages = new List<string> { DateTime.Now.ToString("HH:mm") + "*1#ChatRoom*room open" };

		public ChatRoomServer(int port, IDictionary<string, string> users, string version, string major)
		{
			this.users = users;
			this.version = version;
			this.major = major;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public void Start()
		{
			listener.Start();
			new Thread(() => { while (listener.IsListening) try { Handle(listener.GetContext()); } catch (Exception) { } }) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		void Handle(HttpListenerContext c)
		{
			NameValueCollection f = HttpUtility.ParseQueryString(c.Request.Url.Query);
			if (c.Request.HasEntityBody) f.Add(HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream).ReadToEnd()));
			byte[] b = Encoding.UTF8.GetBytes(Answer(c.Request.Url.Segments.Last(), f));
			c.Response.ContentType = "text/plain; charset=utf-8";
			c.Response.ContentLength64 = b.Length;
			c.Response.OutputStream.Write(b, 0, b.Length);
			c.Response.Close();
		}

		string Answer(string page, NameValueCollection f)
		{
			switch (page)
			{
				case "login.php":
					string name = f["blab_name"] ?? "", pass;
					if (!users.TryGetValue(name, out pass) || pass != f["blab_pass"]) return "Error: wrong user name or password";
					string id = names.FirstOrDefault(p => p.Value == name).Key ?? (names.Count + 1).ToString();
					names[id] = name;
					online.Add(id);
					return id;
				case "logout.php":
					online.Remove(f["name"] ?? "");
					return "OK";
				case "aroom.php": return Room(f);
				case "deletegame.php": return "OK";
				case "version.txt": return version;
				case "mayorversion.txt": return major;
			}
			// The licence servers' paths and anything else: the stand-in never grants a licence.
			return "";
		}

		string Room(NameValueCollection f)
		{
			string id = f["ajx_user"] ?? "", line = f["ajx_line"], me, n = f["ajx_name"] ?? "";
			if (names.TryGetValue(id, out me))
			{
				seen[id] = DateTime.UtcNow;
				// ajx_name is the status prefix followed by the user's name.
				status[id] = n.EndsWith(me) ? n.Substring(0, n.Length - me.Length).Trim() : "";
				if (line != null) messages.Add(DateTime.Now.ToString("HH:mm") + "*" + (messages.Count + 1) + "#" + me + "*" + line.Replace('|', '/').Replace('^', '/'));
			}
			int last;
			// An empty or "0" ajx_last (a fresh login) gets no history, only the current lastID.
			if (!int.TryParse(f["ajx_last"], out last) || last == 0) last = messages.Count;
			IEnumerable<string> here = names.Keys.Where(k => online.Contains(k) && seen.ContainsKey(k) && DateTime.UtcNow - seen[k] < TimeSpan.FromSeconds(6));
			return messages.Count + "^" + string.Join("|", messages.Skip(last)) + "^" + string.Join("|", here.Select(k => k + "#" + names[k] + "*" + (status[k] == "" ? "online" : status[k])));
		}

		public static void Main(string[] args)
		{
			int port = 8765;
			string version = "5.1.0.0", major = "12";
			Dictionary<string, string> users = new Dictionary<string, string>();
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				string v = args[i + 1];
				if (args[i] == "--port") port = int.Parse(v);
				else if (args[i] == "--user") users[v.Substring(0, v.IndexOf(':'))] = v.Substring(v.IndexOf(':') + 1);
				else if (args[i] == "--version") version = v;
				else if (args[i] == "--major") major = v;
			}
			new ChatRoomServer(port, users, version, major).Start();
			Console.WriteLine("chat room on http://127.0.0.1:" + port + "/");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
