// The game server's stand-in: HTTP on 127.0.0.1 (HttpListener). REST under /api, the AMF gateway at /amf/gateway.php,
// blank images under /amf/resources/ and /avatars/, stats under /stats/, the Open Graph posts under /og/ (where the
// setting WWW_REDIRECT sends them). The answers come from ServerGame (the state and the rules).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using Amf;

public class GameServer
{
	public const string ApiSecret = "c4rd5h0w";

	HttpListener listener;
	Thread loop;
	public ServerGame Game { get; private set; }
	public int Port { get; private set; }
	public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
	public string GatewayUrl { get { return BaseUrl + "/amf/gateway.php"; } }

	// port 0 takes a free port; dataFile null reads data.json beside the assembly
	public GameServer(int port, string dataFile = null)
	{
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = port;
		Game = new ServerGame(dataFile ?? Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "data.json"), this);
	}

	public void Start()
	{
		// localhost too (the game's default base URL names it), when this machine lets it be bound; a port just
		// closed (a restart) may take a moment to be free again
		for (int attempt = 0; listener == null; attempt++)
		{
			try { Listen(BaseUrl + "/", "http://localhost:" + Port + "/"); }
			catch (Exception)
			{
				try { Listen(BaseUrl + "/"); }
				catch (HttpListenerException) when (attempt < 50) { Thread.Sleep(100); }
			}
		}
		HttpListener accepting = listener;
		loop = new Thread(() =>
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = accepting.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		});
		loop.IsBackground = true;
		loop.Start();
	}

	void Listen(params string[] prefixes)
	{
		HttpListener candidate = new HttpListener();
		foreach (string prefix in prefixes)
			candidate.Prefixes.Add(prefix);
		try { candidate.Start(); }
		catch (Exception) { candidate.Close(); throw; }
		listener = candidate;
	}

	public void Stop()
	{
		if (listener == null)
			return;
		listener.Close();
		loop.Join(2000);
		listener = null;
	}

	// -------------------------------------------------------------------------
	void Handle(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		int status = 200;
		byte[] body = new byte[0];
		string type = "text/plain";
		try
		{
			string path = context.Request.Url.AbsolutePath;
			byte[] input;
			using (MemoryStream buffer = new MemoryStream())
			{
				context.Request.InputStream.CopyTo(buffer);
				input = buffer.ToArray();
			}
			if (path == "/amf/gateway.php")
			{
				if (context.Request.HttpMethod != "POST")
					throw new Refused(405, "the gateway takes POST");
				body = Amf(input);
				type = "application/x-amf";
			}
			else if (path.StartsWith("/api/"))
			{
				body = Encoding.UTF8.GetBytes(Rest(path.Substring(5).Split('/'), Encoding.UTF8.GetString(input), out type));
			}
			else if (path.StartsWith("/amf/resources/") || path.StartsWith("/avatars/"))
			{
				body = Placeholder;
				type = "image/png";
			}
			else if (path.StartsWith("/stats/") || path.StartsWith("/og/"))
				Console.WriteLine("[Server] " + path + " " + WebUtility.UrlDecode(Encoding.UTF8.GetString(input)));
			else
				throw new Refused(404, "no such path: " + path);
		}
		catch (Refused e)
		{
			status = e.Status;
			body = Encoding.UTF8.GetBytes(e.Message);
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("[Server] " + context.Request.Url + ": " + e);
			status = 500;
			body = Encoding.UTF8.GetBytes(e.Message);
		}
		try
		{
			response.StatusCode = status;
			response.ContentType = type;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}
		catch (Exception) {}
	}

	// An AMF0 envelope in (the "data" header names the user, one body "Service.method" with the arguments),
	// one AMF3 body out: version 3, no headers.
	byte[] Amf(byte[] input)
	{
		AmfParser parser = new AmfParser(new MemoryStream(input));
		AmfBody call;
		Amf3Object user = null;
		try
		{
			parser.ReadInt16();
			int headers = parser.ReadInt16();
			for (int i = 0; i < headers; i++)
			{
				AmfHeader header = AmfHeader.Read(parser);
				if (header.Name == "data")
					user = header.Value as Amf3Object;
			}
			if (parser.ReadInt16() < 1)
				throw new Refused(400, "no AMF body");
			call = AmfBody.Read(parser);
		}
		catch (Exception e) when (!(e is Refused))
		{
			throw new Refused(400, "bad AMF packet: " + e.Message);
		}
		if (user == null || !(user["userId"] is string))
			throw new Refused(400, "no user in the AMF data header");
		Amf3Array args = call.Content as Amf3Array ?? new Amf3Array();
		object result = Game.Call(call.Target, (string)user["userId"], user["userType"] as string, args.DenseArray);

		MemoryStream output = new MemoryStream();
		AmfWriter writer = new AmfWriter(output);
		writer.WriteInt16(3);
		writer.WriteInt16(0);
		writer.WriteInt16(1);
		writer.Write(new AmfBody { Target = (call.Response ?? "") + "/onResult", Response = "null", Content = result });
		return output.ToArray();
	}

	// /api/{method}/{key}/{value}/... and, for the payment checks, a urlencoded form
	string Rest(string[] parts, string form, out string type)
	{
		Dictionary<string, string> args = new Dictionary<string, string>();
		for (int i = 1; i + 1 < parts.Length; i += 2)
			args[parts[i]] = Uri.UnescapeDataString(parts[i + 1]);
		foreach (string pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] kv = pair.Split('=', 2);
			args[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
		}
		type = "application/json";
		switch (parts[0])
		{
			case "initMobi":
				Check(args, "device_id");
				return JsonSerializer.Serialize(Game.RestInit(args["device_id"], "mobi"));
			case "init":
				Check(args, "uid", "token");
				return JsonSerializer.Serialize(Game.RestInit(args["uid"], "fb"));
			case "mobileFbMerge":
				Check(args, "uid", "token");
				Game.Merge(Arg(args, "device_id"), args["uid"]);
				return "{\"userData\": true}";
			case "verifyAndroidMobilePayments":
			case "verifyAndroidPayments":
				bool guest = parts[0] == "verifyAndroidMobilePayments";
				if (guest)
					Check(args, "device_id");
				else
					Check(args, "uid", "token");
				int cash = Game.Pay(guest ? args["device_id"] : args["uid"], guest ? "mobi" : "fb", Arg(args, "order_id"), Arg(args, "package_id"));
				type = "text/xml";
				return "<?xml version=\"1.0\" encoding=\"utf-8\"?><xml><status>ok</status><cash>" + cash + "</cash></xml>";
		}
		throw new Refused(404, "no such REST method: " + parts[0]);
	}

	static string Arg(Dictionary<string, string> args, string key)
	{
		string value;
		return args.TryGetValue(key, out value) ? value : null;
	}

	// hash = md5 of the named fields' values, then the secret
	static void Check(Dictionary<string, string> args, params string[] keys)
	{
		string text = "";
		foreach (string key in keys)
		{
			if (Arg(args, key) == null)
				throw new Refused(400, "missing " + key);
			text += args[key];
		}
		if (Arg(args, "hash") != Md5(text + ApiSecret))
			throw new Refused(403, "bad hash");
	}

	public static string Md5(string text)
	{
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}

	// -------------------------------------------------------------------------
	// A blank 64x64 PNG (the engine stand-in's): every image the game downloads (backgrounds, story pictures, avatars).
	static readonly byte[] Placeholder = new UnityEngine.Texture2D(64, 64).EncodeToPNG();
}

// An answer the game treats as a failure: an HTTP error status.
public class Refused : Exception
{
	public int Status;
	public Refused(int status, string message) : base(message) { Status = status; }
}
