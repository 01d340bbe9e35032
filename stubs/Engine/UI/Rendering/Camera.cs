// Stand-in for the game engine's Camera: a plain pinhole projection (vertical fieldOfView, or
// orthographicSize) from the camera object's transform onto a Screen.width x Screen.height screen.
// Nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }

        // The first enabled camera on an active object tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (!camera.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (camera.gameObject.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                    if (first == null)
                    {
                        first = camera;
                    }
                }
                return first;
            }
        }

        public float aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        // Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
        Vector2 HalfExtent(float distance)
        {
            float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        // Screen pixels (x, y) to -1..1 across the view.
        Vector2 ScreenToNdc(Vector3 p)
        {
            return new Vector2(p.x / Screen.width * 2f - 1f, p.y / Screen.height * 2f - 1f);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector2 ndc = ScreenToNdc(position);
            Quaternion rot = transform.rotation;
            if (orthographic)
            {
                Vector2 half = HalfExtent(1f);
                Vector3 local = new Vector3(ndc.x * half.x, ndc.y * half.y, nearClipPlane);
                return new Ray(transform.position + rot * local, rot * Vector3.forward);
            }
            Vector2 h = HalfExtent(1f);
            Vector3 dir = new Vector3(ndc.x * h.x, ndc.y * h.y, 1f);
            return new Ray(transform.position + rot * (dir * nearClipPlane), rot * dir);
        }

        // position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 ndc = ScreenToNdc(position);
            Vector2 half = HalfExtent(position.z);
            Vector3 local = new Vector3(ndc.x * half.x, ndc.y * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        // Screen pixels, with z the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtent(local.z);
            float x = half.x != 0f ? local.x / half.x : 0f;
            float y = half.y != 0f ? local.y / half.y : 0f;
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, local.z);
        }
    }
}
