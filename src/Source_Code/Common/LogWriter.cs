using System;
using System.Diagnostics;

namespace SchLibGenerationTool.Source_Code.Common.Log
{
    public static class LogWriter
    {
        /// <summary>
        ///     Writes an error to the trace.
        /// </summary>
        public static void Error(Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }
}
