using System;
using System.Runtime.CompilerServices;

namespace AllGames_Together.Helpers
{
    static class DebugHelper
    {
        /// <summary>
        /// The caller-info parameters take the call site's file, member and line. The exception is
        /// returned so the caller writes the throw.
        /// </summary>
        internal static Exception CreateException(string message = "", Exception innerException = null,
            [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
        {

            var exception = new Exception($"{message}\nFile:{file}\nMember: {member}\nLine: {line}", innerException);
            Log("Exception occured: " + exception);
            return exception;
        }
        internal static void Log(Object message)
        {
        }
    }
}
