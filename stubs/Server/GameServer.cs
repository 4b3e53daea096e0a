// Stands in for the school's game server, which can't be had here: a plain HTTP server on
// 127.0.0.1 that answers the app's requests from data/server.json and serves the files of data/res.
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;

namespace StickmenServer
{
    public sealed class GameServer : IDisposable
    {
        private static readonly JsonSerializerOptions s_JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        private readonly HttpListener m_Listener = new HttpListener();
        private readonly string m_ResDir;
        private readonly ServerData m_Data;
        private readonly List<Barrage> m_Barrages = new List<Barrage>();
        private readonly object m_Lock = new object();

        public string BaseUrl { get; }

        private GameServer(int port)
        {
            string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
            m_ResDir = Path.GetFullPath(Path.Combine(dataDir, "res"));
            m_Data = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(Path.Combine(dataDir, "server.json")), s_JsonOptions);
            BaseUrl = "http://127.0.0.1:" + port + "/";
            m_Listener.Prefixes.Add(BaseUrl);
            m_Listener.Start();
            Task.Run(AcceptLoop);
        }

        /// <summary>A new server with fresh state on a free loopback port, already listening.</summary>
        public static GameServer StartInProcess()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new GameServer(port);
        }

        public static GameServer Start(int port)
        {
            return new GameServer(port);
        }

        public void Dispose()
        {
            m_Listener.Close();
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_Listener.GetContextAsync();
                }
                catch (Exception) when (!m_Listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string path = Uri.UnescapeDataString(request.Url.AbsolutePath.TrimStart('/'));
                NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query);
                NameValueCollection form = ReadForm(request);
                Console.WriteLine(request.HttpMethod + " /" + path + request.Url.Query);

                if (path.StartsWith("res/"))
                {
                    SendFile(response, path.Substring(4));
                    return;
                }
                object answer;
                switch (request.HttpMethod + " " + path)
                {
                    case "POST login": answer = Login(form["user_name"], form["password"]); break;
                    case "POST register": answer = Register(form["user_name"], form["password"], form["school"]); break;
                    case "POST barrage": answer = AddBarrage(form["id"], form["text"]); break;
                    case "GET school_list": answer = new { Code = 1, Schools = m_Data.Schools.Select(s => s.Name).ToArray() }; break;
                    case "GET school_info": answer = SchoolInfo(m_Data.Schools.FirstOrDefault(s => s.Name == query["school"])); break;
                    case "GET scan_info": answer = ScanInfo(FindSchool(query["school_id"])); break;
                    case "GET achievement_config": answer = Achievements(FindSchool(query["school_id"])); break;
                    case "GET ios_check": answer = new { Url = m_Data.IosCheckUrl }; break;
                    default: answer = null; break;
                }
                if (answer == null)
                {
                    response.StatusCode = 404;
                    response.Close();
                    return;
                }
                response.ContentType = "application/json; charset=utf-8";
                byte[] body = JsonSerializer.SerializeToUtf8Bytes(answer, s_JsonOptions);
                response.Close(body, false);
            }
            catch (Exception e)
            {
                Console.WriteLine("request failed: " + e.Message);
                response.Abort();
            }
        }

        /// <summary>The fields of a url-encoded form body, as WWWForm posts them; empty otherwise.</summary>
        private static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            if (!request.HasEntityBody)
            {
                return new NameValueCollection();
            }
            using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
            return HttpUtility.ParseQueryString(reader.ReadToEnd());
        }

        private object Login(string userName, string password)
        {
            User user;
            lock (m_Lock)
            {
                user = m_Data.Users.FirstOrDefault(u => u.UserName == userName && u.Password == password);
            }
            if (user == null)
            {
                return new { Code = 0 };
            }
            School school = m_Data.Schools.FirstOrDefault(s => s.Name == user.School);
            return new
            {
                Code = 1,
                SchoolId = school == null ? 0 : school.Id,
                School = user.School,
                IsStudent = user.IsStudent,
                IsTeacher = user.IsTeacher,
                OtherPermission = user.OtherPermission,
            };
        }

        /// <summary>A new user becomes a student of the chosen school.</summary>
        private object Register(string userName, string password, string schoolName)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password) ||
                !m_Data.Schools.Any(s => s.Name == schoolName))
            {
                return new { Code = 0 };
            }
            lock (m_Lock)
            {
                if (m_Data.Users.Any(u => u.UserName == userName))
                {
                    return new { Code = 0 };
                }
                m_Data.Users.Add(new User { UserName = userName, Password = password, School = schoolName, IsStudent = true });
            }
            return new { Code = 1 };
        }

        private object AddBarrage(string id, string text)
        {
            if (string.IsNullOrEmpty(text) || !int.TryParse(id, out int itemId) ||
                !m_Data.Schools.Any(s => s.ScanItems.Any(i => i.Id == itemId)))
            {
                return new { Code = 0 };
            }
            lock (m_Lock)
            {
                m_Barrages.Add(new Barrage(itemId, text));
            }
            return new { Code = 1 };
        }

        private static object SchoolInfo(School school)
        {
            if (school == null)
            {
                return null;
            }
            return new { school.Name, school.Splash, school.DatFile, school.XmlFile, school.Logo };
        }

        private static object ScanInfo(School school)
        {
            return school == null ? null : new { Array = school.ScanItems };
        }

        private static object Achievements(School school)
        {
            return school == null ? null : new { Array = school.Achievements };
        }

        private School FindSchool(string id)
        {
            return m_Data.Schools.FirstOrDefault(s => s.Id.ToString() == id);
        }

        private void SendFile(HttpListenerResponse response, string name)
        {
            string file = Path.GetFullPath(Path.Combine(m_ResDir, name));
            if (!file.StartsWith(m_ResDir + Path.DirectorySeparatorChar) || !File.Exists(file))
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }
            switch (Path.GetExtension(file))
            {
                case ".png": response.ContentType = "image/png"; break;
                case ".mp4": response.ContentType = "video/mp4"; break;
                case ".xml": response.ContentType = "text/xml"; break;
                default: response.ContentType = "application/octet-stream"; break;
            }
            response.Close(File.ReadAllBytes(file), false);
        }

        private class ServerData
        {
            public string IosCheckUrl { get; set; }
            public List<User> Users { get; set; }
            public List<School> Schools { get; set; }
        }

        private class User
        {
            public string UserName { get; set; }
            public string Password { get; set; }
            public string School { get; set; }
            public bool IsStudent { get; set; }
            public bool IsTeacher { get; set; }
            public bool OtherPermission { get; set; }
        }

        private class School
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Splash { get; set; }
            public string Logo { get; set; }
            public string DatFile { get; set; }
            public string XmlFile { get; set; }
            public string[] Achievements { get; set; }
            public ScanItem[] ScanItems { get; set; }
        }

        private class ScanItem
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string VideoFile { get; set; }
            public string ArName { get; set; }
            public string Thumb { get; set; }
            public string ScanThumb { get; set; }
            public string VideoColor { get; set; }
            public bool VideoColorOpen { get; set; }
            public int PlayingModel { get; set; }
            public int PlayingStyle { get; set; }
            public bool BulletShow { get; set; }
        }

        private sealed record Barrage(int Id, string Text);
    }
}
