// Stand-in for the loading program's tracer: each call writes one line to System.Diagnostics.Trace.
namespace Nokia.CareSuite.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.Globalization;

    /// <summary>
    /// Writes trace lines on behalf of T.
    /// </summary>
    /// <typeparam name="T">The type that writes.</typeparam>
    public static class Tracer<T>
    {
        /// <summary>
        /// Writes an information line.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void WriteInformation(string message)
        {
            Write("Information", message);
        }

        /// <summary>
        /// Writes a warning line for an exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void WriteWarning(Exception exception)
        {
            Write("Warning", exception.Message);
        }

        /// <summary>
        /// Writes a warning line for an exception, with a message.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        public static void WriteWarning(Exception exception, string message)
        {
            Write("Warning", message + ": " + exception.Message);
        }

        /// <summary>
        /// Writes a verbose line from a format and its arguments.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="args">The arguments.</param>
        public static void WriteVerbose(string format, params object[] args)
        {
            Write("Verbose", string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>
        /// Writes a verbose line for an exception, with a message.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        public static void WriteVerbose(Exception exception, string message)
        {
            Write("Verbose", message + ": " + exception.Message);
        }

        /// <summary>
        /// Writes one line with the level, the type's name and the text.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="text">The text.</param>
        private static void Write(string level, string text)
        {
            Trace.WriteLine(level + " " + typeof(T).Name + ": " + text);
        }
    }
}
