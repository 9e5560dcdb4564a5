// Stand-in for the SkinningData, AnimationClip and Keyframe types of Microsoft's Skinned Model sample library
// (namespace SkinnedModel): the skeleton and animation clips a skinned model carries in its Tag.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    public class SkinningData
    {
        public SkinningData(Dictionary<string, AnimationClip> animationClips, List<Matrix> bindPose, List<Matrix> inverseBindPose, List<int> skeletonHierarchy)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
        }

        public Dictionary<string, AnimationClip> AnimationClips { get; private set; }

        // Each bone's transform relative to its parent when no clip moves it.
        public List<Matrix> BindPose { get; private set; }

        // From model space to each bone's space in the bind pose.
        public List<Matrix> InverseBindPose { get; private set; }

        // The parent of each bone (-1 for the root); parents come before their children.
        public List<int> SkeletonHierarchy { get; private set; }
    }

    public class AnimationClip
    {
        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }

        public TimeSpan Duration { get; private set; }

        // Sorted by Time.
        public List<Keyframe> Keyframes { get; private set; }
    }

    public class Keyframe
    {
        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        public int Bone { get; private set; }

        public TimeSpan Time { get; private set; }

        // The bone's transform relative to its parent from Time on.
        public Matrix Transform { get; private set; }
    }
}
