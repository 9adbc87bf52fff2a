using System.Threading;
using System.Threading.Tasks;

namespace SchLibGenerationTool.Common
{
    public static class TaskHelper
    {
        /// <summary>
        ///     A task that completes after a delay, or is cancelled with the token.
        /// </summary>
        public static Task Delay(int milliseconds, CancellationToken token)
        {
            return Task.Delay(milliseconds, token);
        }
    }
}
