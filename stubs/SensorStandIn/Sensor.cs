/*
 * Stand-in for the sensor, on one loopback port: the websocket session at /websocket (subprotocol
 * "BWS"), the HTTP uploads of firmware and web interface, the roles that connections hold, and
 * the UDP stream that TriggerFire sends. It prints a line for each request and its answer.
 */
namespace SensorStandIn
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using Newtonsoft.Json.Linq;
    using WebSocketSharp.Server;

    public class Sensor : IDisposable
    {
        private readonly HttpServer _server;
        private readonly Dictionary<string, SensorSession> _roles = new Dictionary<string, SensorSession>();
        private readonly UdpSender _udpSender = new UdpSender();
        private SensorSession _triggeredBy;
        private CancellationTokenSource _trigger = new CancellationTokenSource();
        private int _lastSessionId;

        public Sensor(int port, string stateFile = null)
        {
            State = new SensorState(stateFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sensor.json"));
            _server = new HttpServer(IPAddress.Loopback, port);
            _server.AddWebSocketService<SensorSession>("/websocket", session => session.Sensor = this);
            _server.OnPost += OnPost;
        }

        /// <summary>
        /// The value of the field SetIgnoreParamLayoutVersion that /index.htm took last.
        /// </summary>
        public string IgnoreParamLayoutVersion { get; private set; }

        public string FirmwareFileName { get; private set; }

        public int FirmwareLength { get; private set; }

        public string WebInterfaceFileName { get; private set; }

        public int WebInterfaceLength { get; private set; }

        internal SensorState State { get; }

        public void Start() => _server.Start();

        public void Dispose()
        {
            _trigger.Cancel();
            _server.Stop();
        }

        internal uint NewSessionId() => (uint)Interlocked.Increment(ref _lastSessionId);

        internal static void Log(string line)
        {
            Console.WriteLine(line);
        }

        internal void TakeRole(SensorSession session, JObject data)
        {
            var role = (string)data?["role"];
            if (!State.PasswordMatches(role, (string)data?["password"]))
            {
                throw new SensorError(role, "PasswordWrong");
            }

            lock (_roles)
            {
                SensorSession holder;
                if (_roles.TryGetValue(role, out holder) && holder != session)
                {
                    throw new SensorError("myRole", "RoleTaken", new JObject(new JProperty("takenBy", holder.Address)));
                }

                _roles[role] = session;
            }
        }

        internal bool Holds(SensorSession session, string role)
        {
            lock (_roles)
            {
                SensorSession holder;
                return _roles.TryGetValue(role, out holder) && holder == session;
            }
        }

        /// <summary>
        /// Frees the roles of a connection that disconnects or closes, and stops the UDP stream
        /// that it started.
        /// </summary>
        internal void Release(SensorSession session)
        {
            lock (_roles)
            {
                foreach (var role in _roles.Where(r => r.Value == session).Select(r => r.Key).ToList())
                {
                    _roles.Remove(role);
                }

                if (_triggeredBy == session)
                {
                    _trigger.Cancel();
                }
            }
        }

        /// <summary>
        /// A new TriggerFire ends the stream of the one before.
        /// </summary>
        internal void Fire(SensorSession session, int count)
        {
            lock (_roles)
            {
                _trigger.Cancel();
                _trigger = new CancellationTokenSource();
                _triggeredBy = session;
                _udpSender.Start(State, count, _trigger.Token);
            }
        }

        private void OnPost(object sender, HttpRequestEventArgs e)
        {
            var parts = ReadParts(e.Request.ContentType, e.Request.InputStream);
            var status = 200;
            var answer = "OK";
            switch (e.Request.Url.AbsolutePath)
            {
                case "/index.htm":
                    IgnoreParamLayoutVersion = parts.ContainsKey("SetIgnoreParamLayoutVersion")
                        ? parts["SetIgnoreParamLayoutVersion"].ReadAsStringAsync().Result
                        : null;
                    answer = "SetIgnoreParamLayoutVersion=" + IgnoreParamLayoutVersion;
                    break;
                case "/CheckUploadResult.cgi":
                    FirmwareFileName = FileName(parts, "FirmwareUpdatePackage");
                    FirmwareLength = Length(parts, "FirmwareUpdatePackage");
                    answer = FirmwareLength > 0 ? "Upload successful" : "Error: empty firmware package";
                    break;
                case "/StartApplication.cgi":
                    break;
                case "/sos/index.htm":
                    WebInterfaceFileName = FileName(parts, "frontendFile");
                    WebInterfaceLength = Length(parts, "frontendFile");
                    if (WebInterfaceLength == 0)
                    {
                        status = 400;
                        answer = "Error: empty web interface file";
                    }

                    break;
                default:
                    status = 404;
                    answer = "Not found";
                    break;
            }

            Log("POST " + e.Request.Url.AbsolutePath + " (" + string.Join(", ", parts.Keys.Select(k => k + ": " + FileName(parts, k) + " " + Length(parts, k) + " bytes")) + ") -> " + status + " " + answer);
            var body = Encoding.UTF8.GetBytes(answer);
            e.Response.StatusCode = status;
            e.Response.ContentType = "text/plain";
            e.Response.ContentLength64 = body.Length;
            e.Response.OutputStream.Write(body, 0, body.Length);
        }

        private static Dictionary<string, HttpContent> ReadParts(string contentType, Stream body)
        {
            var parts = new Dictionary<string, HttpContent>();
            if (contentType == null || !contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
            {
                return parts;
            }

            var content = new StreamContent(body);
            content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            foreach (var part in content.ReadAsMultipartAsync().Result.Contents)
            {
                parts[part.Headers.ContentDisposition.Name.Trim('"')] = part;
            }

            return parts;
        }

        private static string FileName(Dictionary<string, HttpContent> parts, string name) =>
            parts.ContainsKey(name) ? parts[name].Headers.ContentDisposition.FileName?.Trim('"') : null;

        private static int Length(Dictionary<string, HttpContent> parts, string name) =>
            parts.ContainsKey(name) ? parts[name].ReadAsByteArrayAsync().Result.Length : 0;
    }
}
