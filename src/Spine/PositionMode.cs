/*
 * Two position modes, a Fixed value or a Percent value.
 */
namespace Spine {
	public enum PositionMode { Fixed, Percent }
}
