// Game server stand-in (not the game's server): HTTP with JSON on a loopback port, in memory, starting from
// an optional data file: {"users":[{"UserID","UserName","Mode","Alias"}], "scores":[{"UserID","Points","Date"}],
// "cards":{"<UserID>":{"<item>":count}}}. Usage: GameServer [port] [data file]; the port may also come
// from GAME_SERVER_PORT.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

public class GameServer {
	public const int PageSize = 20;
	private HttpListener listener = new HttpListener();
	private JArray users, scores;
	private JObject cards;

	public static void Main(string[] args){
		int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8765");
		Start(port, args.Length > 1 ? args[1] : null);
		Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "/");
		Thread.Sleep(Timeout.Infinite);
	}

	public static GameServer Start(int port, string dataFile){
		JObject data = dataFile == null ? new JObject() : JObject.Parse(File.ReadAllText(dataFile));
		GameServer server = new GameServer {
			users = (JArray)data["users"] ?? new JArray(),
			scores = (JArray)data["scores"] ?? new JArray(),
			cards = (JObject)data["cards"] ?? new JObject()
		};
		server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.listener.Start();
		new Thread(server.Serve) { IsBackground = true }.Start();
		return server;
	}

	public void Stop(){
		listener.Close();
	}

	private void Serve(){
		while(true){
			HttpListenerContext context;
			try{
				context = listener.GetContext();
			}
			catch(Exception){
				return;
			}
			string body = new StreamReader(context.Request.InputStream).ReadToEnd();
			JToken answer;
			try{
				answer = Handle(context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString, body == "" ? null : JObject.Parse(body));
			}
			catch(Exception e){
				answer = new JObject { ["error"] = e.Message };
				context.Response.StatusCode = 400;
			}
			if(answer.Type == JTokenType.Object && (string)answer["error"] == "UserExists"){
				context.Response.StatusCode = 409;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString());
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	private JToken FindUser(string userName, string mode){
		return users.FirstOrDefault(u => (string)u["UserName"] == userName && (string)u["Mode"] == mode) ?? JValue.CreateNull();
	}

	private JToken Handle(string path, NameValueCollection query, JObject body){
		string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
		switch(path){
			case "health":
				return new JObject();
			case "users":
				if(body == null){
					return FindUser(query["userName"], query["mode"]);
				}
				if(FindUser((string)body["UserName"], (string)body["Mode"]).Type != JTokenType.Null){
					return new JObject { ["error"] = "UserExists" };
				}
				body["UserID"] = users.Count == 0 ? 1 : users.Max(u => (int)u["UserID"]) + 1;
				users.Add(body);
				return body;
			case "seed":
				// One seed per UTC day, the same for every user.
				return new JObject { ["Seed"] = (DateTime.UtcNow.Date.Ticks / TimeSpan.TicksPerDay * 2654435761L % 1000000007L).ToString() };
			case "scores":
				// The best first, a page of 20; with friends only the user's and the friends' scores.
				var rows = scores.Where(s => query["mode"] != "daily" || (string)s["Date"] == today)
					.Join(users, s => (int)s["UserID"], u => (int)u["UserID"], (s, u) => new { s, u });
				if(query["friends"] != null){
					string[] friends = query["friends"].Split(',');
					rows = rows.Where(r => ((string)r.u["UserName"] == query["userName"] && (string)r.u["Mode"] == query["loginMode"])
						|| ((string)r.u["Mode"] == "Social" && friends.Contains((string)r.u["UserName"])));
				}
				return new JArray(rows.OrderByDescending(r => (int)r.s["Points"]).Skip((int.Parse(query["page"]) - 1) * PageSize).Take(PageSize)
					.Select(r => new JObject { ["UserID"] = r.u["UserID"], ["Alias"] = r.u["Alias"], ["Points"] = r.s["Points"] }));
			case "cards":
				// The greater count of each card wins on both sides.
				string user = (string)body["UserID"];
				JObject stored = (JObject)cards[user] ?? new JObject();
				foreach(JProperty card in ((JObject)body["Cards"]).Properties()){
					stored[card.Name] = Math.Max((int)card.Value, (int?)stored[card.Name] ?? 0);
				}
				cards[user] = stored;
				return stored;
		}
		throw new Exception("unknown path " + path);
	}
}
