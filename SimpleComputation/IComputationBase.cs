namespace SimpleComputation {
	/// <summary>
	/// What a computation shows whatever its result type: its progress, and a way to cancel it.
	/// </summary>
	public interface IComputationBase {
		ComputationProgress Progress { get; }
		void Cancel();
	}
}
