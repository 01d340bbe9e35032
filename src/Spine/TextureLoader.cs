/*
 * Contract to load a texture for an AtlasPage from a path, and unload it.
 */
namespace Spine {
	public interface TextureLoader {
		void Load (AtlasPage page, string path);
		void Unload (object texture);
	}
}
