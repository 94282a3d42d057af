using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace PeldaRix.Tests
{
    /// <summary>
    /// A program of this repository run as its README runs it (the server replacement, or the app through the example
    /// start), with its output collected line by line.
    /// </summary>
    public class Program : IDisposable
    {
        private static readonly string Root = FindRoot();
        private static readonly string Configuration = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent.Name;
        private readonly Process _process;
        private readonly List<string> _lines = new List<string>();
        private int _mark;

        public Program(string project, string assembly, IDictionary<string, string> env, params string[] args)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = Root
            };
            info.ArgumentList.Add(Path.Combine(Root, project, "bin", Configuration, "net10.0", assembly + ".dll"));
            foreach (string a in args) info.ArgumentList.Add(a);
            foreach (var e in env) info.Environment[e.Key] = e.Value;
            _process = Process.Start(info);
            _process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_lines) { _lines.Add(e.Data); Monitor.PulseAll(_lines); } };
            _process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (_lines) _lines.Add("stderr: " + e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        public string Output
        {
            get { lock (_lines) return string.Join("\n", _lines); }
        }

        /// <summary>
        /// Waits for a line matching the pattern, among the lines written since the last command; returns its match.
        /// </summary>
        public Match WaitFor(string pattern, int seconds = 30)
        {
            var regex = new Regex(pattern);
            DateTime end = DateTime.Now.AddSeconds(seconds);
            lock (_lines)
            {
                for (int i = _mark; ; i++)
                {
                    while (i >= _lines.Count)
                    {
                        if (DateTime.Now > end || _process.HasExited && i >= _lines.Count)
                            throw new TimeoutException("No line matches " + pattern + ". Output:\n" + string.Join("\n", _lines.Skip(Math.Max(0, _lines.Count - 80))));
                        Monitor.Wait(_lines, 200);
                    }
                    Match m = regex.Match(_lines[i]);
                    if (m.Success)
                    {
                        _mark = i + 1;
                        return m;
                    }
                }
            }
        }

        public void Send(string command)
        {
            lock (_lines) _mark = _lines.Count;
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.Flush();
        }

        public void Dispose()
        {
            try { if (!_process.HasExited) _process.Kill(true); } catch (InvalidOperationException) { }
            _process.Dispose();
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "PeldaRix.sln"))) dir = dir.Parent;
            return dir.FullName;
        }
    }

    /// <summary>
    /// The server replacement on a free loopback port, as the README starts it.
    /// </summary>
    public class Server : Program
    {
        public Server(int port, IDictionary<string, string> settings = null)
            : base("stubs/Server", "PeldaRix.Server", new Dictionary<string, string>(settings ?? new Dictionary<string, string>()) { ["PELDARIX_API_URL"] = "http://127.0.0.1:" + port + "/" })
        {
            Url = "http://127.0.0.1:" + port + "/";
            WaitFor("Now listening on");
        }

        public Server(IDictionary<string, string> settings = null) : this(FreePort(), settings)
        {
        }

        public string Url { get; }

        /// <summary>
        /// The last SMS code sent to the phone, as printed on the server's console.
        /// </summary>
        public string SmsCode(string phone)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (true)
            {
                var code = Regex.Matches(Output, "SMS to " + Regex.Escape(phone) + ".* (\\d+)$", RegexOptions.Multiline).LastOrDefault();
                if (code != null) return code.Groups[1].Value;
                if (DateTime.Now > end) throw new TimeoutException("No SMS to " + phone + ":\n" + Output);
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// The app started as a driver starts it (the example: SplashScreenActivity, then MainActivity) against a server,
    /// used through its text screen as a person would: commands typed, screens and alerts read.
    /// </summary>
    public class App : Program
    {
        public App(string apiUrl, string dataFolder, IDictionary<string, string> settings = null, params string[] extras)
            : base("example", "example", Settings(apiUrl, dataFolder, settings), extras)
        {
        }

        /// <summary>
        /// The last screen printed.
        /// </summary>
        public string Screen { get; private set; }

        private static IDictionary<string, string> Settings(string apiUrl, string dataFolder, IDictionary<string, string> settings)
        {
            var all = new Dictionary<string, string> { ["PELDARIX_API_URL"] = apiUrl, ["PELDARIX_DATA"] = dataFolder };
            foreach (var s in settings ?? new Dictionary<string, string>()) all[s.Key] = s.Value;
            return all;
        }

        /// <summary>
        /// Waits for the page to be shown and returns its screen; a screen that has a text must show it.
        /// </summary>
        public string Page(string pageType, string text = null, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                WaitFor("^=== " + pageType + ":", (int)Math.Max(1, (end - DateTime.Now).TotalSeconds));
                var screen = new List<string>();
                for (Match line = WaitFor(".*"); line.Value != "==="; line = WaitFor(".*")) screen.Add(line.Value);
                Screen = string.Join("\n", screen);
                if (text == null || Screen.Contains(text)) return Screen;
            }
        }

        /// <summary>
        /// Waits for an alert whose text holds the given words and answers it.
        /// </summary>
        public string Alert(string text, string answer, int seconds = 30)
        {
            string alert = WaitFor("^!!! ALERT .*" + Regex.Escape(text), seconds).Value;
            Send("answer " + answer);
            return alert;
        }

        /// <summary>
        /// The number of the element of the last screen whose line holds the text (the n-th such line).
        /// </summary>
        public int Element(string text, int nth = 1)
        {
            var numbers = Screen.Split('\n').Where(l => l.Contains(text)).Select(l => Regex.Match(l, @"^\[(\d+)\]")).Where(m => m.Success).ToList();
            if (numbers.Count < nth) throw new InvalidOperationException("No element shows " + text + " on:\n" + Screen);
            return int.Parse(numbers[nth - 1].Groups[1].Value);
        }

        public void Tap(string text, int nth = 1) => Send("tap " + Element(text, nth));

        public void Type(string text, string value, int nth = 1) => Send("type " + Element(text, nth) + " " + value);

        public void Toggle(string text, int nth = 1) => Send("toggle " + Element(text, nth));

        /// <summary>
        /// A new driver signs up through the screens, from the phone number to the home page, working every day from
        /// midnight, so that the home page makes them free; the SMS code is read on the server's console.
        /// </summary>
        public void SignUp(Server server, string phone)
        {
            Page("LoginPage01Phone");
            Type("Entry", phone);
            Tap("VALIDER");
            Page("LoginPage02PhoneValidation");
            Type("Entry", server.SmsCode(phone));
            Tap("VALIDER");
            Page("LoginPage03Basics");
            Type("Entry", "Jean", 1);
            Type("Entry", "Dupont", 2);
            Type("Entry", phone + "@example.org", 3);
            Toggle("Switch");
            Tap("VALIDER");
            Page("LoginPage04Paperwork");
            Type("Entry", "P", 1);
            Page("CityCodeSelectionModal", "Paris");
            Type("Entry", "Paris");
            Page("CityCodeSelectionModal", "[3] Item: Paris");
            Tap("Item: Paris");
            Page("LoginPage04Paperwork", "Paris");
            Type("Entry", "ADS-" + phone, 2);
            Type("Entry", "PRO-" + phone, 3);
            Type("Entry", "Jean Dupont", 4);
            Type("Entry", "75", 5);
            Type("Entry", "AB-123-CD", 6);
            Tap("VALIDER");
            Page("LoginPage05Vehicle");
            Type("Entry", "Peugeot", 1);
            Type("Entry", "508", 2);
            Type("Entry", "Noir", 3);
            Type("Entry", "4", 4);
            Tap("VALIDER");
            Page("LoginPage06Justificatory");
            foreach (int document in new[] { 1, 2, 3, 4, 5 }) Tap("camera.png", document);
            Page("LoginPage06Justificatory", "Button: VALIDER");
            Tap("VALIDER");
            Page("LoginPage07StartScheduler");
            Toggle("Switch: off", 1);
            Toggle("Switch: off", 2);
            for (int day = 1; day <= 7; day++) Type("Time:", "0:00", day);
            Tap("VALIDER");
            Page("RootPage", "LIBRE");
        }
    }
}
