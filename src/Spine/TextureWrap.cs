/*
 * Three texture wrap modes: MirroredRepeat, ClampToEdge and plain Repeat.
 */
namespace Spine {
	public enum TextureWrap {
		MirroredRepeat,
		ClampToEdge,
		Repeat
	}
}
