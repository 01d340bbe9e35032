/*
 * Two mix directions, In and Out, for blending animation values.
 */
namespace Spine {
	public enum MixDirection {
		In, Out
	}
}
