/*
 * Checks the Computation rules that the demo jobs depend on: the order and thread of handlers, and
 * when a cancel is accepted. The first test holds every post in a private context and then replays
 * the posts. The others clear the context, so handlers run directly on the worker thread and the
 * outcome can be read once IsComputing turns false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace SimpleComputation.WpfDemo.Tests {
	/// <summary>
	/// The library's rules that the jobs rest on.
	/// </summary>
	public class ComputationTests {
		/// <summary>
		/// Holds each post instead of running it, so the test decides when posted work runs and in
		/// what order.
		/// </summary>
		private class QueueContext : SynchronizationContext {
			public readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();

			public override void Post(SendOrPostCallback d, object state) {
				Posted.Enqueue(() => d(state));
			}
		}

		[Fact]
		public void HandlersAreRaisedThroughTheCallersContextInOrder() {
			var log = new List<string>();
			var computation = Computation.Create(p => {
				p.UpdateStatus("a");
				p.UpdateProgress(1);
				return 7;
			});
			computation.Progress.PropertyChanged += (s, e) => log.Add(e.PropertyName);
			computation
				.WhenStarted(() => log.Add("started"))
				.WhenProgressUpdated(t => log.Add("tick " + t.Status + " " + t.Progress))
				.WhenCompleted(r => log.Add("completed " + r))
				.WhenFinished(() => log.Add("finished 1"))
				.WhenFinished(() => log.Add("finished 2"));
			var context = new QueueContext();
			SynchronizationContext.SetSynchronizationContext(context);
			try {
				computation.RunAsync();
			} finally {
				SynchronizationContext.SetSynchronizationContext(null);
			}
			// Start posts IsComputing, then the worker posts Status, Progress, completed,
			// IsComputing again and finished: six posts in all.
			JobTests.WaitUntil(() => context.Posted.Count == 6);
			// Only the start handler has run so far, directly on this thread.
			Assert.Equal(new[] { "started" }, log);

			Action posted;
			while (context.Posted.TryDequeue(out posted))
				posted();
			Assert.Equal(new[] {
				"started", "IsComputing", "Status", "tick a 0", "Progress", "tick a 1",
				"completed 7", "IsComputing", "finished 1", "finished 2"
			}, log);
		}

		private static string Outcome<T>(Computation<T> computation) {
			string outcome = null;
			JobTests.LeaveContext();
			computation
				.WhenCompleted(r => outcome = "completed " + r)
				.WhenCancelled(() => outcome = "cancelled")
				.WhenError(e => outcome = "error " + e.Message)
				.RunAsync();
			// Run raises the outcome handlers before Stop clears IsComputing, so outcome is
			// already set when this wait ends.
			JobTests.WaitUntil(() => !computation.Progress.IsComputing);
			return outcome;
		}

		[Fact]
		public void CancelIsRefusedWhileCanCancelIsFalseAndThenForgotten() {
			var refused = new ManualResetEventSlim();
			Computation<int> computation = null;
			computation = Computation.Create(p => {
				p.UpdateCanCancel(false);
				computation.Cancel();
				p.UpdateCanCancel(true);
				p.ThrowIfCancellationRequested();
				return 1;
			});
			// Refused because no run has started, and it is not remembered for later.
			computation.Cancel();
			Assert.Equal("completed 1", Outcome(computation));
		}

		[Fact]
		public void AcceptedCancelWinsOverTheThrowAndTheReturn() {
			Computation<int> throwing = null;
			throwing = Computation.Create<int>(p => {
				// Accepted while the work runs, so EndWork reports it and the throw is ignored.
				throwing.Cancel();
				throw new InvalidOperationException("Oops");
			});
			Assert.Equal("cancelled", Outcome(throwing));

			Computation<int> returning = null;
			returning = Computation.Create(p => {
				returning.Cancel();
				return 1;
			});
			Assert.Equal("cancelled", Outcome(returning));
		}
	}
}
