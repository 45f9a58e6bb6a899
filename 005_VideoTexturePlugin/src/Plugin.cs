using System;
namespace VideoTexturePlugin
{
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.InteropServices;
	using UnityEngine;
	using Debug = UnityEngine.Debug;

	/// <summary>
	/// Static facade over Bridge that keeps the initialized and logging flags so repeated calls do
	/// not re-enter the native side.
	/// </summary>
	public static class Plugin
	{
		// Plugin and logging state
		private static bool initialized = false;
		private static bool vlcLogEnabled = false;
		private static bool logEnabled = false;
		private static LoggingOptions logOptions;
		private static LoggingOptions vlcLogOptions;
		
		// List of capture devices
		private static List<string> captureDevices = null;

		// Delegates handed to native code, kept referenced so they are not collected
		private static LogDelegate[] logCallbacks = null;
		private static LogDelegate[] vlcLogCallbacks = null;

		// Log level property
		public static LogLevel LogLevel
		{
			get
			{
				// Reads the options stored by the last successful EnableLogging; the Log* methods
				// compare against this level.
				return logOptions.Level;
			}
			set
			{
				logOptions.Level = value;
			}
		}

		// Initializes the plugin with default arguments
		public static bool Initialize()
		{
			return Plugin.Initialize(null);
		}

		// Initializes the plugin with VLC arguments
		public static bool Initialize(string vlcArgs)
		{
			// Repeat calls return true without passing the new vlcArgs to the native side.
			if (initialized)
				return true;

			// A null vlcArgs is passed on unchanged, which is how the parameterless overload asks
			// for defaults.
			if (Bridge.Initialize(vlcArgs) != ReturnCode.Ok)
			{
				Plugin.LogError("Initializing Video Texture Plugin failed.");
				return (initialized = false);
			}

			Plugin.LogDebug("Video Texture Plugin initialized.");
			return (initialized = true);
		}

		// Shutdown the plugin
		public static bool Shutdown()
		{
			// If the plugin is not initialized, or the native shutdown fails, the flag is still
			// cleared and false is returned, so a later Initialize will call Bridge again.
			if (!initialized || Bridge.Shutdown() != ReturnCode.Ok)
				return (initialized = false);

			// Disable logging after shutdown
			Plugin.DisableLogging();
			initialized = false;
			return true;
		}

		// Enables logging to the Unity console with a specified log level
		public static bool EnableLogging(LogLevel level, LogOutput output)
		{
			return Plugin.EnableLogging(level, output, null);
		}

		// Enables logging with a log level and file name to use if LogOutput.File is set
		public static bool EnableLogging(LogLevel level, LogOutput output, string logFileName)
		{
			LoggingOptions loggingOptions = new LoggingOptions
			{
				Level = level,
				Output = output,
				LogFileName = logFileName
			};

			return Plugin.EnableLogging(loggingOptions);
		}

		// Enables logging on the desired output using the supplied options
		public static bool EnableLogging(LoggingOptions options)
		{
			// Identical options that are already active skip the native call entirely.
			if (logEnabled && Plugin.logOptions.Equals(options))
				return true;

			// Set logging if Unity console
			if (options.Output == LogOutput.UnityConsole)
				Plugin.SetLoggingFunctions();

			// Enable logging in the plugin bridge
			if (Bridge.EnableLogging(options) != ReturnCode.Ok)
			{
				// This runs before logEnabled is cleared, so it only reaches the console if
				// logging was already on.
				Plugin.LogError("Failed to enable logging for VideoTexture Plugin");
				return (logEnabled = false);
			}

			// logOptions is still the previous value here, so the old level decides whether this
			// line is shown.
			Plugin.LogDebug("Logging enabled for VideoTexture Plugin");
			// Options are stored only after the bridge accepts them, so a failed call keeps the
			// previous level.
			Plugin.logOptions = options;
			return (logEnabled = true);
		}

		// Enables VLC message logging to the Unity console with a specified log level
		public static bool EnableVlcLogging(LogLevel level, LogOutput output)
		{
			return EnableVlcLogging(level, output, null);
		}

		// Enables VLC message logging with a log level and file name to use if LogOutput.File is set
		public static bool EnableVlcLogging(LogLevel level, LogOutput output, string logFileName)
		{
			LoggingOptions loggingOptions = new LoggingOptions
			{
				Level = level,
				Output = output,
				LogFileName = logFileName
			};

			return EnableVlcLogging(loggingOptions);
		}

		// Enables VLC message logging on the desired output using the supplied options
		public static bool EnableVlcLogging(LoggingOptions options)
		{
			if (vlcLogEnabled && Plugin.vlcLogOptions.Equals(options))
				return true;

			// Make sure the plugin is initialized
			if (!IsIntitialized() && !Initialize())
				return (vlcLogEnabled = false);

			// Set logging if Unity console
			if (options.Output == LogOutput.UnityConsole)
				Plugin.SetVlcLoggingFunctions();

			// Enable VLC message logging in the plugin bridge
			if (Bridge.EnableVlcLogging(options) != ReturnCode.Ok)
			{
				Plugin.LogError("Failed to enable VLC log messages");
				return (vlcLogEnabled = false);
			}

			Plugin.vlcLogOptions = options;
			Plugin.LogDebug("VLC log messages enabled");
			return (vlcLogEnabled = true);
		}

