namespace Spine {
	/// <summary>The values an attachment can be mixed between.</summary>
	public enum MixPose {
		/// <summary>The setup pose's values.</summary>
		Setup,
		/// <summary>The current value.</summary>
		Current,
		/// <summary>Mixing between the setup pose's values and the current value.</summary>
		CurrentLayered
	}
}
