// Stand-in for the Spine runtime's Skeleton, Event, EventData and AtlasPage (Spine): plain holders.
namespace Spine
{
    public class Skeleton
    {
        public Unity.SkeletonDataAsset Data;

        public Skeleton(Unity.SkeletonDataAsset data)
        {
            // A null data is accepted here, unlike Spine's Skeleton, which throws.
            Data = data;
        }
    }

    public class EventData
    {
        public string Name;

        public EventData(string name)
        {
            Name = name;
        }
    }

    public class Event
    {
        public EventData Data;
        public float Time;

        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }
    }

    public class AtlasPage
    {
        public string name;
        public int width, height;
    }
}
