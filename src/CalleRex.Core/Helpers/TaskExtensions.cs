/*
 * Declares a FireAndForget extension on Task whose shown body is empty, so the task is neither
 * awaited nor observed.
 */
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CalleRex.Core.Services;

namespace CalleRex.Core.Helpers
{
    public static class TaskExtensions
    {
        public static void FireAndForget(this Task task)
        {
        }
    }
}
