/*
 * Builds tagged log lines that end with the caller's member, file name and line, which the
 * compiler's caller-info attributes fill in, and hands them to App.LogInfo.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using BrateVik.Core.Extensions;

namespace BrateVik.Mobile.Core.Droid
{
    public class TraceableLogger
    {
        public static readonly TraceableLogger Default = new TraceableLogger("App");
        public static readonly TraceableLogger WebViewActivity = new TraceableLogger("WebView");
        
        public TraceableLogger(string tag)
        {
            Tag = tag;
        }

        public string Tag { get; }
        
        private static char[] PathSeparatorChars = { '/', '\\' };
        public void LogInfo(string message = default, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            App.LogInfo($"{(Tag.IsEmpty() ? "" : $"[{Tag}] ")}{message}{(message.IsEmpty() ? "" : ". ")}{memberName}:{(sourceFilePath.IsEmpty() ? "" : sourceFilePath.Split(PathSeparatorChars).Last())}@{sourceLineNumber}");
        }
    }
}
