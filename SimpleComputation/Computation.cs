using System;
using System.Collections.Generic;
using System.Threading;

namespace SimpleComputation {
	/// <summary>
	/// Work that runs on a worker thread and reports its progress and outcome to handlers. Handlers
	/// of one kind run in the order they were added; start handlers run on the thread that calls
	/// RunAsync, all later ones through its SynchronizationContext.
	/// </summary>
	public abstract class Computation<T> : IComputationBase {
		private readonly List<Action> started = new List<Action>();
		private readonly List<Action<ProgressTick>> progressUpdated = new List<Action<ProgressTick>>();
		private readonly List<Action<T>> completed = new List<Action<T>>();
		private readonly List<Action> cancelled = new List<Action>();
		private readonly List<Action<Exception>> error = new List<Action<Exception>>();
		private readonly List<Action> finished = new List<Action>();

		private readonly ComputationProgress progress = new ComputationProgress();
		public ComputationProgress Progress {
			get { return progress; }
		}

		protected Computation() {
			progress.updated = tick => progressUpdated.Run(h => h(tick));
		}

		protected abstract T OnRun();

		public Computation<T> WhenStarted(Action handler) {
			started.Add(handler);
			return this;
		}

		public Computation<T> WhenProgressUpdated(Action<ProgressTick> handler) {
			progressUpdated.Add(handler);
			return this;
		}

		public Computation<T> WhenCompleted(Action<T> handler) {
			completed.Add(handler);
			return this;
		}

		public Computation<T> WhenCancelled(Action handler) {
			cancelled.Add(handler);
			return this;
		}

		public Computation<T> WhenError(Action<Exception> handler) {
			error.Add(handler);
			return this;
		}

		public Computation<T> WhenFinished(Action handler) {
			finished.Add(handler);
			return this;
		}

		public void RunAsync() {
			progress.Start();
			started.Run(h => h());
			ThreadPool.QueueUserWorkItem(_ => Run());
		}

		/// <summary>
		/// A cancel accepted before OnRun ends wins over its return or its throw.
		/// </summary>
		private void Run() {
			T result = default(T);
			Exception thrown = null;
			try {
				result = OnRun();
			} catch (Exception e) {
				thrown = e;
			}
			if (progress.EndWork())
				progress.Raise(() => cancelled.Run(h => h()));
			else if (thrown != null)
				progress.Raise(() => error.Run(h => h(thrown)));
			else
				progress.Raise(() => completed.Run(h => h(result)));
			progress.Stop();
			progress.Raise(() => finished.Run(h => h()));
		}

		public void Cancel() {
			progress.Cancel();
		}
	}

	/// <summary>
	/// A computation with no result.
	/// </summary>
	public abstract class Computation : Computation<Unit> {
		public static Computation<T> Create<T>(Func<ComputationProgress, T> function) {
			return new FunctionComputation<T>(function);
		}

		private class FunctionComputation<T> : Computation<T> {
			private readonly Func<ComputationProgress, T> function;

			public FunctionComputation(Func<ComputationProgress, T> function) {
				this.function = function;
			}

			protected override T OnRun() {
				return function(Progress);
			}
		}
	}
}
