/*
 * Writes tray log lines to a size-limited rolling JSON file through Serilog, and turns
 * notifications into log entries whose Serilog level follows their color. The file lives in a Logs
 * folder under the common documents folder, and its name includes the configured TfcEnvironment
 * value. Calls go through ISerilogLogger so a substitute can be injected. The real implementation
 * configures Serilog's static global logger, which Dispose flushes and closes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using Serilog;
using Serilog.Exceptions;
using Serilog.Formatting.Json;
using Serilog.Sinks.RollingFile;

namespace Brimerel.Agent.Shell.Services.Logging
{
    interface ITrayLogSink
    {
        void LogProgressNotification(NotifyEventArgs notifyArgs);
    }

    public interface ITrayLogger
    {
        void LogNotify(string eventSource, string message, ProgressNotifyColor notifyColor = ProgressNotifyColor.Black);

        void LogError(string eventSource, Exception ex, string msg = null, [CallerMemberName]string caller = null);
    }

    class TrayLogger : ITrayLogger, ITrayLogSink, IDisposable
    {
        /// <summary>
        /// A fixed subfolder of the shared, all-users Documents folder.
        /// </summary>
        public static readonly string ICAgentRootFolder =
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Brimerel_InstrumentAgent");

        private ISerilogLogger _serilogLogger;

        private string _logfileName;

        public static string CloudAgentLogPath()
        {
            return Path.Combine(ICAgentRootFolder, "Logs");
        }

        public TrayLogger(IAppSettings appSettings)
        {
            var tfcEnvironment = appSettings.Settings["TfcEnvironment"];
            // With TfcEnvironment "prod" the file is "icagent_prod.traylog"; a missing setting
            // gives "icagent_.traylog".
            var trayLogFileName = "icagent_" + tfcEnvironment + ".traylog";
            var pathTrayLogs = CloudAgentLogPath();
            var logFileName = Path.Combine(pathTrayLogs, trayLogFileName);
            // 10485760 bytes is 10 MiB per file.
            _serilogLogger = new SerilogLogger(tfcEnvironment, trayLogFileName, logFileName, 10485760);
            _logfileName = trayLogFileName;
        }

        /// <summary>
        /// Chains to the public constructor first, so the real Serilog logger is still configured
        /// before the injected one replaces it.
        /// </summary>
        internal TrayLogger(IAppSettings appSettings, ISerilogLogger logger) : this(appSettings)
        {
            _serilogLogger = logger;
        }

        public void LogNotify(string eventSource, string message, ProgressNotifyColor notifyColor = ProgressNotifyColor.Black)
        {
            var notifyArgs = new NotifyEventArgs
            {
                EventSource = eventSource,
                Message = message,
                Color = notifyColor
            };

            LogProgressNotification(notifyArgs);
        }

        public void LogError(string eventSource, Exception ex, string msg = null, [CallerMemberName]string caller = null)
        {
            // With no message, the caller's member name, filled in by CallerMemberName, is used
            // instead.
            if (msg == null)
            {
                msg = caller;
            }

            if (ex != null)
            {
                msg = msg + ",error:'" + ex.Message + "'";
            }

            // For example, source "Tray", caller "Start" and exception "boom" give "[Tray]
            // Start,error:'boom' /Error/".
            var logLevel = string.Format(" /{0}/", ProgressNotifyColor.Error);

            // The formatted line carries event source and level; the exception travels
            // separately to Serilog.
            string log = "[" + eventSource + "] " + msg + logLevel;
            _serilogLogger.Error(log, ex);
        }
  
        public void LogProgressNotification(NotifyEventArgs notifyArgs)
        {
            // Black adds no level suffix; any other color appends its enum name, such as "
            // /Warning/".
            string logLevel = notifyArgs.Color == ProgressNotifyColor.Black ? null : string.Format(" /{0}/", notifyArgs.Color);
            string log = "[" + notifyArgs.EventSource + "] " + notifyArgs.Message + logLevel;

            if (notifyArgs.Color == ProgressNotifyColor.Error)
            {
                // A new Exception is built from the script-side error message, which may be null.
                _serilogLogger.Error(log, new Exception(notifyArgs.Exception?.Message));
            }
            else if (notifyArgs.Color == ProgressNotifyColor.Warning)
            {
                _serilogLogger.Warning(new Exception(notifyArgs.Exception?.Message), log);
            }
            else
            {
                // LogOnly, Gray, Blue and Purple all end up here as information.
                _serilogLogger.Information(log);
            }
        }

        public void Dispose()
        {
            // Flushes and closes the static Serilog logger, which affects every user of Log, not
            // just this instance.
            _serilogLogger.CloseAndFlush();
        }

        internal interface ISerilogLogger
        {
            void Error(string msg, Exception exception);

            void Warning(Exception exception, string msg);

            void Information(string msg);

            void CloseAndFlush();
        }

        [ExcludeFromCodeCoverage]
        private class SerilogLogger : ISerilogLogger
        {
            public SerilogLogger(string tfcEnvironment, string trayLogFileName, string path, int fileSizeLimit)
            {
                // Replaces Serilog's static Log.Logger, so the logger built last is the one every
                // call writes to. Exception details are added as structured properties, at most 10
                // log files are retained, and the JSON output stores the message template rather
                // than the rendered text.
                Log.Logger =
                        new LoggerConfiguration()
                                .Enrich.WithExceptionDetails()
                                .WriteTo.Sink(new RollingFileSink(path, new JsonFormatter(renderMessage: false), fileSizeLimit, 10))
                                .CreateLogger();
            }

            public void CloseAndFlush()
            {
                Log.CloseAndFlush();
            }

            public void Error(string msg, Exception exception)
            {
                Log.Error(exception, msg);
            }

            public void Information(string msg)
            {
                Log.Information(msg);
            }

            public void Warning(Exception exception, string msg)
            {
                Log.Warning(exception, msg);
            }
        }
    }
}
