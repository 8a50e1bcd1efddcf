using System;
using System.Runtime.CompilerServices;

namespace MivaDex.VelvoRia
{
    static class UnexpectedState
    {
        /// <summary>
        /// Represents the log string indicating the state was unexpected.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="lineNumber">The number of the line that called this method.</param>
        /// <returns>Log string.</returns>
        internal static string Describe(object instance, [CallerLineNumber] int lineNumber = 0)
        {
            return UnexpectedStateInternal(instance.GetType().Name, lineNumber);
        }

        /// <summary>
        /// Represents the log string indicating the state was unexpected.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="lineNumber">The number of the line that called this method.</param>
        /// <returns>Log string.</returns>
        internal static string Describe(Type type, [CallerLineNumber] int lineNumber = 0)
        {
            return UnexpectedStateInternal(type.Name, lineNumber);
        }

        /// <summary>
        /// Represents the log string indicating the state was unexpected.
        /// </summary>
        /// <param name="className">The class name.</param>
        /// <param name="lineNumber">The number of the line that called this method.</param>
        /// <returns>Log string.</returns>
        private static string UnexpectedStateInternal(string className, int lineNumber)
        {
            return string.Format("Unexpected state at line {0} of {1}.", lineNumber, className);
        }
    }
}
