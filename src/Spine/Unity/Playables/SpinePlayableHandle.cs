/*
 * Declares a delegate type for handlers taking a single Event argument.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Spine.Unity.Playables {
	public delegate void SpineEventDelegate (Event e);
}
