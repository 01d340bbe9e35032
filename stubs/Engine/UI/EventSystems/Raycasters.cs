// Stand-in for the game engine's UI raycasters (BaseRaycaster, UnityEngine.UI.GraphicRaycaster): plain
// holders; nothing is raycast against UI here.
namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        public virtual Camera eventCamera
        {
            get { return null; }
        }
    }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UnityEngine.EventSystems.BaseRaycaster
    {
        public bool ignoreReversedGraphics = true;

        public override Camera eventCamera
        {
            get
            {
                Canvas canvas = GetComponent<Canvas>();
                if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                {
                    return null;
                }
                return canvas.worldCamera;
            }
        }
    }
}
