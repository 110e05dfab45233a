/*
 * View model for a window that starts one of three sample computations and can cancel the one that
 * is running. Commands holds RelayCommands keyed by name. The run commands are enabled only while
 * no computation is computing, and Cancel only while one is computing and allows cancelling. Each
 * Run method builds a computation and passes it through Wrap, which attaches callbacks that reset
 * and fill Returned and the progress log. It then stores the result in CurrentComputation and
 * starts it with RunAsync. Commands re-query their enabled state when a computation starts or
 * finishes, and when its CanCancel changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using SimpleComputation;

namespace SimpleComputation.WpfDemo {
	public class MainViewModel : INotifyPropertyChanged {
		/// <summary>
		/// Holds progress ticks with the newest first, because Wrap inserts each one at index 0.
		/// The list is cleared when a wrapped computation starts.
		/// </summary>
		private ObservableCollection<ProgressTick> computationProgressLog = new ObservableCollection<ProgressTick>();
		public ObservableCollection<ProgressTick> ComputationProgressLog {
			get { return computationProgressLog; }
			set {
				if (computationProgressLog == value) return;
				computationProgressLog = value;
				RaisePropertyChanged("ComputationProgressLog");
			}
		}

		/// <summary>
		/// Built once in the constructor and exposed only through a getter, so callers look
		/// commands up by these fixed keys.
		/// </summary>
		private Dictionary<string, RelayCommand> commands;
		public Dictionary<string, RelayCommand> Commands {
			get { return commands; }
		}

		/// <summary>
		/// The predicates read the currentComputation field each time they are queried, so they
		/// follow whichever computation is current. Before any run, the run commands are enabled
		/// and Cancel is disabled.
		/// </summary>
		public MainViewModel() {
			commands = new Dictionary<string, RelayCommand> {
				{
					"RunSimpleComputation",
					new RelayCommand(
						() => RunSimpleComputation(),
						() => currentComputation == null || !currentComputation.Progress.IsComputing
					)
				}, {
					"RunExceptionComputation",
					new RelayCommand(
						() => RunExceptionComputation(),
						() => currentComputation == null || !currentComputation.Progress.IsComputing
					)
				}, {
					"RunProgressComputation",
					new RelayCommand(
						() => RunProgressComputation(),
						() => currentComputation == null || !currentComputation.Progress.IsComputing
					)
				}, {
					"Cancel",
					new RelayCommand(
						() => Cancel(),
						() => currentComputation != null && currentComputation.Progress.IsComputing && currentComputation.Progress.CanCancel
					)
				}
			};
		}

		/// <summary>
		/// The Run methods set this before calling RunAsync, so the command predicates already see
		/// the new computation when they are refreshed.
		/// </summary>
		private IComputationBase currentComputation;
		public IComputationBase CurrentComputation {
			get { return currentComputation; }
			set {
				if (currentComputation == value) return;
				currentComputation = value;
				RaisePropertyChanged("CurrentComputation");
			}
		}

		private string returned;
		public string Returned {
			get { return returned; }
			set {
				if (returned == value) return;
				returned = value;
				RaisePropertyChanged("Returned");
			}
		}

		/// <summary>
		/// Chains the fluent When* registrations onto comp and returns the result, which callers
		/// must keep and run. The start callbacks subscribe to Progress changes, clear Returned and
		/// the log, and refresh every command. Completion, cancellation and error each write their
		/// own message to Returned. The finish callbacks refresh the commands again and
		/// unsubscribe. The lambdas capture the comp argument itself.
		/// </summary>
		private Computation<T> Wrap<T>(Computation<T> comp) {
			return comp
				.WhenStarted(() => { // hook up events
					// Subscribing only on start means only a running computation pushes CanCancel
					// changes to the Cancel command.
					comp.Progress.PropertyChanged += Progress_PropertyChanged;
				})
				.WhenStarted(() => { // clean up display state
					Returned = "";
					ComputationProgressLog.Clear();
				})
				.WhenStarted(() => { // initial updates
					// Makes WPF ask every command's CanExecute again now that the computation has
					// started.
					Commands.Values.Run(c => c.RaiseCanExecuteChanged());
				})
				.WhenProgressUpdated(p => { // log progress
					ComputationProgressLog.Insert(0, p);
				})
				.WhenCompleted(r => { // log return value
					Returned = string.Format("The computation returned '{0}'.", r);
				})
				.WhenCancelled(() => { // log cancellation
					Returned = "The computation was cancelled.";
				})
				.WhenError(e => { // log error
					Returned = string.Format("Exception occurred: {0}.", e.Message);
				})
				.WhenFinished(() => {
					Commands.Values.Run(c => c.RaiseCanExecuteChanged());
				})
				.WhenFinished(() => { // unhook events
					// Unhooking stops a finished computation from keeping a reference to this view
					// model and from refreshing Cancel later.
					comp.Progress.PropertyChanged -= Progress_PropertyChanged;
				})
			;
		}

		/// <summary>
		/// Only CanCancel needs handling here, because it can change mid-run, as in
		/// RunProgressComputation. Start and finish are already covered by the Wrap callbacks.
		/// </summary>
		private void Progress_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "CanCancel")
				Commands["Cancel"].RaiseCanExecuteChanged();
		}


		private void RunSimpleComputation() {
			// Runs 100 steps of 20 ms, about two seconds in all, and reports progress 0 to 99
			// against a length of 100. The cancellation check in each step lets Cancel stop it
			// between steps.
			var comp = Wrap(Computation.Create(
				(ComputationProgress p) => {
					p.UpdateStatus("Computing something interesting...");
					p.UpdateLength(100);
					for (int i = 0; i < 100; i++) {
						Thread.Sleep(20);
						p.ThrowIfCancellationRequested();
						p.UpdateProgress(i);
						if (i == 77) p.UpdateStatus("Almost there...");
					}
					return 42; // answer to life, the universe, and everything
				}
			));

			// Assigned before RunAsync so that any command refresh triggered by the start
			// callbacks sees this computation.
			CurrentComputation = comp;
			comp.RunAsync();
		}

		private void RunExceptionComputation() {
			Computation<Unit> comp = Wrap(
				new ExceptionComputation()
			);

			CurrentComputation = comp;
			comp.RunAsync();
		}

		private void RunProgressComputation() {
			// Unlike the other runs, this one is built first and wrapped afterwards. After a
			// two-second pause, it runs 100 steps of 35 ms with CanCancel false, reporting i + 1
			// so that progress ends at 100. It then re-enables cancelling, switches to
			// indeterminate, and works two more seconds.
			Computation<string> comp = Computation.Create(
				(ComputationProgress p) => {
					Thread.Sleep(2000);
					p.UpdateStatus("Here's some critical progress (can't cancel)...");
					p.UpdateLength(100);
					// While CanCancel is false, the Cancel command's predicate returns false.
					p.UpdateCanCancel(false);
					for (int i = 0; i < 100; i++) {
						Thread.Sleep(35);
						p.ThrowIfCancellationRequested();
						p.UpdateProgress(i + 1);
						if (i == 77) p.UpdateStatus("Almost there...");
					}
					p.UpdateCanCancel(true);
					p.UpdateIsIndeterminate(true);
					p.UpdateStatus("And it's gone, just like that. Also, can cancel...");
					Thread.Sleep(1000);
					p.UpdateStatus("Doing some more stuff...");
					Thread.Sleep(1000);
					return "something interesting";
				}
			);

			// The wrapped result replaces comp, and that is the computation that is stored and
			// run.
			comp = Wrap(comp);

			CurrentComputation = comp;
			comp.RunAsync();
		}

		private void Cancel() {
			// Null before any computation has been started.
			if (CurrentComputation != null)
				CurrentComputation.Cancel();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void RaisePropertyChanged(string propertyName) {
			// Copying the handler to a local keeps the null check and the call on the same
			// delegate, even if a subscriber leaves in between.
			var h = PropertyChanged;
			if (h != null)
				h(this, new PropertyChangedEventArgs(propertyName));
		}

	}
}
