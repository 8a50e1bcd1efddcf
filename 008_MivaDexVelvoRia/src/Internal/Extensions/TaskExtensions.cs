/*
 * Blocks the calling thread on a task by awaiting it on a pool thread through Task.Run; failures
 * arrive wrapped in AggregateException.
 */
namespace MivaDex.VelvoRia.Internal.Extensions
{
	using System;
	using System.Threading.Tasks;

	internal static class TaskExtensions
	{
		public static T GetResultSync<T>(this Task<T> task) => Task.Run(async () => await task.ConfigureAwait(false)).Result;

		public static void WaitSync(this Task task) => Task.Run(async () => await task.ConfigureAwait(false)).Wait();
	}
}
