// Stand-in for the game engine's UnityEngine.Playables: src/Spine/Unity/Playables only imports the
// namespace, so it holds just the basic play-state types.
namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }
}
