/*
 * Writes an activity log to CommunicationManager.slog in the configured log folder, or next to the
 * executing assembly when no folder is set, and filters events by the IDebugSettings switches.
 * Errors and exceptions are written and then raised to the caller as
 * FaultException<ErrorHandling>, so LogError and LogException never return normally. File I/O
 * failures are swallowed, and nothing is written while logging is disabled.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using RalroLin.Contract.CommunicationManager;

sealed class FileLogger : ActivityLog
{
	private readonly IDebugSettings settings;
	private readonly string logFilePath;

	internal FileLogger(IDebugSettings debugSettings)
	{
		// A null, empty or whitespace folder falls back to the assembly's directory.
		string dataFolderPath = debugSettings.LogFolder();
		string dataSafeFolderPath = !String.IsNullOrWhiteSpace(dataFolderPath)
			? dataFolderPath
			: Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		settings = debugSettings;
		logFilePath = Path.Combine(dataSafeFolderPath, "CommunicationManager.slog");
		// The log is deleted only when CleanupLogOnRestart is set, and made again at once when logging is
		// on.
		DeleteLogFile();
		EnsureLogFile();
	}

	void ActivityLog.LogError(ErrorCode errorCode, string message)
	{
		ErrorHandling error = new ErrorHandling(new Exception(message), errorCode);
		WriteFault(error, message);
	}

	void ActivityLog.LogException(Exception exception, string message)
	{
		ErrorHandling error = new ErrorHandling(exception, ErrorCode.Unspecified);
		WriteFault(error, message);
	}

	void ActivityLog.LogEvent(LogCategory category, string format, object[] args)
	{
		WriteEvent(category, format, args);
	}

	/// <summary>
	/// Goes straight to AppendLine, so a fault is written whenever logging is enabled, even when
	/// LogExceptions is off. customMessage becomes the FaultReason.
	/// </summary>
	private void WriteFault(ErrorHandling fault, string customMessage)
	{
		string message = string.Concat(
			Environment.NewLine,
			Environment.NewLine,
			DateTime.Now.ToString(),
			" Custom info: ",
			customMessage,
			" Exception: ",
			fault.Reason,
			Environment.NewLine + fault.StackTrace);

		AppendLine(LogCategory.Exception, message);
		throw new FaultException<ErrorHandling>(
			fault,
			new FaultReason(customMessage));
	}

	private void WriteEvent(LogCategory category, string format, object[] args)
	{
		if (settings.IsLoggingEnabled())
		{
			// Categories other than these three are always written when logging is enabled.
			switch (category)
			{
				case LogCategory.Callback:
					if (!settings.LogCallbacks())
					{
						return;
					}
					break;
				case LogCategory.Request:
					if (!settings.LogRequests())
					{
						return;
					}
					break;
				case LogCategory.Exception:
					if (!settings.LogExceptions())
					{
						return;
					}
					break;
			}
			// A format that refers to more placeholders than args supplies makes string.Format
			// throw.
			AppendLine(category, string.Format(format, args));
		}
	}

	private void DeleteLogFile()
	{
		if (settings.CleanupLogOnRestart())
		{
			try
			{
				if (File.Exists(logFilePath))
				{
					File.Delete(logFilePath);
				}
			}
			catch (Exception)
			{
			}
		}
	}

	private void AppendLine(LogCategory category, string text)
	{
		if (settings.IsLoggingEnabled())
		{
			// Recreates the file if it was removed after start-up.
			EnsureLogFile();
			try
			{
				File.AppendAllText(logFilePath, DateTime.Now.ToString() + " " + category.ToString().ToUpper() + " " + text + Environment.NewLine);
			}
			catch (Exception)
			{
			}
		}
	}

	private void EnsureLogFile()
	{
		if (settings.IsLoggingEnabled())
		{
			try
			{
				if (!File.Exists(logFilePath))
				{
					// Dispose closes the handle at once, so later AppendAllText calls can open the
					// file.
					File.Create(logFilePath).Dispose();
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
