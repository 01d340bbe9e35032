/*
 * Minimal contract for anything with a parameterless Update method.
 */
namespace Spine {
	public interface IUpdatable {
		void Update();
	}
}
