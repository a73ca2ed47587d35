/*
 * Appends timestamped trace lines to a log file in the TEMP directory. Tracing is switched on by a
 * "Trace" user value, which is read once through FHRegistry and cached in static state. The first
 * check may delete a log created on an earlier day and writes a start banner. WriteFunctionStart
 * pushes a start time and WriteFunctionEnd pops it, so calls must nest for runtimes to pair
 * correctly. All state is static and shared across the process.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace TelveRio.Core
{
	public class FHTrace
	{
		private static bool writingBanner = false;

		/// <summary>
		/// -1 means not read yet, 0 off and 1 on; once set, the registry is not consulted again.
		/// </summary>
		private static int traceState = -1;

		private static string logFile = null;

		/// <summary>
		/// Set by WriteFunctionEnd, then appended to the very next line written and cleared there.
		/// </summary>
		private static string runtimeSuffix = null;

		/// <summary>
		/// Stack of start times; the last entry belongs to the innermost open WriteFunctionStart.
		/// </summary>
		private static List<DateTime> startTimes = new List<DateTime>();

		private static string LogFile
		{
			get
			{
				// The file name is chosen once in priority order. For example, BatchCall true with
				// IsServer true still yields fhbatch.log.
				if (FHTrace.logFile == null)
				{
					string text = string.Empty;
					if (Config.BatchCall)
					{
						text = "fhbatch.log";
					}
					else if (Config.IsServer && !Config.IsStartProcess)
					{
						text = "fhserver.log";
					}
					else if (Config.IsServer && Config.IsStartProcess)
					{
						text = "startprocess.log";
					}
					else
					{
						text = "telverio.log";
					}
					FHTrace.logFile = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), text);
				}
				return FHTrace.logFile;
			}
		}

		private static int GetTraceState()
		{
			if (FHTrace.traceState != -1)
			{
				return FHTrace.traceState;
			}
			FHRegistry hRegistry = new FHRegistry(Config.IsServer);
			// Any nonzero "Trace" value enables tracing; 0, which is also the fallback passed to
			// the lookup, disables it.
			if (hRegistry.GetUserValueInt("Trace", 0) == 0)
			{
				FHTrace.traceState = 0;
				return FHTrace.traceState;
			}
			// traceState is set to 1 before the banner is written. Each banner Write calls
			// GetTraceState again and would otherwise recurse.
			FHTrace.traceState = 1;
			try
			{
				// Keeps one day per log by deleting a file whose creation date is not today.
				// Errors here are swallowed, so tracing still starts.
				if (File.Exists(FHTrace.LogFile) && File.GetCreationTime(FHTrace.LogFile).Date.CompareTo(DateTime.Now.Date) != 0)
				{
					File.Delete(FHTrace.LogFile);
				}
			}
			catch
			{
			}

			FHTrace.writingBanner = true;
			FHTrace.Write("################################################################################", new object[0]);
			FHTrace.Write("################################################################################", new object[0]);
			FHTrace.Write("####                           #################################################", new object[0]);
			FHTrace.Write("#### Trace (Application) Start #################################################", new object[0]);
			FHTrace.Write("####                           #################################################", new object[0]);
			FHTrace.Write("################################################################################", new object[0]);
			FHTrace.Write("################################################################################", new object[0]);
			FHTrace.writingBanner = false;
			return FHTrace.traceState;
		}

		public static void Write(string msg, params object[] args)
		{
			if (FHTrace.GetTraceState() != 1)
			{
				return;
			}
			FHTrace.WriteLine(string.Empty, msg, args);
		}

		public static void Write(Exception ex)
		{
			FHTrace.GetTraceState();
			FHTrace.WriteLine(string.Empty, "!!! Exception !!! : {0}{1}{2}", new object[]
			{
				ex.Message,
				Environment.NewLine,
				ex.StackTrace
			});
		}

		public static void WriteFunctionStart()
		{
			if (FHTrace.GetTraceState() != 1)
			{
				return;
			}
			FHTrace.WriteFunctionStart(string.Empty, new object[0]);
		}

		public static void WriteFunctionStart(string msg, params object[] args)
		{
			if (FHTrace.GetTraceState() != 1)
			{
				return;
			}
			FHTrace.startTimes.Add(DateTime.Now);
			FHTrace.WriteLine("Start", msg, args);
		}

		public static void WriteFunctionEnd()
		{
			if (FHTrace.GetTraceState() != 1)
			{
				return;
			}
			FHTrace.WriteFunctionEnd(string.Empty, new object[0]);
		}

		public static void WriteFunctionEnd(string msg, params object[] args)
		{
			if (FHTrace.GetTraceState() != 1)
			{
				return;
			}
			// An end without a matching start shows the runtime as unknown instead of failing.
			if (FHTrace.startTimes.Count <= 0)
			{
				FHTrace.runtimeSuffix = " - Runtime ?";
			}
			else
			{
				int index = FHTrace.startTimes.Count - 1;
				DateTime startTime = FHTrace.startTimes[index];
				FHTrace.startTimes.RemoveAt(index);
				TimeSpan timeSpan = DateTime.Now - startTime;
				// For example, a start 1.5 s earlier gives " - Runtime 1.5 seconds".
				FHTrace.runtimeSuffix = string.Format(" - Runtime {0} seconds", timeSpan.TotalSeconds);
			}
			FHTrace.WriteLine("End", msg, args);
		}
		
		private static void WriteLine(string desc, string message, params object[] args)
		{
			string processId;
			int currentProcessId = Process.GetCurrentProcess().Id;
			processId = currentProcessId.ToString("0");
			string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff");
			string logLine = string.Empty;
			string formattedMessage = string.Empty;
			// A bad format string does not throw; the raw message plus the exception text is
			// logged instead.
			if (args != null && args.Length != 0)
			{
				try
				{
					formattedMessage = string.Format(message, args);
				}
				catch (Exception ex)
				{
					formattedMessage = message + " !!!" + ex.ToString() + "!!!";
				}
			}
			else
			{
				formattedMessage = message;
			}
			if (FHTrace.writingBanner)
			{
				logLine = string.Format("{0} ({1}) {2}{3}", new object[]
				{
					timestamp,
					processId,
					"#######",
					formattedMessage
				});
			}
			else
			{
				// The description is padded to 5 characters, so "Start", "End  " and blanks line
				// up before the caller name.
				logLine = string.Format("{0} ({1}) {2} - {3} : {4}", new object[]
				{
					timestamp,
					processId,
					desc.PadRight(5),
					FHTrace.GetCallerName(),
					formattedMessage
				});
			}
			if (FHTrace.runtimeSuffix != null)
			{
				logLine += FHTrace.runtimeSuffix;
				FHTrace.runtimeSuffix = null;
			}
			try
			{
				// File write failures are swallowed, so a locked or missing log does not throw
				// into the caller.
				File.AppendAllText(FHTrace.LogFile, logLine + Environment.NewLine);
			}
			catch (Exception)
			{
			}
		}

		private static string GetCallerName()
		{
			string result = "??? method name ???";
			try
			{
				StackTrace stackTrace = new StackTrace();
				Type traceType = typeof(FHTrace);
				MethodBase method = null;
				int frameIndex = 0;
				// Skips frames declared in FHTrace so the first frame outside it names the caller.
				// Any failure here leaves the placeholder result.
				while (frameIndex < stackTrace.FrameCount && stackTrace.GetFrame(frameIndex).GetMethod().DeclaringType == traceType)
				{
					frameIndex++;
				}
				method = stackTrace.GetFrame(frameIndex).GetMethod();
				string callerName = method.DeclaringType.FullName + "." + method.Name;
				if (method.MemberType == MemberTypes.Method)
				{
					callerName += "()";
				}
				result = callerName;
			}
			catch
			{
			}
			return result;
		}
	}
}
