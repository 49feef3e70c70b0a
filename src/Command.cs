using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace BrileTix {
	/// <summary>
	/// An ICommand that runs Action when executed and can run only while IsEnabled is true.
	/// </summary>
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

		private EventHandler h;

		public bool IsEnabled {
			get {
				return this._isEnabled;
			}

			set {
				this._isEnabled = value;
				// Changing IsEnabled raises CanExecuteChanged every time, even when the value
				// stays the same, so bound controls query CanExecute again.
				if (h != null) {
					h(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler CanExecuteChanged {
			add {
				EventHandler handler2;
				EventHandler h = this.h;
				// The handler is swapped in with compare-and-exchange and retried until no other
				// thread has changed the field in between, so concurrent subscribers are not lost.
				do {
					handler2 = h;
					EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
					h = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.h, handler3, handler2);
				} while (h != handler2);
			}
			remove {
				EventHandler handler2;
				EventHandler h = this.h;
				do {
					handler2 = h;
					EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
					h = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.h, handler3, handler2);
				} while (h != handler2);
			}
		}

		public Command(Action action) {
			Action = action;
		}
	}
}
