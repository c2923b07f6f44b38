/*
 * Plays a keyframe clip through an AnimationPlayer. The player is built over skinning data that
 * has an identity bind pose for each of the 71 bones and no named clips, and it starts the clip at
 * time 0. Update advances the player, BoneTransforms reads its current pose, and setting
 * CurrentPosition restarts the clip at that time. The copy constructor gives a second player with
 * its own position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Meshes.SkinnedBodies;

namespace Quasar.ContentPipeline
{
    /// <summary>
    /// An animation of the 71 bones of an avatar, exported from Collada as keyframes.
    /// </summary>
    public class AvatarColladaAnimation
    {
        public const int BoneCount = 71;

        private AnimationClip clip;
        private AnimationPlayer player;

        public AvatarColladaAnimation(TimeSpan duration, List<Keyframe> keyframes)
        {
            clip = new AnimationClip(duration, keyframes);
            // One identity matrix per bone, 71 in all.
            List<Matrix> bindPose = new List<Matrix>();
            for (int i = 0; i < BoneCount; i++)
                bindPose.Add(Matrix.Identity);
            player = new AnimationPlayer(new SkinningData(new Dictionary<string, AnimationClip>(), bindPose), true);
            player.StartClip(clip, 0);
        }

        /// <summary>
        /// Another player of the same animation.
        /// </summary>
        public AvatarColladaAnimation(AvatarColladaAnimation other)
            : this(other.clip.Duration, other.clip.Keyframes)
        {
        }

        public TimeSpan CurrentPosition
        {
            get { return player.CurrentTime; }
            // Seeking restarts the clip at the given seconds: 1.5 s starts it at 1.5f.
            set { player.StartClip(clip, (float)value.TotalSeconds); }
        }

        public IList<Matrix> BoneTransforms { get { return player.GetBoneTransforms(); } }

        public void Update(TimeSpan elapsed, bool loop)
        {
            // Whether the clip wraps at its end is chosen on each call.
            player.Update(elapsed, loop);
        }
    }
}
