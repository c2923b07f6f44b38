using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.Meshes.SkinnedBodies
{
    /// <summary>
    /// A bone's transform from a time of an animation on.
    /// </summary>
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
        public Matrix Transform { get; private set; }
    }

    /// <summary>
    /// An animation: keyframes in time order over a duration.
    /// </summary>
    public class AnimationClip
    {
        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }

        public TimeSpan Duration { get; private set; }
        public List<Keyframe> Keyframes { get; private set; }
    }

    /// <summary>
    /// The skeleton of a skinned model (its bind pose) and its animations by name; a model carries it in its Tag.
    /// </summary>
    public class SkinningData
    {
        public SkinningData(Dictionary<string, AnimationClip> animationClips, List<Matrix> bindPose)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
        }

        public Dictionary<string, AnimationClip> AnimationClips { get; private set; }
        public List<Matrix> BindPose { get; private set; }
    }

    /// <summary>
    /// Plays an animation clip: each bone takes the transform of its last keyframe reached, from its bind pose on.
    /// </summary>
    public class AnimationPlayer
    {
        private SkinningData skinningData;
        private AnimationClip clip;
        private TimeSpan time;
        private int keyframe;
        private Matrix[] boneTransforms;

        public AnimationPlayer(SkinningData skinningData, bool loop)
        {
            this.skinningData = skinningData;
            // ToArray copies the bind pose, so the player's changes never reach the shared
            // SkinningData.
            boneTransforms = skinningData.BindPose.ToArray();
        }

        public TimeSpan CurrentTime { get { return time; } }

        public void StartClip(AnimationClip clip, float timeOffset)
        {
            this.clip = clip;
            time = TimeSpan.Zero;
            keyframe = 0;
            // The bones go back to the bind pose, because bones without keyframes in the new clip
            // would otherwise keep transforms from the old one.
            skinningData.BindPose.CopyTo(boneTransforms);
            // The clip starts timeOffset seconds in, and wraps when that lies past its end.
            Update(TimeSpan.FromSeconds(timeOffset), true);
        }

        /// <summary>
        /// Moves the clip on by the time, from its start again when it loops past its end.
        /// </summary>
        public void Update(TimeSpan elapsed, bool loop)
        {
            if (clip == null)
                return;
            time += elapsed;
            // Past the end, a looping clip wraps by its duration, so 2.5 s into a 2 s clip gives
            // 0.5 s. A clip of zero length, or one not looping, stops at its end.
            if (time >= clip.Duration)
            {
                if (loop && clip.Duration > TimeSpan.Zero)
                {
                    time = TimeSpan.FromTicks(time.Ticks % clip.Duration.Ticks);
                    // Keyframes are only ever read forward, so a wrap replays them from the start
                    // on top of the bind pose.
                    keyframe = 0;
                    skinningData.BindPose.CopyTo(boneTransforms);
                }
                else
                    time = clip.Duration;
            }
            // Each keyframe reached is applied once in list order, so the list must be sorted by
            // time. A later keyframe for a bone replaces an earlier one.
            while (keyframe < clip.Keyframes.Count && clip.Keyframes[keyframe].Time <= time)
            {
                Keyframe key = clip.Keyframes[keyframe++];
                // There is no blending between keyframes; the bone jumps to the keyframe's
                // transform. Bone must index into the bind pose.
                boneTransforms[key.Bone] = key.Transform;
            }
        }

        public Matrix[] GetBoneTransforms()
        {
            // This returns the array itself, not a copy, so the next Update or StartClip changes
            // it.
            return boneTransforms;
        }
    }
}
