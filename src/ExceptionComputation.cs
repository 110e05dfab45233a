/*
 * Reports a status, sleeps three seconds, then throws InvalidOperationException, so it never
 * produces its Unit result.
 */
using System;
using System.Threading;

namespace SimpleComputation.WpfDemo {
	class ExceptionComputation : Computation {
		protected override Unit OnRun() {
			Progress.UpdateStatus("I am going to throw an exception in 3 seconds. Quickly, cancel me... ");
			Thread.Sleep(3000);

			throw new InvalidOperationException("Oops");
		}
	}
}
