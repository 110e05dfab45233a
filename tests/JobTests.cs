/*
 * Runs each demo job through the view model's commands and checks how it ends, how it is cancelled
 * and when it refuses a cancel. Each test clears the SynchronizationContext first, so handlers run
 * on the worker thread and the test polls shared state with WaitUntil.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;

namespace SimpleComputation.WpfDemo.Tests {
	/// <summary>
	/// Drives each job of the window through MainViewModel's commands, as its buttons do.
	/// </summary>
	public class JobTests {
		private static readonly string[] RunCommands = { "RunSimpleComputation", "RunExceptionComputation", "RunProgressComputation" };

		/// <summary>
		/// Polls the condition every 5 ms and fails the test once the limit, 15 seconds by default,
		/// has passed.
		/// </summary>
		internal static void WaitUntil(Func<bool> condition, int milliseconds = 15000) {
			var watch = Stopwatch.StartNew();
			while (!condition()) {
				Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out");
				Thread.Sleep(5);
			}
		}

		/// <summary>
		/// xunit runs a test under a SynchronizationContext whose posts may run out of order;
		/// without one, a computation raises its handlers in order on its worker thread.
		/// </summary>
		internal static void LeaveContext() {
			SynchronizationContext.SetSynchronizationContext(null);
		}

		/// <summary>
		/// The context is cleared before the command runs, because RunAsync captures whatever
		/// context the calling thread has.
		/// </summary>
		private static MainViewModel Start(string command) {
			LeaveContext();
			var viewModel = new MainViewModel();
			viewModel.Commands[command].Execute(null);
			return viewModel;
		}

		/// <summary>
		/// IsComputing turns false before the finished handlers run, so only state set by outcome
		/// handlers is certain to be in place when this returns.
		/// </summary>
		private static void WaitForEnd(MainViewModel viewModel) {
			WaitUntil(() => !viewModel.CurrentComputation.Progress.IsComputing);
		}

		[Fact]
		public void SimpleComputationReturns42() {
			var viewModel = Start("RunSimpleComputation");
			WaitUntil(() => viewModel.CurrentComputation.Progress.Status == "Computing something interesting...");
			WaitForEnd(viewModel);
			var progress = viewModel.CurrentComputation.Progress;
			Assert.Equal("The computation returned '42'.", viewModel.Returned);
			Assert.Equal("Almost there...", progress.Status);
			Assert.Equal(99, progress.Progress);
			Assert.Equal(100, progress.Length);
		}

		[Fact]
		public void ExceptionComputationReportsTheError() {
			var watch = Stopwatch.StartNew();
			var viewModel = Start("RunExceptionComputation");
			WaitForEnd(viewModel);
			// The job waits at least three seconds before it throws, which gives the cancel test
			// its window.
			Assert.True(watch.ElapsedMilliseconds >= 3000);
			Assert.Equal("I am going to throw an exception in 3 seconds. Quickly, cancel me... ", viewModel.CurrentComputation.Progress.Status);
			Assert.Equal("Exception occurred: Oops.", viewModel.Returned);
		}

		[Fact]
		public void ProgressComputationRefusesCancelInItsCriticalPhase() {
			var viewModel = Start("RunProgressComputation");
			var progress = viewModel.CurrentComputation.Progress;
			var cancel = viewModel.Commands["Cancel"];
			var enabledWhenRefreshed = new List<bool>();
			// Records whether Cancel is enabled each time that command is refreshed.
			cancel.CanExecuteChanged += (s, e) => enabledWhenRefreshed.Add(cancel.CanExecute(null));
			WaitUntil(() => !progress.CanCancel);
			Assert.Equal("Here's some critical progress (can't cancel)...", progress.Status);
			Assert.False(cancel.CanExecute(null));
			// Refused while CanCancel is false and then forgotten, so the job still completes.
			cancel.Execute(null);
			WaitUntil(() => progress.IsIndeterminate);
			Assert.Equal(100, progress.Progress);
			Assert.Equal(100, progress.Length);
			Assert.True(cancel.CanExecute(null));
			WaitForEnd(viewModel);
			Assert.Equal("The computation returned 'something interesting'.", viewModel.Returned);
			// Three refreshes: disabled when the critical phase begins, enabled when it ends, and
			// disabled again once the run is over.
			Assert.Equal(new[] { false, true, false }, enabledWhenRefreshed);
			// The log lists the newest tick first, so these are the job's last two statuses.
			Assert.Equal(new[] { "Doing some more stuff...", "And it's gone, just like that. Also, can cancel..." },
				viewModel.ComputationProgressLog.Take(2).Select(t => t.Status));
		}

		[Fact]
		public void CancelEndsEachComputationCancelled() {
			LeaveContext();
			var viewModel = new MainViewModel();
			viewModel.Commands["Cancel"].Execute(null);
			Assert.Null(viewModel.Returned);

			viewModel = Start("RunSimpleComputation");
			WaitUntil(() => viewModel.CurrentComputation.Progress.Progress >= 10);
			var watch = Stopwatch.StartNew();
			viewModel.Commands["Cancel"].Execute(null);
			WaitForEnd(viewModel);
			// The cancel must take effect well before the job would have reached its last step,
			// 99.
			Assert.True(watch.ElapsedMilliseconds < 500);
			Assert.True(viewModel.CurrentComputation.Progress.Progress < 99);
			Assert.Equal("The computation was cancelled.", viewModel.Returned);

			viewModel = Start("RunExceptionComputation");
			// Half a second is well inside the three-second wait, so the cancel is accepted and
			// wins over the throw.
			Thread.Sleep(500);
			viewModel.Commands["Cancel"].Execute(null);
			WaitForEnd(viewModel);
			Assert.Equal("The computation was cancelled.", viewModel.Returned);

			viewModel = Start("RunProgressComputation");
			WaitUntil(() => viewModel.CurrentComputation.Progress.IsIndeterminate);
			viewModel.Commands["Cancel"].Execute(null);
			WaitForEnd(viewModel);
			Assert.Equal("The computation was cancelled.", viewModel.Returned);
		}

		[Fact]
		public void CommandsFollowTheRunAndTheLogListsEveryUpdateNewestFirst() {
			LeaveContext();
			var viewModel = new MainViewModel();
			var enabledWhenRefreshed = new List<bool>();
			viewModel.Commands["RunSimpleComputation"].CanExecuteChanged +=
				(s, e) => enabledWhenRefreshed.Add(viewModel.Commands["RunSimpleComputation"].CanExecute(null));
			viewModel.Commands["RunSimpleComputation"].Execute(null);
			Assert.All(RunCommands, c => Assert.False(viewModel.Commands[c].CanExecute(null)));
			Assert.True(viewModel.Commands["Cancel"].CanExecute(null));
			WaitForEnd(viewModel);
			// The refresh that enables the command again may come after IsComputing is false,
			// because finished handlers run after Stop.
			WaitUntil(() => enabledWhenRefreshed.Count == 2);
			Assert.Equal(new[] { false, true }, enabledWhenRefreshed);
			Assert.All(RunCommands, c => Assert.True(viewModel.Commands[c].CanExecute(null)));
			Assert.False(viewModel.Commands["Cancel"].CanExecute(null));

			// One tick for each of the two statuses, the length and the 100 progress steps.
			var log = viewModel.ComputationProgressLog;
			Assert.Equal(103, log.Count);
			// Newest first, so index 0 holds the last status and the last progress steps, 99, 98
			// and 97.
			Assert.Equal("Almost there...", log[0].Status);
			Assert.Equal(new[] { 99, 98, 97 }, log.Take(3).Select(t => t.Progress));
			Assert.Equal("Computing something interesting...", log[102].Status);
			// The oldest tick was taken at the first status update, before the length of 100 was
			// set.
			Assert.Equal(0, log[102].Length);

			viewModel.Commands["RunProgressComputation"].Execute(null);
			// Starting another run clears the previous result and the log.
			Assert.Equal("", viewModel.Returned);
			Assert.Empty(viewModel.ComputationProgressLog);
			viewModel.Commands["Cancel"].Execute(null);
			WaitForEnd(viewModel);
		}
	}
}
