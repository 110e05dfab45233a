/*
 * ICommand that forwards Execute and CanExecute to delegates given at construction, ignoring the
 * command parameter. WPF learns that CanExecute may have changed only when the owner calls
 * RaiseCanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace SimpleComputation.WpfDemo {
	public class RelayCommand : ICommand {
		private Action onExecute;
		private Func<bool> canExecute;

		public bool CanExecute(object parameter) {
			return canExecute();
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter) {
			onExecute();
		}

		public RelayCommand(Action onExecute, Func<bool> canExecute) {
			this.onExecute = onExecute;
			this.canExecute = canExecute;
		}

		/// <summary>
		/// Without a predicate, the command is always executable.
		/// </summary>
		public RelayCommand(Action onExecute)
			: this(onExecute, () => true) {

		}

		public void RaiseCanExecuteChanged() {
			var h = CanExecuteChanged;
			if (h != null)
				h(this, EventArgs.Empty);
		}
	}
}
