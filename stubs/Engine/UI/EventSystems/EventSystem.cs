// Stand-in for the game engine's UnityEngine.EventSystems.EventSystem: the scene's input router.
// No raycasting of UI here: whether the pointer is over UI is what a test says (SetPointerOverGameObject).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        static bool s_AllPointersOver;
        static readonly HashSet<int> s_PointersOver = new HashSet<int>();

        GameObject m_CurrentSelected;

        // The enabled EventSystem. Every scene of the game holds one; when none is alive (scenes are not
        // written here) one is made on an object named "EventSystem".
        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    var go = new GameObject("EventSystem");
                    s_Current = go.AddComponent<EventSystem>();
                }
                return s_Current;
            }
            set
            {
                s_Current = value;
            }
        }

        // Stand-in specific (tests): the pointer counts as over UI for every pointer id (mouse and touches).
        public static void SetPointerOverGameObject(bool over)
        {
            s_AllPointersOver = over;
            s_PointersOver.Clear();
        }

        // Stand-in specific (tests): the pointer (mouse -1, or a touch's fingerId) counts as over UI.
        public static void SetPointerOverGameObject(int pointerId, bool over)
        {
            if (over)
            {
                s_PointersOver.Add(pointerId);
            }
            else
            {
                s_PointersOver.Remove(pointerId);
            }
        }

        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(-1);
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return s_AllPointersOver || s_PointersOver.Contains(pointerId);
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            m_CurrentSelected = selected;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (s_Current == null)
            {
                s_Current = this;
            }
        }

        protected override void OnDisable()
        {
            if (ReferenceEquals(s_Current, this))
            {
                s_Current = null;
            }
            base.OnDisable();
        }
    }
}
