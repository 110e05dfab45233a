namespace SimpleComputation {
	/// <summary>
	/// The progress as it stood at one update.
	/// </summary>
	public class ProgressTick {
		private readonly string status;
		public string Status {
			get { return status; }
		}

		private readonly int progress;
		public int Progress {
			get { return progress; }
		}

		private readonly int length;
		public int Length {
			get { return length; }
		}

		public ProgressTick(string status, int progress, int length) {
			this.status = status;
			this.progress = progress;
			this.length = length;
		}
	}
}
