// This is the stand-in for the game's servers (log server, country lookup, cross-promotion), not the real service.
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

namespace StubServer;

public sealed class Server : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly List<JsonObject> received = new List<JsonObject>();
    private readonly object gate = new object();
    private static readonly byte[] Png = MakePng(4, 2);

    public Server(int port) => listener.Prefixes.Add($"http://127.0.0.1:{port}/");

    public void Start()
    {
        listener.Start();
        Task.Run(Loop);
    }

    public void Dispose()
    {
        if (listener.IsListening)
            listener.Stop();
        listener.Close();
    }

    private async Task Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                if (!listener.IsListening)
                    return;
                continue;
            }
            try
            {
                Handle(context);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
                try { Reply(context.Response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch { }
            }
        }
    }

    private void Handle(HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        string path = request.Url.AbsolutePath;
        string method = request.HttpMethod;
        string bodyText = "";
        if (request.HasEntityBody)
        {
            using var reader = new StreamReader(request.InputStream, request.ContentEncoding);
            bodyText = reader.ReadToEnd();
        }

        bool isPost = method == "POST";
        var form = isPost ? HttpUtility.ParseQueryString(bodyText) : null;
        bool isLog = isPost && (path == "/log_ng/" || path == "/log_ng/payment");

        // Parse reqData for log posts; a missing or invalid value leaves it null.
        JsonNode reqData = null;
        if (isLog && form["reqData"] != null)
        {
            try { reqData = JsonNode.Parse(form["reqData"]); } catch (JsonException) { }
        }

        JsonNode recordedBody = null;
        if (isLog)
            recordedBody = reqData?.DeepClone();
        else if (isPost)
        {
            var fields = new JsonObject();
            foreach (string key in form.AllKeys)
                if (key != null)
                    fields[key] = form[key];
            recordedBody = fields;
        }

        Console.WriteLine(isLog ? $"{method} {path} {reqData?.ToJsonString() ?? "(bad reqData)"}" : $"{method} {path}");

        if (path == "/received" && method == "DELETE")
        {
            lock (gate) received.Clear();
            ReplyJson(response, 200, "[]");
            return;
        }

        lock (gate) received.Add(new JsonObject { ["path"] = path, ["method"] = method, ["body"] = recordedBody });

        if (isLog)
        {
            if (reqData == null)
                ReplyJson(response, 400, "{\"error\":\"reqData missing or not JSON\"}");
            else
                ReplyJson(response, 200, "{\"result\":0}");
        }
        else if (path == "/json/" && method == "GET")
        {
            string country = Environment.GetEnvironmentVariable("STUB_COUNTRY");
            var body = new JsonObject { ["status"] = "success", ["countryCode"] = string.IsNullOrEmpty(country) ? "KR" : country };
            ReplyJson(response, 200, body.ToJsonString());
        }
        else if (path == "/ff_xpm/get_xpm_info" && isPost)
        {
            if (string.IsNullOrEmpty(form["app_key"]))
                ReplyJson(response, 400, "{\"error\":\"app_key missing\"}");
            else
                ReplyJson(response, 200, XpmInfo(request.Url.Authority));
        }
        else if (path.StartsWith("/ff_xpm/images/") && method == "GET" && path.EndsWith(".png") && path.Length > "/ff_xpm/images/.png".Length)
        {
            Reply(response, 200, "image/png", Png);
        }
        else if (path == "/received" && method == "GET")
        {
            string json;
            lock (gate) json = new JsonArray(received.Select(r => (JsonNode)r.DeepClone()).ToArray()).ToJsonString();
            ReplyJson(response, 200, json);
        }
        else
        {
            Reply(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }
    }

    private static string XpmInfo(string host)
    {
        string version = Environment.GetEnvironmentVariable("STUB_XPM_VERSION");
        int n = int.TryParse(version, out int parsed) ? parsed : 1;
        var body = new JsonObject
        {
            ["show_on"] = Environment.GetEnvironmentVariable("STUB_XPM_OFF") == "1" ? 0 : 1,
            ["data_version"] = new JsonObject { ["table_version"] = n },
            ["xpm_url"] = $"http://{host}/xpm/go?app=promo",
            ["xpm_image_info"] = new JsonObject
            {
                ["app_id"] = 1,
                ["url"] = $"http://{host}/ff_xpm/images/",
                ["icon_name"] = $"icon_{n}.png",
                ["front_popup_name"] = $"popup_{n}.png",
                ["banner_name"] = $"banner_{n}.png",
            },
        };
        return body.ToJsonString();
    }

    private static void ReplyJson(HttpListenerResponse response, int status, string json) =>
        Reply(response, status, "application/json", Encoding.UTF8.GetBytes(json));

    private static void Reply(HttpListenerResponse response, int status, string contentType, byte[] body)
    {
        response.StatusCode = status;
        response.ContentType = contentType;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }

    // Builds an RGB PNG of the given size: signature, IHDR, one zlib IDAT, IEND.
    private static byte[] MakePng(int width, int height)
    {
        var raw = new MemoryStream();
        for (int y = 0; y < height; y++)
        {
            raw.WriteByte(0); // filter type: none
            for (int x = 0; x < width; x++)
            {
                raw.WriteByte((byte)(x * 60));
                raw.WriteByte((byte)(y * 120));
                raw.WriteByte(200);
            }
        }
        var compressed = new MemoryStream();
        using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            raw.WriteTo(zlib);

        var ihdr = new byte[13];
        WriteInt(ihdr, 0, width);
        WriteInt(ihdr, 4, height);
        ihdr[8] = 8; // bit depth
        ihdr[9] = 2; // color type: RGB

        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        WriteChunk(png, "IHDR", ihdr);
        WriteChunk(png, "IDAT", compressed.ToArray());
        WriteChunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    private static void WriteChunk(Stream output, string type, byte[] data)
    {
        var header = new byte[8];
        WriteInt(header, 0, data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, header, 4);
        var crcInput = header.Skip(4).Concat(data).ToArray();
        var crc = new byte[4];
        WriteInt(crc, 0, (int)Crc32(crcInput));
        output.Write(header);
        output.Write(data);
        output.Write(crc);
    }

    private static void WriteInt(byte[] buffer, int offset, int value)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }

    private static uint Crc32(byte[] data)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in data)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        return ~crc;
    }
}
