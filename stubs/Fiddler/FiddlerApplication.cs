// Stand-in for the outside capture engine, written from the project's callers.

using System;
using System.Net;
using System.Reflection;

namespace Fiddler
{
    /// <summary>
    /// The engine's process-wide entry points. This stand-in does not proxy traffic: starting it
    /// only sets a listening flag.
    /// </summary>
    public static class FiddlerApplication
    {
        private static readonly object startLock = new object();
        private static bool isStarted;

        public static EngineLog Log { get; } = new EngineLog();

        public static EngineProxy oProxy { get; } = new EngineProxy();

        public static TranscoderRegistry oTranscoders { get; } = new TranscoderRegistry();

        public static EnginePreferences Prefs { get; } = new EnginePreferences();

        /// <summary>
        /// Writes and reads session archives; the program sets it at start.
        /// </summary>
        public static ISAZProvider oSAZProvider { get; set; }

        public static void InitConnectoids()
        {
            Log.LogString("Connectoids initialized: no system proxy is used, connections are direct.");
        }

        /// <summary>
        /// Marks the engine as listening on the port.
        /// </summary>
        public static void Startup(int port)
        {
            lock (startLock)
            {
                isStarted = true;
            }

            Log.LogString($"Started listening on port {port} (stand-in: no traffic is proxied).");
        }

        public static void Shutdown()
        {
            lock (startLock)
            {
                isStarted = false;
            }

            Log.LogString("Stopped listening.");
        }

        public static bool IsStarted()
        {
            lock (startLock)
            {
                return isStarted;
            }
        }
    }

    public class LogEventArgs : EventArgs
    {
        public LogEventArgs(string logString)
        {
            LogString = logString;
        }

        public string LogString { get; }
    }

    /// <summary>
    /// The engine's log: every line is handed to the OnLogString subscribers.
    /// </summary>
    public class EngineLog
    {
        public event EventHandler<LogEventArgs> OnLogString;

        public void LogString(string message)
        {
            OnLogString?.Invoke(this, new LogEventArgs(message));
        }
    }

    /// <summary>
    /// Gateway lookup: there is no upstream gateway, every origin is reached directly.
    /// </summary>
    public class EngineProxy
    {
        /// <summary>
        /// Returns null, meaning a direct connection.
        /// </summary>
        public IPEndPoint FindGatewayForOrigin(string scheme, string hostAndPort)
        {
            return null;
        }
    }

    /// <summary>
    /// Import and export formats. The stand-in knows of no format contract, so an assembly hands
    /// in none.
    /// </summary>
    public class TranscoderRegistry
    {
        public void ImportTranscoders(Assembly assembly)
        {
            FiddlerApplication.Log.LogString($"Looked for transcoders in {assembly.GetName().Name}: none imported.");
        }
    }

    /// <summary>
    /// Named engine preferences. Nothing reads them back, so setting one only logs it.
    /// </summary>
    public class EnginePreferences
    {
        public void SetBoolPref(string name, bool value)
        {
            FiddlerApplication.Log.LogString($"Preference {name} set to {value}.");
        }
    }
}
