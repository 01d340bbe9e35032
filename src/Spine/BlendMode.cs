/*
 * Four blend modes: Normal, Additive, Multiply and Screen.
 */
namespace Spine {
	public enum BlendMode {
		Normal, Additive, Multiply, Screen
	}
}
