// Stand-in for the Spine Unity runtime's components (Spine.Unity): SkeletonDataAsset (animation
// names and lengths), SkeletonRenderer, SkeletonGraphic (runs its AnimationState on the engine's
// frames), MeshGenerator and the SpineAnimation attribute. Nothing is drawn.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        // Stand-in: length used for an animation whose length is not listed here.
        public static float DefaultAnimationDuration = 1f;

        public string[] animationNames = new string[0];
        public float[] animationDurations = new float[0];

        public float GetAnimationDuration(string animationName)
        {
            int i = Array.IndexOf(animationNames ?? new string[0], animationName);
            if (i >= 0 && animationDurations != null && i < animationDurations.Length)
            {
                return animationDurations[i];
            }
            return DefaultAnimationDuration;
        }

        internal static float DurationOf(SkeletonDataAsset asset, string animationName)
        {
            return asset != null ? asset.GetAnimationDuration(animationName) : DefaultAnimationDuration;
        }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        Skeleton skeleton;

        public Skeleton Skeleton
        {
            get
            {
                if (skeleton == null)
                {
                    skeleton = new Skeleton(skeletonDataAsset);
                }
                return skeleton;
            }
        }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;

        // Clones copy fields memberwise: ownerId tells a clone to build its own state.
        [NonSerialized] AnimationState state;
        [NonSerialized] Skeleton skeleton;
        [NonSerialized] int ownerId;

        public AnimationState AnimationState
        {
            get
            {
                Initialize();
                return state;
            }
        }

        public Skeleton Skeleton
        {
            get
            {
                Initialize();
                return skeleton;
            }
        }

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset; }
        }

        void Initialize()
        {
            int id = RuntimeHelpers.GetHashCode(this);
            if (state != null && ownerId == id)
            {
                return;
            }
            ownerId = id;
            SkeletonDataAsset asset = skeletonDataAsset;
            skeleton = new Skeleton(asset);
            state = new AnimationState(n => SkeletonDataAsset.DurationOf(asset, n));
            if (!string.IsNullOrEmpty(startingAnimation))
            {
                state.SetAnimation(0, startingAnimation, startingLoop);
            }
        }

        // Runs only while the component is enabled and its object active, as in the engine.
        void Update()
        {
            Initialize();
            state.Update(Time.deltaTime * timeScale);
        }
    }

    public class MeshGenerator
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute
    {
    }
}
