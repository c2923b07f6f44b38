// Stand-in for XNA 4.0's Xbox LIVE avatars (Microsoft.Xna.Framework.GamerServices: AvatarDescription,
// AvatarAnimation, AvatarRenderer), which MonoGame lacks. Avatars are drawn by the console, which is not rebuilt:
// a random description is random bytes, a profile's description is made from its gamertag, the renderer draws
// nothing, and a preset animation holds the bind pose.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType { Female = 0, Male = 1 }

    public enum AvatarBone { Root = 0 }

    public enum AvatarRendererState { Loading, Ready, Unavailable }

    public enum AvatarAnimationPreset
    {
        Celebrate, Clap, Wave, Stand0, Stand1, Stand2, Stand3, Stand4, Stand5, Stand6, Stand7,
        MaleAngry, FemaleAngry, MaleIdleCheckHand, FemaleIdleCheckNails, MaleConfused, FemaleConfused, MaleCry, FemaleCry,
        MaleLaugh, FemaleLaugh, MaleIdleLookAround, FemaleIdleLookAround, MaleIdleShiftWeight, FemaleIdleShiftWeight,
        MaleSurprised, FemaleShocked, MaleYawn, FemaleYawn
    }

    /// <summary>
    /// The face an avatar makes.
    /// </summary>
    public struct AvatarExpression
    {
    }

    public class AvatarDescription
    {
        const int DescriptionSize = 1021;
        static readonly Random random = new Random();

        AvatarDescription(byte[] description)
        {
            Description = description;
            BodyType = (AvatarBodyType)(description[0] & 1);
        }

        /// <summary>
        /// The bytes the console draws the avatar from.
        /// </summary>
        public byte[] Description { get; private set; }

        public AvatarBodyType BodyType { get; private set; }

        public static AvatarDescription CreateRandom()
        {
            byte[] bytes = new byte[DescriptionSize];
            random.NextBytes(bytes);
            return new AvatarDescription(bytes);
        }

        public static AvatarDescription CreateRandom(AvatarBodyType bodyType)
        {
            AvatarDescription description = CreateRandom();
            description.Description[0] = (byte)((description.Description[0] & ~1) | (int)bodyType);
            description.BodyType = bodyType;
            return description;
        }

        /// <summary>
        /// Gets the avatar of a gamer: the same one for the same gamertag.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            byte[] bytes = new byte[DescriptionSize];
            new Random(StableHash(gamer.Gamertag)).NextBytes(bytes);
            return CompletedAsyncResult.Complete(new AvatarDescription(bytes), callback, state);
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return CompletedAsyncResult.Value<AvatarDescription>(result);
        }

        static int StableHash(string text)
        {
            int hash = 17;
            foreach (char c in text)
                hash = hash * 31 + c;
            return hash;
        }
    }

    /// <summary>
    /// A preset animation of the 71 bones of an avatar; it holds the bind pose.
    /// </summary>
    public class AvatarAnimation : IDisposable
    {
        internal const int BoneCount = 71;
        readonly Matrix[] boneTransforms = new Matrix[BoneCount];

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            Preset = animationPreset;
            for (int i = 0; i < BoneCount; i++)
                boneTransforms[i] = Matrix.Identity;
        }

        public AvatarAnimationPreset Preset { get; private set; }

        public ReadOnlyCollection<Matrix> BoneTransforms { get { return new ReadOnlyCollection<Matrix>(boneTransforms); } }

        public TimeSpan CurrentPosition { get; set; }

        /// <summary>
        /// XNA gives the preset's play length; here it is always zero.
        /// </summary>
        public TimeSpan Length { get { return TimeSpan.Zero; } }

        public AvatarExpression Expression { get { return new AvatarExpression(); } }

        /// <summary>
        /// The loop argument is ignored, so CurrentPosition grows without wrapping, where XNA's
        /// Update wraps it within Length when looping.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            CurrentPosition += elapsedAnimationTime;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Draws an avatar; the console's renderer is not rebuilt, so it draws nothing.
    /// </summary>
    public class AvatarRenderer : IDisposable
    {
        readonly ReadOnlyCollection<Matrix> bindPose;

        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect)
        {
            Matrix[] pose = new Matrix[AvatarAnimation.BoneCount];
            for (int i = 0; i < pose.Length; i++)
                pose[i] = Matrix.Identity;
            bindPose = new ReadOnlyCollection<Matrix>(pose);
            World = View = Projection = Matrix.Identity;
        }

        /// <summary>
        /// Always Ready, where XNA's renderer reports Loading until the avatar is loaded.
        /// </summary>
        public AvatarRendererState State { get { return AvatarRendererState.Ready; } }

        public ReadOnlyCollection<Matrix> BindPose { get { return bindPose; } }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 LightColor { get; set; }
        public Vector3 LightDirection { get; set; }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        public void Dispose()
        {
        }
    }
}
