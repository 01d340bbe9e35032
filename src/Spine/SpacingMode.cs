/*
 * Three spacing modes available: Length, Fixed and the Percent mode.
 */
namespace Spine {
	public enum SpacingMode { Length, Fixed, Percent }
}
