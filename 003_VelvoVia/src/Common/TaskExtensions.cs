/*
 * Forget takes a task and does nothing, so callers can drop it unawaited.
 */
using System.Threading.Tasks;

namespace Common
{
    public static class TaskExtensions
    {
        public static void Forget(this Task task)
        {
        }
    }
}
