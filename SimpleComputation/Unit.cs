namespace SimpleComputation {
	/// <summary>
	/// The result of a computation that has no result.
	/// </summary>
	public struct Unit {
	}
}
