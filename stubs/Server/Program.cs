// Stand-in for the game's web services (a game's server is not rebuilt): keeps users and matches in
// memory, optionally loaded from a JSON file, routes on the service name at the end of the URL's path,
// checks each hash as the game computes it and answers the JSON that the game reads.
// Usage: Server PORT [STATE.json]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

class User
{
	public int id, gener, points;
	public string guid, userName, comment, regid;
}

// A match keeps user1 (who created it), user2, list (active, finished or offline), message and the game's fields.
class State
{
	public List<User> users = new List<User>();
	public List<JsonObject> matches = new List<JsonObject>();
}

static class Program
{
	static State state = new State();

	static string Now => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

	static void Main(string[] args)
	{
		if (args.Length > 1) state = JsonSerializer.Deserialize<State>(File.ReadAllText(args[1]), new JsonSerializerOptions { IncludeFields = true });
		state.matches.ForEach(Complete);
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
		listener.Start();
		Console.WriteLine("Listening on http://127.0.0.1:" + args[0] + "/");
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
			string service = Path.GetFileNameWithoutExtension(context.Request.Url.AbsolutePath).Split('_').Last();
			JsonObject answer;
			try
			{
				answer = Answer(service, form);
			}
			catch (Exception e)
			{
				Console.WriteLine(service + ": " + e.Message);
				answer = Ok(0);
			}
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer.ToJsonString()));
			context.Response.Close();
		}
	}

	static JsonObject Ok(int ok) => new JsonObject { ["ok"] = ok };

	static bool Has(JsonObject match, int idUser) => (int)match["user1"] == idUser || (int)match["user2"] == idUser;

	static void Complete(JsonObject match)
	{
		var fields = new List<string> { "turn", "stateUser1", "stateUser2", "card_player1", "card_player2" };
		for (int i = 1; i <= 6; i++) fields.AddRange(new[] { "card" + i + "_value", "card" + i + "_used" });
		for (int i = 1; i <= 5; i++) fields.AddRange(new[] { "rate1_state" + i, "rate2_state" + i });
		foreach (string field in fields) match[field] ??= 0;
		foreach (string field in new[] { "lastPoke", "dateStart", "dateFinish" }) match[field] ??= Now;
		match["list"] ??= "active";
		match["message"] ??= "";
	}

	static JsonObject Answer(string service, NameValueCollection form)
	{
		int Field(string name) => int.TryParse(form[name], out int value) ? value : 0;
		bool Signed(params string[] names) =>
			Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(string.Concat(names.Select(n => form[n])) + "HASH_SALT_PLACEHOLDER"))) == form["hash"];
		int idUser = Field("iduser");
		JsonObject match = state.matches.FirstOrDefault(m => (int)m["idMatch"] == Field("idmatch"));
		switch (service)
		{
			case "saveuser":
				if (!Signed("guid", "username", "gener", "comment")) return Ok(0);
				User user = state.users.FirstOrDefault(u => u.guid == form["guid"]);
				if (user == null) state.users.Add(user = new User { id = state.users.Select(u => u.id).DefaultIfEmpty().Max() + 1, guid = form["guid"] });
				user.userName = form["username"];
				user.gener = Field("gener");
				user.comment = form["comment"];
				user.regid = form["regid"];
				return Ok(user.id);
			case "getrankinguser":
				JsonObject ranking = Ok(1);
				ranking["num_users"] = state.users.Count;
				ranking["users"] = new JsonArray(state.users.OrderByDescending(u => u.points)
					.Select(u => (JsonNode)new JsonObject { ["userName"] = u.userName, ["points"] = u.points, ["gener"] = u.gener }).ToArray());
				return ranking;
			case "getmatches":
				JsonObject matches = Ok(1);
				foreach (string list in new[] { "active", "finished", "offline" })
				{
					JsonNode[] seen = state.matches.Where(m => (string)m["list"] == list && Has(m, idUser)).Select(m => {
						JsonObject copy = m.DeepClone().AsObject();
						User opponent = state.users.First(u => u.id != idUser && Has(m, u.id));
						copy["idUser"] = opponent.id;
						copy["userName"] = opponent.userName;
						copy["gener"] = opponent.gener;
						copy["comment"] = opponent.comment;
						copy["ownerMatch"] = (int)m["user1"] == idUser ? 1 : 0;
						copy["active"] = list == "active" ? 1 : 0;
						return (JsonNode)copy;
					}).ToArray();
					matches["num_matches_" + list] = seen.Length;
					matches["matches_" + list] = new JsonArray(seen);
				}
				matches["real_time"] = Now;
				return matches;
			case "creatematch":
				User free = state.users.FirstOrDefault(u => u.id != idUser && u.gener == Field("gener") && !state.matches.Any(m => Has(m, u.id) && Has(m, idUser)));
				if (!Signed("iduser", "gener") || free == null) return Ok(0);
				int idMatch = state.matches.Select(m => (int)m["idMatch"]).DefaultIfEmpty().Max() + 1;
				var created = new JsonObject { ["idMatch"] = idMatch, ["user1"] = idUser, ["user2"] = free.id };
				Complete(created);
				state.matches.Add(created);
				return Ok(idMatch);
			case "sendpoke":
				foreach (JsonObject poked in state.matches.Where(m => Has(m, idUser))) poked["lastPoke"] = Now;
				return Ok(1);
			case "message":
				if (!Signed("idmatch") || match == null) return Ok(0);
				JsonObject message = Ok(1);
				message["message"] = (string)match["message"];
				return message;
			case "rateimage":
				if (!Signed("idmatch", "iduser", "rate") || match == null) return Ok(0);
				state.users.First(u => u.id == idUser).points += Field("rate");
				match["stateUser2"] = (int)match["stateUser2"] + 1;
				return Ok(1);
		}
		return Ok(0);
	}
}
