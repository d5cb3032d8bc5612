using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace IXVIRO.Common
{
	// This log is not designed to use synchronously, so we'll lock around it.
	public class LogObj
	{
		/// <summary>
		/// Path of the file every Write appends to; Write creates it if it does not exist.
		/// </summary>
		readonly string mLogFile;
		readonly bool mConsoleOutput;
		readonly SemaphoreSlim mSemaphore;
		readonly bool mLogSecs;
		
		public LogObj(string log_file, bool consoleOutput = false, bool logSecs = false)
		{
			mLogFile = log_file;
			mConsoleOutput = consoleOutput;
			// Initial count of one makes the semaphore a mutex, so only one Write touches the file
			// at a time.
			mSemaphore = new SemaphoreSlim(1);
			mLogSecs = logSecs;
		}
		
		public string LogPath { get { return mLogFile; } }

		// Keep writing one line per write call but prepend the timestamp in front of it. Make sure
		// that no write call had been lost when used asynchronously (ensured by using semaphore)
		public void Write(string msg)
		{
			mSemaphore.Wait();
			try
			{
				var dt = DateTime.UtcNow;
				// Opening and closing the file on every call keeps no handle open between writes,
				// at the cost of one open per line.
				using (var sw = new StreamWriter(mLogFile, true, Encoding.UTF8))
				{
					// Timestamp is UTC, not local time. "yyy" prints at least three year digits,
					// so a four-digit year appears in full.
					string log = $"{dt:MM/dd/yyy HH:mm}";
					if( mLogSecs )
						log += $"{dt::ss:fff}";
					var s = $"{log}: {msg}";
					sw.WriteLine(s);
					sw.Close();
					
					if( mConsoleOutput )
						Console.WriteLine(s);
				}
			}
			finally
			{
				mSemaphore.Release();
			}
		}

		public void Write(string format, params Object[] args)
		{
			string msg = String.Format(format, args);
			Write(msg);
		}

		// Logs can grow considerably and will slow down reading. Reduce the size by
		// removing old entries. Resetting the creation date helps to see when the
		// algorithm has run.
		public static void ReduceLogSize(string logFilePath, int executionPeriodInDays, int daysToKeep)
		{
			var fi = new FileInfo(logFilePath);

			TimeSpan executionPeriod = new TimeSpan(executionPeriodInDays, 0, 0, 0);
			if( fi.CreationTime > DateTime.UtcNow.Subtract(executionPeriod) )
				return;

			TimeSpan keepPeriod = new TimeSpan(daysToKeep, 0, 0, 0);
			DateTime cutOffDate = DateTime.UtcNow.Subtract(keepPeriod);
			string tempFile = Path.GetTempFileName();
			using( TextReader tr = new StreamReader(logFilePath) )
			{
				using( TextWriter tw = new StreamWriter(tempFile) )
				{
					bool append = false;
					string line;
					while( (line = tr.ReadLine()) != null )
					{
						DateTime dte;
						// Lines are copied from the first line whose leading timestamp parses and
						// is on or after the cut-off. Every later line is kept, including lines
						// without a timestamp. If no line qualifies, the log ends up empty.
						if( !append && line.Contains(": ") && DateTime.TryParseExact(line.Substring(0, line.IndexOf(": ")), new[] { "MM/dd/yyyy HH:mm", "MM/dd/yyyy HH:mm:ss:fff" }, CultureInfo.CurrentCulture, DateTimeStyles.None, out dte) && dte >= cutOffDate )
							append = true;

						if( append )
							tw.WriteLine(line);
					}
				} // Close the results file.
			} // Close the log file.
			// The original is deleted before the move because File.Move fails when the target
			// already exists.
			File.Delete(logFilePath);
			File.Move(tempFile, logFilePath);
			File.SetCreationTime(logFilePath, DateTime.UtcNow);
			var logObj = new LogObj(logFilePath, false, false);
			logObj.Write("Removed log entries older then {0}!", new object[] { cutOffDate });
		}

		/// <summary>
		/// Static overloads accept a null log and then write nothing.
		/// </summary>
		public static void Write(LogObj log, string msg)
		{
			log?.Write(msg);
		}

		public static void Write(LogObj log, string format, params Object[] args)
		{
			log?.Write(format, args);
		}
	}
}
