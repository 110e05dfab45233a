using System;
using System.ComponentModel;
using System.Threading;

namespace SimpleComputation {
	/// <summary>
	/// The state of a running computation. The computation updates it from its worker thread;
	/// PropertyChanged and the computation's later handlers are raised through the
	/// SynchronizationContext that started the run, in the order they happened.
	/// </summary>
	public class ComputationProgress : INotifyPropertyChanged {
		private readonly object gate = new object();
		private SynchronizationContext context;
		private bool cancelRequested;
		private bool cancelAllowed;
		internal Action<ProgressTick> updated;

		private bool isComputing;
		public bool IsComputing {
			get { return isComputing; }
		}

		private bool canCancel = true;
		public bool CanCancel {
			get { return canCancel; }
		}

		private string status;
		public string Status {
			get { return status; }
		}

		private int progress;
		public int Progress {
			get { return progress; }
		}

		private int length;
		public int Length {
			get { return length; }
		}

		private bool isIndeterminate;
		public bool IsIndeterminate {
			get { return isIndeterminate; }
		}

		public void UpdateStatus(string status) {
			Update(ref this.status, status, "Status");
		}

		public void UpdateLength(int length) {
			Update(ref this.length, length, "Length");
		}

		public void UpdateProgress(int progress) {
			Update(ref this.progress, progress, "Progress");
		}

		public void UpdateCanCancel(bool canCancel) {
			Update(ref this.canCancel, canCancel, "CanCancel");
		}

		public void UpdateIsIndeterminate(bool isIndeterminate) {
			Update(ref this.isIndeterminate, isIndeterminate, "IsIndeterminate");
		}

		public void ThrowIfCancellationRequested() {
			lock (gate) {
				if (cancelRequested)
					throw new OperationCanceledException();
			}
		}

		private void Update<TValue>(ref TValue field, TValue value, string propertyName) {
			ProgressTick tick;
			lock (gate) {
				field = value;
				tick = new ProgressTick(status, progress, length);
			}
			Raise(() => {
				RaisePropertyChanged(propertyName);
				var h = updated;
				if (h != null)
					h(tick);
			});
		}

		/// <summary>
		/// Called on the thread that starts the run, whose SynchronizationContext (if any) then
		/// raises every later event.
		/// </summary>
		internal void Start() {
			lock (gate) {
				context = SynchronizationContext.Current;
				isComputing = true;
				cancelAllowed = true;
			}
			Raise(() => RaisePropertyChanged("IsComputing"));
		}

		/// <summary>
		/// Accepted only while the work runs and CanCancel is true; a refused request is forgotten.
		/// </summary>
		internal void Cancel() {
			lock (gate) {
				if (cancelAllowed && canCancel)
					cancelRequested = true;
			}
		}

		/// <summary>
		/// Called when the work has ended: refuses later cancel requests, and tells whether one was
		/// accepted before.
		/// </summary>
		internal bool EndWork() {
			lock (gate) {
				cancelAllowed = false;
				return cancelRequested;
			}
		}

		internal void Stop() {
			lock (gate) {
				isComputing = false;
			}
			Raise(() => RaisePropertyChanged("IsComputing"));
		}

		internal void Raise(Action action) {
			var c = context;
			if (c == null)
				action();
			else
				c.Post(_ => action(), null);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void RaisePropertyChanged(string propertyName) {
			var h = PropertyChanged;
			if (h != null)
				h(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
