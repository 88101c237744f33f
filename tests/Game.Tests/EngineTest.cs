/*
 * Gives each derived xunit test an isolated run: the constructor points UNITY_PERSISTENT_DATA_PATH
 * at a new temp folder and UNITY_WEB_BASE at an in-process server, then resets the engine, and
 * Dispose resets it again. The server starts once, on a loopback port chosen by FreePort, and
 * later tests reuse it. The helpers start scenes, run text commands and search the printed output.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Each test starts from a fresh engine, its own saved data and the server stand-in (started once, in process).
    public abstract class EngineTest : IDisposable
    {
        /// <summary>
        /// Lazy runs StartServer only on the first read of Value; every later test gets the same
        /// URL.
        /// </summary>
        private static readonly Lazy<string> server = new Lazy<string>(StartServer);

        protected EngineTest()
        {
            // The "N" format gives 32 hex digits with no dashes, so each test gets its own empty
            // folder.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable("UNITY_WEB_BASE", server.Value);
            Engine.Reset();
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        // The Host's builders for that app; starts at the given scene or the app's first one.
        protected static void Start(string app, string scene = null)
        {
            string first = Host.Scenes.Register(app);
            Engine.Start(scene ?? first);
            Engine.Step();
        }

        protected static void Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                Host.Commands.Execute(command);
            }
        }

        protected static GameObject Find(string path) => Host.Commands.Find(path);

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        /// <summary>
        /// A substring match over every output line, so "play x" also matches a line such as
        /// "[sound] play x".
        /// </summary>
        protected static bool Printed(string text) => Engine.Output.Any(line => line.Contains(text));

        protected static void StopServer() => Environment.SetEnvironmentVariable("UNITY_WEB_BASE", "http://127.0.0.1:" + FreePort());

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static string StartServer()
        {
            string port = FreePort().ToString();
            new Thread(() => Server.Program.Main(new[] { port })) { IsBackground = true }.Start();
            // Gives Main 300 ms to begin listening before the URL is returned.
            Thread.Sleep(300);
            return "http://127.0.0.1:" + port;
        }
    }
}
