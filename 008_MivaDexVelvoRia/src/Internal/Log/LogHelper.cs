/*
 * Writes diagnostic lines through the shared VelvoRiaLogger instance. LogHelper.Create captures a
 * target together with the calling position. The ObjectLogger it returns builds a message only
 * when the shared logger reports that it is running, then prefixes it with the thread ID, the
 * target's hash code, the type name and the stored number. The other LogHelper statics format
 * parameters, errors, written and received bytes, and statuses into labelled strings for those
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.Log
{
    internal class ObjectLogger
    {
        private object target;
        private string typeName;
        private int lineNumber;
        private object Target
        {
            get { return target; }
            set { target = value; }
        }
        private string TypeName
        {
            get { return typeName; }
            set { typeName = value; }
        }
        private int LineNumber
        {
            get { return lineNumber; }
            set { lineNumber = value; }
        }

        /// <summary>
        /// A Type target logs under that type's own name. Any other object logs under its runtime
        /// type name. A null target is not handled by this check.
        /// </summary>
        public ObjectLogger(object target, int lineNumber)
        {
            if (target is Type type)
            {
                TypeName = type.Name;
            }
            else
            {
                TypeName = target.GetType().Name;
            }
            Target = target;
            LineNumber = lineNumber;
        }

        /// <summary>
        /// Log always writes at LogLevel.a.
        /// </summary>
        public void Log(Func<string> message)
        {
            Write(LogLevel.a, message);
        }

        private void Write(LogLevel level, Func<string> message)
        {
            // The message delegate runs only after the enabled check, so formatting costs nothing
            // while logging is off.
            if (!IsEnabled(level)) { return; }
            Output(level, message());
        }

        private void Output(LogLevel level, string message)
        {
            VelvoRiaLogger.Instance.WriteNativeLog($"Thread: {Environment.CurrentManagedThreadId}, [{Target.GetHashCode()}], {TypeName}#{LineNumber} {message}");
        }

        /// <summary>
        /// Enablement depends only on whether the shared logger reports that it is running.
        /// </summary>
        private static bool IsEnabled(LogLevel level)
        {
            return VelvoRiaLogger.Instance.IsRunning;
        }
    }

    internal class LogHelper
    {
        public LogHelper()
        {
        }

        /// <summary>
        /// CallerLineNumber fills lineNumber from the call site when the caller leaves it out.
        /// </summary>
        public static ObjectLogger Create(object target, [CallerLineNumber] int lineNumber = 0)
        {
            return new ObjectLogger(target, lineNumber);
        }

        public static string Parameters(params object[] values)
        {
            List<string> arg = new List<string>();
            foreach (var i in values)
            {
                arg.Add(ObjectFormatter.ToStringGeneral(i));
            }
            // No values yields an empty string instead of a bare "Parameter - " label.
            if (!arg.Any()) { return string.Empty; }
            return $"Parameter - {string.Join(", ", arg)}";
        }

        public static string Error(Exception exception)
        {
            return $"Error - {ObjectFormatter.ToStringGeneral(exception)}";
        }

        public static string WriteData(IEnumerable<byte> data)
        {
            return $"Write - {ObjectFormatter.ToStringGeneral(data)}";
        }

        public static string Received(IEnumerable<byte> data)
        {
            return $"Received - {ObjectFormatter.ToStringGeneral(data)}";
        }

        public static string Status(StarPrinterStatus status)
        {
            return $"Status - {ObjectFormatter.ToStringGeneral(status)}";
        }
    }
}
