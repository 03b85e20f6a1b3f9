/*
 * Turns a cancellation token into a task that never completes until the token is cancelled, and
 * then ends in the Canceled state.
 */
using System.Threading;
using System.Threading.Tasks;

namespace LanleVia.Click2CAD.Utilities
{
	public static class CancellationTokenExtensions
	{
		public static Task AsTask(this CancellationToken cancellationToken)
		{
			var tcs = new TaskCompletionSource<object>();
			// If the token is already cancelled, Register runs the callback at once, so the
			// returned task is cancelled from the start.
			cancellationToken.Register(() => tcs.TrySetCanceled());
			return tcs.Task;
		}
	}
}
