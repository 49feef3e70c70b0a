/*
 * Wraps a parameterless Action as a WPF ICommand whose availability is a settable flag: setting
 * IsEnabled raises CanExecuteChanged so bound controls query CanExecute again, and Execute ignores
 * its parameter and does nothing when Action is null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace BrileTix {
	public class Command : ICommand {

		private bool _isEnabled;
		public Action Action { get; set; }

		public void Execute(object parameter) {
			if (Action != null) {
				Action();
			}
		}

		public bool CanExecute(object parameter) {
			return this.IsEnabled;
		}

		private EventHandler _canExecuteChanged;

		public bool IsEnabled {
			get {
				return this._isEnabled;
			}

			set {
				// Raised on every assignment, even of an unchanged value; a new Command starts
				// disabled because the field defaults to false.
				this._isEnabled = value;
				if (_canExecuteChanged != null) {
					_canExecuteChanged(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler CanExecuteChanged {
			add {
				// Retries the combine until no other thread replaced the delegate in between.
				EventHandler expected;
				EventHandler current = this._canExecuteChanged;
				do {
					expected = current;
					EventHandler combined = (EventHandler)Delegate.Combine(expected, value);
					current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._canExecuteChanged, combined, expected);
				} while (current != expected);
			}
			remove {
				EventHandler expected;
				EventHandler current = this._canExecuteChanged;
				do {
					expected = current;
					EventHandler remaining = (EventHandler)Delegate.Remove(expected, value);
					current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._canExecuteChanged, remaining, expected);
				} while (current != expected);
			}
		}

		public Command(Action action) {
			Action = action;
		}
	}
}
