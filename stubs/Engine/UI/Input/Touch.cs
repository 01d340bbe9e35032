// Stand-in for the game engine's Touch and TouchPhase: one finger's state in a frame.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }

        // Stand-in specific: a touch in one call, for tests.
        public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default(Vector2), int tapCount = 1)
        {
            this.fingerId = fingerId;
            this.position = position;
            this.rawPosition = position;
            this.deltaPosition = deltaPosition;
            this.deltaTime = 0f;
            this.tapCount = tapCount;
            this.phase = phase;
            this.pressure = 1f;
        }
    }
}
