// Stand-in of the Backtory cloud service (sign-up, log-in, object storage), which can't be had here: only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Backtory.CloudLogic.Public { internal class Unused { } }

namespace Backtory.Core.Public
{
	public class BacktoryResponse<T>
	{
		internal BacktoryResponse(int code, string message, T body = default) { Code = code; Message = message; Body = body; }
		public bool Successful => Code / 100 == 2;
		public int Code { get; }
		public string Message { get; }
		public T Body { get; }
	}

	// Files live in BACKTORY_DATA if set, else users in persistentDataPath and class data in "data" beside the assembly.
	static class Store
	{
		static string Env { get { var d = Environment.GetEnvironmentVariable("BACKTORY_DATA"); if (string.IsNullOrEmpty(d)) return null; Directory.CreateDirectory(d); return d; } }
		static string UsersPath => Path.Combine(Env ?? UnityEngine.Application.persistentDataPath, "users.json");
		static T Read<T>(string p) where T : new() => File.Exists(p) ? JsonSerializer.Deserialize<T>(File.ReadAllText(p)) ?? new T() : new T();
		internal static Dictionary<string, BacktoryUser> Users() => Read<Dictionary<string, BacktoryUser>>(UsersPath);
		internal static void Save(Dictionary<string, BacktoryUser> u)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(UsersPath)));
			File.WriteAllText(UsersPath, JsonSerializer.Serialize(u));
		}
		internal static Dictionary<string, Dictionary<string, JsonElement>> Class(string name)
		{
			string f = name + ".json", e = Env == null ? null : Path.Combine(Env, f);
			return Read<Dictionary<string, Dictionary<string, JsonElement>>>(File.Exists(e) ? e : Path.Combine(AppContext.BaseDirectory, "data", f));
		}
	}

	public class BacktoryUser
	{
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Username { get; set; }
		public string Email { get; set; }
		public string Password { get; set; }
		public string PhoneNumber { get; set; }

		/// <summary>
		/// Answers at once, before returning, from users.json on this machine, where the Backtory
		/// SDK asks its cloud server and calls back later; LoginInBackground below does likewise.
		/// </summary>
		public void RegisterInBackground(Action<BacktoryResponse<BacktoryUser>> callback)
		{
			var users = Store.Users();
			if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password)) callback(new(400, "User name and password are required."));
			else if (users.ContainsKey(Username)) callback(new(409, "User name \"" + Username + "\" is already taken."));
			else
			{
				var u = users[Username] = (BacktoryUser)MemberwiseClone();
				Store.Save(users);
				callback(new(201, "Created", u));
			}
		}

		public static void LoginInBackground(string username, string password, Action<BacktoryResponse<BacktoryUser>> callback)
		{
			if (username != null && Store.Users().TryGetValue(username, out var u) && u.Password == password) callback(new(200, "OK", u));
			else callback(new(401, "Wrong user name or password."));
		}
	}

	public class BacktoryObject
	{
		readonly Dictionary<string, object> fields = new();
		internal BacktoryObject(Dictionary<string, JsonElement> d)
		{
			foreach (var (k, e) in d)
				fields[k] = e.ValueKind switch { JsonValueKind.String => e.GetString(), JsonValueKind.True => true, JsonValueKind.False => false, JsonValueKind.Number => e.GetDouble(), JsonValueKind.Null => null, _ => e.GetRawText() };
		}
		public object this[string key] => fields[key];
		public T Get<T>(string key) => this[key] is T t ? t : this[key] == null ? default : (T)Convert.ChangeType(this[key], typeof(T), CultureInfo.InvariantCulture);
	}

	public class BacktoryQuery
	{
		readonly string className;
		public BacktoryQuery(string className) { this.className = className; }
		public void GetInBackground(string objectId, Action<BacktoryResponse<BacktoryObject>> callback)
		{
			if (objectId != null && Store.Class(className).TryGetValue(objectId, out var d)) callback(new(200, "OK", new BacktoryObject(d)));
			else callback(new(404, "No " + className + " object with id \"" + objectId + "\"."));
		}
	}
}
