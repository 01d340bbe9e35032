/*
 * Three rotate modes available: Tangent, Chain and the ChainScale mode.
 */
namespace Spine {
	public enum RotateMode { Tangent, Chain, ChainScale }
}
