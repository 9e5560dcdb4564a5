// Stand-in for the AnimationPlayer of Microsoft's Skinned Model sample library (namespace SkinnedModel): plays
// one clip, looping, and gives each bone's local and skinning transform.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    public class AnimationPlayer
    {
        readonly SkinningData skinningData;
        readonly Matrix[] boneTransforms;
        readonly Matrix[] worldTransforms;
        readonly Matrix[] skinTransforms;
        AnimationClip clip;
        TimeSpan time;
        int nextKeyframe;

        public AnimationPlayer(SkinningData skinningData)
        {
            this.skinningData = skinningData;
            int bones = skinningData.BindPose.Count;
            boneTransforms = new Matrix[bones];
            worldTransforms = new Matrix[bones];
            skinTransforms = new Matrix[bones];
        }

        public void StartClip(AnimationClip clip)
        {
            this.clip = clip;
            time = TimeSpan.Zero;
            nextKeyframe = 0;
            skinningData.BindPose.CopyTo(boneTransforms, 0);
        }

        // Moves the clip to the given time (or on by it), wrapping past the end, then recomputes the transforms.
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform)
        {
            long ticks = (relativeToCurrentTime ? this.time + time : time).Ticks;
            long duration = clip.Duration.Ticks;
            // Wraps any time, negative or many durations on, into the clip by modulo; the Skinned
            // Model sample's player subtracts the duration only once for relative time and throws
            // ArgumentOutOfRangeException for a time outside the clip.
            TimeSpan wrapped = TimeSpan.FromTicks((ticks % duration + duration) % duration);
            if (wrapped < this.time)
            {
                nextKeyframe = 0;
                skinningData.BindPose.CopyTo(boneTransforms, 0);
            }
            this.time = wrapped;
            List<Keyframe> keyframes = clip.Keyframes;
            while (nextKeyframe < keyframes.Count && keyframes[nextKeyframe].Time <= wrapped)
            {
                boneTransforms[keyframes[nextKeyframe].Bone] = keyframes[nextKeyframe].Transform;
                nextKeyframe++;
            }
            for (int bone = 0; bone < boneTransforms.Length; bone++)
            {
                int parent = skinningData.SkeletonHierarchy[bone];
                worldTransforms[bone] = boneTransforms[bone] * (parent < 0 ? rootTransform : worldTransforms[parent]);
                skinTransforms[bone] = skinningData.InverseBindPose[bone] * worldTransforms[bone];
            }
        }

        public Matrix[] GetBoneTransforms()
        {
            return boneTransforms;
        }

        public Matrix[] GetSkinTransforms()
        {
            return skinTransforms;
        }
    }
}
