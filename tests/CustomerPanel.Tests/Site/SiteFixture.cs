using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CustomerPanel.Tests.Site
{
    /// <summary>
    /// Runs the built site under xsp4 (tools/xsp) with the stand-ins, from a copy of the site root whose Flavour.config
    /// sets the ERP flavour, on a free port of 127.0.0.1, with its own mail server (python3's smtpd, on a free port that
    /// the copy's seed names) and its own search index service (stubs/IndexService, on a free port that the copy's
    /// Web.config names); stopped and deleted after the run.
    /// </summary>
    public abstract class SiteFixture : IDisposable
    {
        private readonly Process _xsp;
        private readonly Process _smtp;
        private readonly Process _index;
        private readonly StringBuilder _mails = new StringBuilder();
        private readonly string _root;

        protected SiteFixture(int applicationId)
        {
            var repository = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repository, "CustomerPanel.sln")))
                repository = Path.GetDirectoryName(repository.TrimEnd(Path.DirectorySeparatorChar));
            var xspFolder = Path.Combine(repository, "tools", "xsp", "out");
            lock (typeof(SiteFixture))
                Run("bash", $"\"{Path.Combine(repository, "tools", "xsp", "build.sh")}\" \"{xspFolder}\"");

            _root = Path.Combine(Path.GetTempPath(), "customerpanel-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(repository, "CustomerPanel"), _root);
            // The users' address of the panel (the host of mailed links) is another name of the site's address.
            var port = FreePort();
            File.WriteAllText(Path.Combine(_root, "Flavour.config"),
                $"<appSettings><add key=\"ApplicationId\" value=\"{applicationId}\" /><add key=\"ApplicationUrl\" value=\"http://localhost:{port}/\" /></appSettings>");

            var smtpPort = FreePort();
            var seed = Path.Combine(_root, "bin", "seed.json");
            var data = JObject.Parse(Regex.Replace(File.ReadAllText(seed), "\"PortSMTP\": \"\\d+\"", $"\"PortSMTP\": \"{smtpPort}\""));
            // ERP rows of the tests: a cart of OTHER (header 50, item 50) and DEMO's attachment with a two-letter extension.
            ((JArray)data["carts"]).Add(JObject.Parse("{\"HeaderId\":50,\"CustomerId\":2,\"ContactId\":1,\"CustomerGroupId\":1,\"CartId\":1,\"WarehouseId\":1}"));
            ((JArray)data["cartItems"]).Add(JObject.Parse("{\"ItemId\":50,\"CustomerId\":2,\"ContactId\":1,\"CustomerGroupId\":1,\"CartId\":1,\"ArticleId\":1,\"UnitNo\":0,\"Quantity\":1,\"Price\":249.0,\"WarehouseId\":1}"));
            ((JArray)data["binaryData"]).Add(JObject.Parse("{\"Id\":50,\"Extension\":\"md\",\"LastMod\":\"2026-11-04T08:00:00\",\"Data\":\"IyBDZW5uaWsK\"}"));
            ((JArray)data["attachments"]).Add(JObject.Parse("{\"CustomerId\":1,\"BinaryDataId\":50,\"Name\":\"Cennik\",\"FileName\":\"cennik.md\"}"));
            File.WriteAllText(seed, data.ToString());
            _smtp = Process.Start(new ProcessStartInfo("python3", $"-u -m smtpd -n -c DebuggingServer 127.0.0.1:{smtpPort}")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            });
            _smtp.OutputDataReceived += (sender, e) => { lock (_mails) _mails.AppendLine(e.Data); };
            _smtp.BeginOutputReadLine();
            _smtp.BeginErrorReadLine();

            var indexPort = FreePort();
            var webConfig = Path.Combine(_root, "Web.config");
            File.WriteAllText(webConfig, File.ReadAllText(webConfig).Replace("net.tcp://127.0.0.1:8733/", $"net.tcp://127.0.0.1:{indexPort}/"));
            _index = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(repository, "stubs", "IndexService", "bin", "IndexService.exe")}\" {indexPort} \"{seed}\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true
            });
            Assert.Equal("ready", _index.StandardOutput.ReadLine());

            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(xspFolder, "xsp4.exe")}\" --root \"{_root}\" --port {port} --address 127.0.0.1 --nonstop")
            {
                WorkingDirectory = _root, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true
            };
            start.EnvironmentVariables["MONO_PATH"] = xspFolder;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            _xsp = Process.Start(start);
            BaseAddress = new Uri($"http://127.0.0.1:{port}/");

            // The first request starts the application and compiles the views.
            for (var tries = 0; ; tries++)
            {
                try
                {
                    using (var client = new HttpClient { BaseAddress = BaseAddress, Timeout = TimeSpan.FromSeconds(120) })
                        if (client.GetAsync("Languages/GetActive").Result.IsSuccessStatusCode)
                            break;
                }
                catch (AggregateException) when (tries < 60)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        public Uri BaseAddress { get; }

        /// <summary>A client with its own cookies, as one browser.</summary>
        public HttpClient NewClient()
        {
            return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
            {
                BaseAddress = BaseAddress, Timeout = TimeSpan.FromSeconds(120)
            };
        }

        /// <summary>Everything the mail server has printed: the received messages.</summary>
        public string Mails
        {
            get { lock (_mails) return _mails.ToString(); }
        }

        /// <summary>The body of the last message the mail server received for the address (decoded), or null.</summary>
        public string MailTo(string address)
        {
            var message = Mails.Split(new[] { "---------- MESSAGE FOLLOWS ----------" }, StringSplitOptions.None)
                .LastOrDefault(m => m.Contains(address));
            if (message == null)
                return null;
            var body = message.Substring(message.IndexOf("b''", StringComparison.Ordinal));
            var lines = Regex.Matches(body, "^b'(.*)'$", RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value);
            return message.Contains("Content-Transfer-Encoding: base64")
                ? Encoding.UTF8.GetString(Convert.FromBase64String(string.Concat(lines)))
                : string.Join("\n", lines);
        }

        /// <summary>Signs the client in as the contact (Altum: in company group 1); the answer's status.</summary>
        public async Task<HttpStatusCode> SignIn(HttpClient client, string customer, string user, string password)
        {
            var body = $"{{\"CustomerName\":\"{customer}\",\"UserName\":\"{user}\",\"Password\":\"{password}\",\"CompanyGroupId\":\"1\"}}";
            var response = await client.PostAsync("Account/Login", new StringContent(body, Encoding.UTF8, "application/json"));
            return response.StatusCode;
        }

        /// <summary>A client signed in as JAN of DEMO, with the anti-forgery header (and cookie) set unless told not to.</summary>
        public async Task<HttpClient> SignedInClient(bool antiForgeryHeader = true)
        {
            var client = NewClient();
            Assert.Equal(HttpStatusCode.OK, await SignIn(client, "DEMO", "JAN", "Panel123"));
            if (!antiForgeryHeader)
                return client;
            var token = (await client.GetStringAsync("Account/AntiForgeryTokenForAjaxGet")).Trim('"');
            client.DefaultRequestHeaders.Add("__RequestVerificationToken", token);
            return client;
        }

        public void Dispose()
        {
            foreach (var process in new[] { _xsp, _smtp, _index })
            {
                if (!process.HasExited)
                    process.Kill();
                process.WaitForExit();
            }
            Directory.Delete(_root, true);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from).Where(f => Path.GetFileName(f) != "Flavour.config"))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var folder in Directory.GetDirectories(from).Where(d => !new[] { "obj", "App_Data" }.Contains(Path.GetFileName(d))))
                Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
        }

        private static void Run(string file, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
    }

    public class XlSiteFixture : SiteFixture
    {
        public XlSiteFixture() : base(0) { }
    }

    public class AltumSiteFixture : SiteFixture
    {
        public AltumSiteFixture() : base(1) { }
    }

    [CollectionDefinition("XL site")]
    public class XlSiteCollection : ICollectionFixture<XlSiteFixture> { }

    [CollectionDefinition("Altum site")]
    public class AltumSiteCollection : ICollectionFixture<AltumSiteFixture> { }
}
