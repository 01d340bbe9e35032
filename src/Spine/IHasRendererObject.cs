/*
 * Contract for types exposing a RendererObject typed as plain object.
 */
using UnityEngine;

namespace Spine {
	public interface IHasRendererObject {
		object RendererObject { get; }
	}
}