		// Set function pointers for logging
		private static void SetLoggingFunctions()
		{
			// Each callback is turned into a native function pointer that the bridge calls with
			// plugin messages.
			LogFunctions loggingFunctions = new LogFunctions();
			LogDelegate debug, info, warning, error;

			debug = new LogDelegate(Bridge.LogDebug);
			loggingFunctions.Debug = Marshal.GetFunctionPointerForDelegate(debug);

			info = new LogDelegate(Bridge.LogInfo);
			loggingFunctions.Info = Marshal.GetFunctionPointerForDelegate(info);

			warning = new LogDelegate(Bridge.LogWarning);
			loggingFunctions.Warning = Marshal.GetFunctionPointerForDelegate(warning);

			error = new LogDelegate(Bridge.LogError);
			loggingFunctions.Error = Marshal.GetFunctionPointerForDelegate(error);

			logCallbacks = new LogDelegate[] { debug, info, warning, error };
			Bridge.SetLoggingFunctions(loggingFunctions);
		}

		// Set function pointers for VLC logging
		private static void SetVlcLoggingFunctions()
		{
			// Same as SetLoggingFunctions but routed to the VLC-specific log handlers.
			LogFunctions loggingFunctions = new LogFunctions();
			LogDelegate debug, info, warning, error;

			debug = new LogDelegate(Bridge.LogDebugVlc);
			loggingFunctions.Debug = Marshal.GetFunctionPointerForDelegate(debug);

			info = new LogDelegate(Bridge.LogInfoVlc);
			loggingFunctions.Info = Marshal.GetFunctionPointerForDelegate(info);

			warning = new LogDelegate(Bridge.LogWarningVlc);
			loggingFunctions.Warning = Marshal.GetFunctionPointerForDelegate(warning);

			error = new LogDelegate(Bridge.LogErrorVlc);
			loggingFunctions.Error = Marshal.GetFunctionPointerForDelegate(error);

			vlcLogCallbacks = new LogDelegate[] { debug, info, warning, error };
			Bridge.SetVlcLoggingFunctions(loggingFunctions);
		}

		// Disable logging in the plugin
		public static void DisableLogging()
		{
			Bridge.CloseLogs();
		}

		// Get a list of available video capture devices
		public static List<string> GetCaptureDevices()
		{
			// The list is queried once and cached for every later call.
			if (Plugin.captureDevices == null)
			{
				Plugin.LogDebug("Querying video capture devices...");
				// "None" marks an empty or failed query, and callers can show it as a choice.
				Plugin.captureDevices = new List<string>() { "None" };

				try
				{
					Plugin.captureDevices = Bridge.GetCaptureDevices();
				}
				catch (Exception e)
				{
					Plugin.captureDevices.Clear();
					Plugin.captureDevices.Add("None");
					Plugin.LogError("Failed to get list of video capture devices: " + e.Message);
				}

				// Add default DirectShow capture device, if devices available
				if (Plugin.captureDevices.Count > 0 && Plugin.captureDevices[0] != "None")
					Plugin.captureDevices.Add("Default Device");
			}

			return Plugin.captureDevices;
		}

		// Returns true if the plugin is initialized
		public static bool IsIntitialized()
		{
			return initialized;
		}

		// Routes a log message to the Unity console given a custom log level
		public static void Log(LogLevel level, string msg)
		{
			// None and any unknown level are dropped without output.
			switch(level)
			{
				case LogLevel.None:
					return;

				case LogLevel.Debug:
					Plugin.LogDebug(msg);
					return;

				case LogLevel.Info:
					Plugin.LogInfo(msg);
					return;

				case LogLevel.Warning:
					Plugin.LogWarning(msg);
					return;

				case LogLevel.Error:
					Plugin.LogError(msg);
					return;

				default:
					return;
			}
		}

		// Logs a debug message
		public static void LogDebug(string msg)
		{
			// A message is shown when the configured level is at or below its own, so a lower
			// configured level means more output.
			if (Plugin.logEnabled && LogLevel <= LogLevel.Debug)
				UnityEngine.Debug.Log(msg);
		}

		// Logs a general information message
		public static void LogInfo(string msg)
		{
			if (Plugin.logEnabled && LogLevel <= LogLevel.Info)
				UnityEngine.Debug.Log(msg);
		}

		// Logs a warning message
		public static void LogWarning(string msg)
		{
			if (Plugin.logEnabled && LogLevel <= LogLevel.Warning)
				UnityEngine.Debug.LogWarning(msg);
		}

		public static void LogError(string msg)
		{
			if (Plugin.logEnabled && LogLevel <= LogLevel.Error)
				UnityEngine.Debug.LogError(msg);
		}
	} // end class Plugin
}
