/*
 * Keeps one avatar's appearance and skeleton pose and draws it through an AvatarRenderer. An
 * animation can come from one of three sources: a built-in preset, a clip in a skinned Model, or
 * an AvatarColladaAnimation. A Start call picks the source and can first copy the running
 * animation into the second set of fields, so that Update cross-fades from the old pose to the new
 * one over BlendTime. Update advances the timers each frame and writes any blended pose into the
 * bones array. RenderMaterial then draws whichever pose array is current. The description can be
 * random, fixed, or can follow a player index; changing it disposes the renderer and builds a new
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Meshes.SkinnedBodies;
using Quasar.ContentPipeline;

namespace Quasar.GameUtils.XBLIG.Avatar
{
    /// <summary>
    /// A Mesh whose drawing is done by an AvatarRenderer instead of its own geometry; materials[0]
    /// supplies the ambient colour, and the shader is used only for the debug bone lines.
    /// </summary>
    public class Avatar : Mesh
    {
        /// <summary>
        /// Says which fields hold the active pose: animation for BuiltIn, skinnedAnimationPlayer
        /// plus bones for SkinnedModel, and currentColladaAnimation for Collada.
        /// </summary>
        public enum AnimationType
        {
            BuiltIn,
            SkinnedModel,
            Collada
        }

        /// <summary>
        /// Parent index of each bone, with -1 at the root entry 0. GetBone and DrawWireframeBones
        /// follow it from a child up to the root. DrawWireframeBones also needs every parent index
        /// to be lower than its child's index, because a parent's matrix must be built before its
        /// children read it. Traced example: bone 5 has parent 1, and bone 1 has parent 0.
        /// </summary>
        private static int[] parentBones = new int[] 
        {
            -1,
			 0,  0,  0,  0,  1,  2,  2,  3,  3,  1,  6,
			 5,  6,  5,  8,  5,  8,  5, 14, 12, 11, 16,
			15, 14, 20, 20, 20, 22, 22, 22, 25, 25, 25,
			28, 28, 28, 33, 33, 33, 33, 33, 33, 33, 36,
			36, 36, 36, 36, 36, 36, 37, 38, 39, 40, 43,
			44, 45, 46, 47, 50, 51, 52, 53, 54, 55, 56,
			57, 58, 59, 60
        };

        /// <summary>
        /// Fallback bind-pose matrices, one per bone in the same order as parentBones. BindPoses
        /// returns them until the renderer reports Ready, and DrawWireframeBones always uses them.
        /// </summary>
        private static Matrix[] bindPoses = new Matrix[] 
        {
			new Matrix(-1.06f, 4.517219e-16f, 1.263618e-07f, 0f,
				       4.560241e-16f, 1.05f, -2.059464e-16f, 0f,
				       -1.263618e-07f, -2.040034e-16f, -1.06f, 0f,
				       1.00638e-06f, 0.7929635f, -0.00918531f, 1f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				        0f, 1f, -2.067951e-25f, 0f, 
				        4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				        0f, 0f, -2.910383e-11f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.09005711f, -0.1072717f, 0.008671193f, 1f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       -0.09005711f, -0.1072717f, 0.008671193f, 0.9999999f),

			 new Matrix(0.9f, 0f, -3.929107e-25f, 0f, 
				       0f, 1f, -1.964554e-25f, 0f, 
				       3.722312e-25f, 2.067951e-25f, 0.95f, 0f, 
				       0f, 0.03059953f, -2.910383e-11f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0f, 0.09179866f, -0.007715893f, 0.9999999f),

			 new Matrix(1f, 0f, 0f, 0f, 
				       0f, 1f, 0f, 0f, 
				       0f, 0f, 1f, 0f, 
				       -7.070368e-06f, -0.2687335f, -0.01300271f, 0.9999999f),

			 new Matrix(0.85f, 0f, 0f, 0f, 
				       0f, 1f, 0f, 0f, 
				       0f, 0f, 0.85f, 0f,
				       0f, -0.1343725f, -0.006499312f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 4.135903e-25f, 0f, 
				       -4.135903e-25f, 1f, 0f, 0f, 
				       -4.135903e-25f, 0f, 1f, 0f, 
				       -7.070368e-06f, -0.2687335f, -0.01300271f, 0.9999999f),

			 new Matrix(0.85f, 4.135903e-25f, 3.515517e-25f, 0f, 
				       -3.515517e-25f, 1f, 0f, 0f, 
				       -3.515517e-25f, 0f, 0.85f, 0f, 
				       0f, -0.1343725f, -0.006499312f, 0.9999999f),

			 new Matrix(0.8f, 0f, -3.308722e-25f, 0f, 
				       0f, 1f, -1.654361e-25f, 0f, 
				       3.308722e-25f, 2.067951e-25f, 0.8f, 0f, 
				       0f, 0.06119912f, -0.005143928f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.005812414f, -0.2596922f, -0.02537671f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.007403408f, 0.1224214f, 0.01426828f, 0.9999999f),

			 new Matrix(0.85f, 0f, -3.515517e-25f, 0f, 
				       0f, 1f, -1.757759e-25f, 0f, 
				       3.515517e-25f, 2.067951e-25f, 0.85f, 0f, 
				       0.002913281f, -0.1298461f, -0.01268019f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0f, 0.1737709f, -0.01882024f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.00579828f, -0.2596922f, -0.02537671f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       -0.007403407f, 0.1224214f, 0.01426828f, 0.9999999f),

			 new Matrix(0.85f, 4.135903e-25f, 0f, 0f, 
				       -3.515517e-25f, 1f, -1.757759e-25f, 0f,
				       0f, 2.067951e-25f, 0.85f, 0f, 
				       -0.00289914f, -0.1298461f, -0.01268019f, 0.9999999f),

			 new Matrix(0.95f, 0f, -3.722312e-25f, 0f, 
				       0f, 1f, -1.861156e-25f, 0f, 
				       3.929107e-25f, 2.067951e-25f, 0.9f, 0f, 
				       0f, 0.04343986f, -0.004703019f, 0.9999999f),

			 new Matrix(0.95f, 0f, -3.929107e-25f, 0f, 
				       0f, 0.95f, -1.964554e-25f, 0f, 
				       3.929107e-25f, 1.964554e-25f, 0.95f, 0f, 
				       -7.071068e-06f, 0.1183337f, 0.02284149f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.1176131f, 5.775504e-05f, -0.0279201f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.007855958f, -0.1010247f, 0.1342524f, 1f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.117613f, 5.775318e-05f, -0.0279201f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.007855952f, -0.1010247f, 0.1342524f, 0.9999999f),

			 new Matrix(0.85f, 0f, -3.515517e-25f, 0f, 
				       0f, 1f, -1.757759e-25f, 0f, 
				       3.515517e-25f, 2.067951e-25f, 0.85f, 0f, 
				       -7.071068e-06f, 0.03944456f, 0.007605664f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.1696066f, -0.003995299f, 0.0005878786f, 0.9999999f),

			 new Matrix(1f, 0f, -3.515517e-25f, 0f, 
				       0f, 0.85f, -1.757759e-25f, 0f,
				       4.135903e-25f, 1.757759e-25f, 0.85f, 0f, 
				       0.0848033f, -0.00199765f, 0.0002898554f, 0.9999999f),

			 new Matrix(1f, 0f, -3.515517e-25f, 0f, 
				       0f, 0.85f, -1.757759e-25f, 0f,
				       4.135903e-25f, 1.757759e-25f, 0.85f, 0f, 
				       0f, 0f, -5.820766e-11f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f,
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.1696066f, -0.003995301f, 0.0005878787f, 0.9999999f),

			 new Matrix(1f, 3.515517e-25f, 0f, 0f, 
				       -4.135903e-25f, 0.85f, -1.757759e-25f, 0f, 
				       0f, 1.757759e-25f, 0.85f, 0f, 
				       -0.08480332f, -0.001997652f, 0.0002898555f, 0.9999999f),

			 new Matrix(1f, 3.515517e-25f, 0f, 0f, 
				       -4.135903e-25f, 0.85f, -1.757759e-25f, 0f, 
				       0f, 1.757759e-25f, 0.85f, 0f, 
				       0f, -1.862645e-09f, 0f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.1027992f, -0.002424836f, 0.001567673f, 0.9999999f),

			 new Matrix(1f, 0f, -3.515517e-25f, 0f,
				       0f, 0.85f, -1.757759e-25f, 0f, 
				       4.135903e-25f, 1.757759e-25f, 0.85f, 0f, 
				       0.07710293f, -0.001824439f, 0.001175754f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.1541988f, -0.003637314f, 0.002347426f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.1027992f, -0.002424838f, 0.001567673f, 0.9999999f),

			 new Matrix(1f, 3.515517e-25f, 0f, 0f, 
				       -4.135903e-25f, 0.85f, -1.757759e-25f, 0f,
				       0f, 1.757759e-25f, 0.85f, 0f, 
				       -0.07710292f, -0.00182444f, 0.001175754f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.1541988f, -0.003637316f, 0.002347426f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.1083924f, -0.02864808f, 0.04242924f, 1f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.1101885f, -0.02752805f, 0.01115742f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.1034568f, -0.03065729f, -0.01861204f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.09029046f, -0.03503358f, -0.04665053f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.07399872f, -0.1849946f, 4.082802e-06f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.1110087f, -0.1110014f, 4.082802e-06f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0f, 0f, 0.009895937f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f,
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.1083924f, -0.02864808f, 0.04242924f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.1101884f, -0.02752805f, 0.01115742f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.1034568f, -0.03065729f, -0.01861204f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.09029045f, -0.03503358f, -0.04665053f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.07399871f, -0.1849946f, 4.08286e-06f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f,
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.1110087f, -0.1110014f, 4.08286e-06f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       0f, -1.862645e-09f, 0.009895937f, 0.9999999f),

			 new Matrix(1f, 0f, 0f, 0f, 
				       0f, 1f, 0f, 0f,
				       0f, 0f, 1f, 0f, 
				       0.04690241f, -1.862645e-09f, 0.0003796703f, 1f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.04973078f, 0f, -1.224695e-05f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f,
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.04768014f, 0f, -0.000355173f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.04028386f, 0f, -0.0003551769f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.06541445f, -0.03722751f, 0.04949193f, 1f),

			 new Matrix(1f, 4.135903e-25f, 4.135903e-25f, 0f, 
				       -4.135903e-25f, 1f, 0f, 0f, 
				       -4.135903e-25f, 0f, 1f, 0f, 
				       -0.04690242f, 0f, 0.0003796704f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.04973083f, -1.862645e-09f, -1.224689e-05f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f,
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.04768026f, -1.862645e-09f, -0.0003551729f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f,
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.04028386f, -1.862645e-09f, -0.0003551766f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.06542858f, -0.03722751f, 0.04949194f, 0.9999999f),

			 new Matrix(1f, 0f, 0f, 0f,
				       0f, 1f, 0f, 0f, 
				       0f, 0f, 1f, 0f,
				       0.03380674f, -1.862645e-09f, 1.224864e-05f, 1f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.03515738f, 0f, -5.820766e-11f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.03452808f, 0f, 1.22448e-05f, 0.9999999f),

			 new Matrix(1f, 0f, -4.135903e-25f, 0f, 
				       0f, 1f, -2.067951e-25f, 0f, 
				       4.135903e-25f, 2.067951e-25f, 1f, 0f, 
				       0.02958536f, 0f, -2.328306e-10f, 0.9999999f),

			 new Matrix(1f, 0f, 0f, 0f, 
				       0f, 1f, 0f, 0f,
				       0f, 0f, 1f, 0f, 
				       0.03209555f, -0.01738984f, 0.01951019f, 1f),

			 new Matrix(1f, 4.135903e-25f, 4.135903e-25f, 0f, 
				       -4.135903e-25f, 1f, 0f, 0f,
				       -4.135903e-25f, 0f, 1f, 0f, 
				       -0.03380674f, 0f, 1.22487e-05f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.03515732f, -1.862645e-09f, 0f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.03452795f, -1.862645e-09f, 1.224491e-05f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 0f, 0f, 
				       -4.135903e-25f, 1f, -2.067951e-25f, 0f, 
				       0f, 2.067951e-25f, 1f, 0f, 
				       -0.02958536f, -1.862645e-09f, 0f, 0.9999999f),

			 new Matrix(1f, 4.135903e-25f, 4.135903e-25f, 0f, 
				       -4.135903e-25f, 1f, 0f, 0f, 
				       -4.135903e-25f, 0f, 1f, 0f,
				       -0.03209561f, -0.01738983f, 0.01951019f, 0.9999999f)
        };

        /// <summary>
        /// True between a Start call and StopAnimation or ResetAnimation. While it is false, Update
        /// advances the clips by zero time, so the pose holds still.
        /// </summary>
        private bool isAnimating = false;

        /// <summary>
        /// Length of a cross-fade, in the same units as Timer.TotalTime. The fade weight is the
        /// time since blendStart divided by this value.
        /// </summary>
        public int BlendTime
        {
            get { return blendTime; }
            set { blendTime = value; }
        }
        private int blendTime = 250;
        /// <summary>
        /// Timer.TotalTime taken when PrepareBlend captured the outgoing animation.
        /// </summary>
        long blendStart = 0;
        /// <summary>
        /// While set, the bones array holds the mixed pose, and both Bones and RenderMaterial use
        /// it instead of the active source.
        /// </summary>
        bool isBlending = false;

        public bool IsAnimating
        {
            get { return isAnimating; }
        }

        /// <summary>
        /// When false, Update leaves every clip at its current position but still runs the
        /// blending. This lets a caller drive CurrentPosition by itself.
        /// </summary>
        public bool UpdateAnimation
        {
            get { return updateAnimation; }
            set { updateAnimation = value; }
        }
        bool updateAnimation = true;

        public bool IsLoopingAnimation
        {
            get { return isLoopingAnimation; }
            set { isLoopingAnimation = value; }
        }
        bool isLoopingAnimation = true;
        /// <summary>
        /// Looping flag of the outgoing animation, kept so it keeps looping or stopping the same
        /// way while the fade runs.
        /// </summary>
        bool isLoopingAnimation2 = true;

        public AnimationType CurrentAnimationType
        {
            get { return currentAnimationType; }
        }
        AnimationType currentAnimationType;
        /// <summary>
        /// Source type of the outgoing animation during a blend; it picks which of animation2,
        /// bones2 or currentColladaAnimation2 feeds the mix.
        /// </summary>
        AnimationType currentAnimationType2;

        /// <summary>
        /// Model whose Bones collection RenderMaterial walks when it turns the player's transforms
        /// into avatar bones.
        /// </summary>
        Model currentSkinnedModel;

        /// <summary>
        /// True when the description came from AvatarDescriptionManager.FetchDescription.
        /// SetDescription then gives it back to the manager when it is replaced.
        /// </summary>
        bool descriptionIsRandom;

        public AvatarDescription Description
        {
            get { return description; }
        }
        AvatarDescription description;

        public Quasar.ContentPipeline.AvatarColladaAnimation CurrentColladaAnimation
        {
            get { return currentColladaAnimation; }
        }

        public AvatarAnimationPreset CurrentAnimationPreset
        {
            get { return currentAnimationPreset; }
        }

        Quasar.ContentPipeline.AvatarColladaAnimation currentColladaAnimation;
        /// <summary>
        /// Outgoing Collada animation during a blend; the reference is kept so that Update can keep
        /// advancing it.
        /// </summary>
        Quasar.ContentPipeline.AvatarColladaAnimation currentColladaAnimation2;
        AvatarAnimationPreset currentAnimationPreset;
        AvatarAnimationPreset currentAnimationPreset2;
        /// <summary>
        /// Built again on each skinned-model start, and advanced in Update only when the current
        /// type is SkinnedModel.
        /// </summary>
        AnimationPlayer skinnedAnimationPlayer;
        AvatarAnimation animation;
        AvatarAnimation animation2;
        float animationSpeed = 1f;
        AvatarExpression expression;
        /// <summary>
        /// Output of the blend, and also the pose built from the skinned model. Each entry holds
        /// rotation and translation only, because both writers drop scale.
        /// </summary>
        Matrix[] bones = new Matrix[AvatarColladaAnimation.BoneCount];
        /// <summary>
        /// Frozen copy of the skinned pose, taken when a blend starts from a skinned-model
        /// animation. It is never advanced, so the fade starts from a still pose.
        /// </summary>
        Matrix[] bones2 = new Matrix[AvatarColladaAnimation.BoneCount];
        /// <summary>
        /// Two vertices per bone, making one line from the bone to its parent, for the LineList
        /// drawn by DrawWireframeBones.
        /// </summary>
        Quasar.Global.Vertex.VertexPositionColor[] vertices = new Quasar.Global.Vertex.VertexPositionColor[AvatarColladaAnimation.BoneCount * 2];
        /// <summary>
        /// Scratch list of accumulated bone matrices. It is cleared and refilled on each wireframe
        /// draw, so no new list is made per frame.
        /// </summary>
        List<Matrix> matrices = new List<Matrix>();
        AvatarRenderer Renderer;
        /// <summary>
        /// Set once RenderMaterial has turned the skinned player's transforms into bones. Update
        /// clears it, so the conversion runs at most once per update, however many times the avatar
        /// is drawn.
        /// </summary>
        bool updatedBones;

        /// <summary>
        /// Clock for animation steps and blend timing. Without an assigned timer it falls back to
        /// Global.Timer.DefaultTimer, so setting null goes back to the default.
        /// </summary>
        public Quasar.Global.Timer Timer
        {
            get 
            {
                if (timer == null)
                    return Global.Timer.DefaultTimer;
                return timer; 
            }
            set { timer = value; }
        }
        Global.Timer timer;

        /// <summary>
        /// When set, Update checks which gamer is signed in at playerIndex and reloads the
        /// description when that gamer changes.
        /// </summary>
        bool monitorizePlayerIndex = false;
        PlayerIndex playerIndex;
        /// <summary>
        /// Gamer seen on the last check; a different reference in Update counts as a sign-in
        /// change.
        /// </summary>
        Quasar.GameUtils.Game.ISignedInGamer lastGamer;

        #region Start..Reset..Stop

        /// <summary>
        /// Maps a gender-neutral preset to the built-in preset for the body type. Female picks the
        /// female variant, and any other body type picks the male one. Presets that exist in only
        /// one form ignore the body type. Example: Angry with Female gives FemaleAngry, and Surpise
        /// with Male gives MaleSurprised.
        /// </summary>
        public static AvatarAnimationPreset GetBuiltInPresetFromGenderNeutralPreset(AvatarGenderNeutralAnimationPreset avatarAnimationPreset, AvatarBodyType bodyType)
        {
            // Returned as is when no case below matches the given value.
            AvatarAnimationPreset preset = AvatarAnimationPreset.Celebrate;

            bool isMale = true;
            if (bodyType == AvatarBodyType.Female)
                isMale = false;

            switch (avatarAnimationPreset)
            {
                case AvatarGenderNeutralAnimationPreset.Angry:
                    if (isMale)
                        preset = AvatarAnimationPreset.MaleAngry;
                    else
                        preset = AvatarAnimationPreset.FemaleAngry;
                    break;

                case AvatarGenderNeutralAnimationPreset.Celebrate:
                    preset = AvatarAnimationPreset.Celebrate;
                    break;

                case AvatarGenderNeutralAnimationPreset.CheckHand:
                    if (isMale)
                        preset = AvatarAnimationPreset.MaleIdleCheckHand;
                    else
                        preset = AvatarAnimationPreset.FemaleIdleCheckNails;
                    break;

                case AvatarGenderNeutralAnimationPreset.Clap:
                    preset = AvatarAnimationPreset.Clap;
                    break;

                case AvatarGenderNeutralAnimationPreset.Confused:
                    if (isMale)
                        preset = AvatarAnimationPreset.MaleConfused;
                    else
                        preset = AvatarAnimationPreset.FemaleConfused;
                    break;

                case AvatarGenderNeutralAnimationPreset.Cry:
                    if (isMale)
                        preset = AvatarAnimationPreset.MaleCry;
                    else
                        preset = AvatarAnimationPreset.FemaleCry;
                    break;

                case AvatarGenderNeutralAnimationPreset.Laugh:
                    if (isMale)
                        preset = AvatarAnimationPreset.MaleLaugh;
                    else
                        preset = AvatarAnimationPreset.FemaleLaugh;
                    break;

                case AvatarGenderNeutralAnimationPreset.LookAround:
                    if (isMale)
                        preset = AvatarAnimationPreset.MaleIdleLookAround;
                    else
                        preset = AvatarAnimationPreset.FemaleIdleLookAround;
                    break;

                case AvatarGenderNeutralAnimationPreset.ShiftWeight:
                    if (isMale)
                        preset = AvatarAnimationPreset.MaleIdleShiftWeight;
                    else
                        preset = AvatarAnimationPreset.FemaleIdleShiftWeight;
                    break;

                case AvatarGenderNeutralAnimationPreset.Stand0:
                    preset = AvatarAnimationPreset.Stand0;
                    break;

                case AvatarGenderNeutralAnimationPreset.Stand1:
                    preset = AvatarAnimationPreset.Stand1;
                    break;

                case AvatarGenderNeutralAnimationPreset.Stand2:
                    preset = AvatarAnimationPreset.Stand2;
                    break;

                case AvatarGenderNeutralAnimationPreset.Stand3:
                    preset = AvatarAnimationPreset.Stand3;
                    break;

                case AvatarGenderNeutralAnimationPreset.Stand4:
                    preset = AvatarAnimationPreset.Stand4;
                    break;

                case AvatarGenderNeutralAnimationPreset.Stand5:
                    preset = AvatarAnimationPreset.Stand5;
                    break;

                case AvatarGenderNeutralAnimationPreset.Stand6:
                    preset = AvatarAnimationPreset.Stand6;
                    break;

                case AvatarGenderNeutralAnimationPreset.Stand7:
                    preset = AvatarAnimationPreset.Stand7;
                    break;

                case AvatarGenderNeutralAnimationPreset.Surpise:
                    if (isMale)
                        preset = AvatarAnimationPreset.MaleSurprised;
                    else
                        preset = AvatarAnimationPreset.FemaleShocked;
                    break;

                case AvatarGenderNeutralAnimationPreset.Wave:
                    preset = AvatarAnimationPreset.Wave;
                    break;

                case AvatarGenderNeutralAnimationPreset.Yawn:
                    if (isMale)
                        preset = AvatarAnimationPreset.MaleYawn;
                    else
                        preset = AvatarAnimationPreset.FemaleYawn;
                    break;
            }

            return preset;
        }

        /// <summary>
        /// Starts a preset at its beginning without blending, so any running animation is cut off
        /// at once.
        /// </summary>
        public void StartAnimation(AvatarAnimationPreset avatarAnimationPreset, bool LoopAnimation)
        {
            StartAnimation(avatarAnimationPreset, LoopAnimation, 0.0f, false);
        }

        /// <summary>
        /// Makes a fresh AvatarAnimation for the preset, so a new instance starts at timeOffset on
        /// every call. With blend set, PrepareBlend runs first, so the old animation object is kept
        /// as the fade source before it is replaced.
        /// </summary>
        public void StartAnimation(AvatarAnimationPreset avatarAnimationPreset, bool LoopAnimation, float timeOffset, bool blend)
        {
            if (blend)
                PrepareBlend();

            currentAnimationType = AnimationType.BuiltIn;
            currentAnimationPreset = avatarAnimationPreset;
            animation = new AvatarAnimation(avatarAnimationPreset);
            // timeOffset is in seconds; for example, 1.5 starts the clip 1.5 seconds in.
            animation.CurrentPosition = TimeSpan.FromSeconds(timeOffset);
            isLoopingAnimation = LoopAnimation;
            isAnimating = true;
        }

        /// <summary>
        /// Same as the preset overload, but it uses the caller's AvatarAnimation instance as is.
        /// Update advances that shared object and the offset overwrites its position, so anyone
        /// else holding it sees the same changes.
        /// </summary>
        public void StartAnimation(AvatarAnimationPreset animationPreset, AvatarAnimation animation, bool LoopAnimation, float timeOffset, bool blend)
        {
            if (blend)
                PrepareBlend();

            currentAnimationType = AnimationType.BuiltIn;
            currentAnimationPreset = animationPreset;
            this.animation = animation;
            this.animation.CurrentPosition = TimeSpan.FromSeconds(timeOffset);
            isLoopingAnimation = LoopAnimation;
            isAnimating = true;
        }

        /// <summary>
        /// Moves the running animation into the second set of fields so Update can fade out of it.
        /// It must run before the caller overwrites the current fields. If nothing is animating, it
        /// returns without blending, and the new animation shows at full weight at once.
        /// </summary>
        private void PrepareBlend()
        {
            if (!isAnimating) return;

            // The built-in and Collada branches store references, not copies, so the outgoing clip
            // keeps playing from where it was.
            currentAnimationType2 = currentAnimationType;

            switch (currentAnimationType2)
            {
                case AnimationType.BuiltIn:
                    animation2 = animation;
                    currentAnimationPreset2 = currentAnimationPreset;
                    break;

                case AnimationType.SkinnedModel:
                    // A skinned pose lives only in the bones array, which the blend will
                    // overwrite, so it is copied out here.
                    bones.CopyTo(bones2, 0);
                    break;

                case AnimationType.Collada:
                    currentColladaAnimation2 = currentColladaAnimation;
                    break;
            }

            // The fade weight in Update is measured from this moment.
            blendStart = Timer.TotalTime;
            isBlending = true;
            isLoopingAnimation2 = isLoopingAnimation;
        }

        public void StartAnimation(AvatarGenderNeutralAnimationPreset avatarAnimationPreset, bool LoopAnimation, bool blend)
        {
            StartAnimation(avatarAnimationPreset, LoopAnimation, 0.0f, blend);
        }

        /// <summary>
        /// Uses the current description's body type to choose the gendered variant, so the
        /// description must not be null here.
        /// </summary>
        public void StartAnimation(AvatarGenderNeutralAnimationPreset avatarAnimationPreset, bool LoopAnimation, float timeOffset, bool blend)
        {
            AvatarAnimationPreset preset = GetBuiltInPresetFromGenderNeutralPreset(avatarAnimationPreset, description.BodyType);
            StartAnimation(preset, LoopAnimation, timeOffset, blend);
        }

        public void StartAnimation(Model skinnedModel, string animationKey, bool LoopAnimation)
        {
            StartAnimation(skinnedModel, animationKey, LoopAnimation, 0.0f);
        }

        /// <summary>
        /// Plays a named clip from a model that carries SkinningData in its Tag. This overload has
        /// no blend option: it cancels any fade in progress and switches at once.
        /// </summary>
        public void StartAnimation(Model skinnedModel, string animationKey, bool LoopAnimation, float timeOffset)
        {
            currentSkinnedModel = skinnedModel;
            currentAnimationType = AnimationType.SkinnedModel;
            // Cleared because Update builds no boneMatrices for a current SkinnedModel animation,
            // so the mixing loop would have no target pose.
            isBlending = false;

            // Look up the skinning data.
            SkinningData skinningData = skinnedModel.Tag as SkinningData;

            // The clip lookup below needs the model to carry SkinningData in its Tag.
            if (skinningData == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            // Create an animation player, and start decoding an animation clip.
            skinnedAnimationPlayer = new AnimationPlayer(skinningData, false);

            AnimationClip clip = skinningData.AnimationClips[animationKey];

            skinnedAnimationPlayer.StartClip(clip, timeOffset);
            isLoopingAnimation = LoopAnimation;
            isAnimating = true;
        }

        public void StartAnimation(AvatarColladaAnimation avatarColladaAnimation, bool LoopAnimation)
        {
            StartAnimation(avatarColladaAnimation, LoopAnimation, 0.0f, true, false);
        }

        /// <summary>
        /// With cloneAnimation, the Collada data is copied, so this avatar's playback position does
        /// not move other users of the same animation object. Without it, the given object is
        /// shared and has its position set here.
        /// </summary>
        public void StartAnimation(AvatarColladaAnimation avatarColladaAnimation, bool LoopAnimation, float timeOffset, bool cloneAnimation, bool blend)
        {
            if (blend)
                PrepareBlend();

            // The one-argument overload passes true, so by default each avatar gets its own copy.
            if (cloneAnimation)
                currentColladaAnimation = new AvatarColladaAnimation(avatarColladaAnimation);
            else
                currentColladaAnimation = avatarColladaAnimation;
            currentAnimationType = AnimationType.Collada;
            currentColladaAnimation.CurrentPosition = TimeSpan.FromSeconds(timeOffset);
            isLoopingAnimation = LoopAnimation;
            isAnimating = true;
        }

        /// <summary>
        /// Goes back to a non-playing Stand0 built-in animation. RenderMaterial then draws that
        /// preset's pose, which never moves while isAnimating is false.
        /// </summary>
        public void ResetAnimation()
        {
            currentAnimationType = AnimationType.BuiltIn;
            currentAnimationPreset = AvatarAnimationPreset.Stand0;
            animation = new AvatarAnimation(AvatarAnimationPreset.Stand0);
            isAnimating = false;
        }

        /// <summary>
        /// Only pauses: the source and its position are kept, so the current pose keeps being drawn
        /// and a later Start call replaces it.
        /// </summary>
        public void StopAnimation()
        {
            isAnimating = false;
        }

        #endregion

        #region Constructors..Initialize

        public AvatarExpression Expression
        {
            get { return expression; }
            set { expression = value; }
        }

        /// <summary>
        /// Falls back to Male when no description has been set.
        /// </summary>
        public AvatarBodyType BodyType
        {
            get
            {
                if (description != null)
                    return description.BodyType;

                return AvatarBodyType.Male;
            }
        }

        /// <summary>
        /// Takes a random description from AvatarDescriptionManager. Because it is marked random,
        /// it goes back to the manager when the description is replaced.
        /// </summary>
        public Avatar()
        {
            Initialize(AvatarDescriptionManager.FetchDescription(true), true);
        }

        /// <summary>
        /// Loads the avatar of the gamer at playerIndex. With monitorize set, the signed-in gamer
        /// is remembered so Update can reload the avatar after a sign-in change.
        /// </summary>
        public Avatar(PlayerIndex playerIndex, bool monitorize)
        {
            monitorizePlayerIndex = monitorize;

            if (monitorize)
            {
                this.playerIndex = playerIndex;
                this.lastGamer = Quasar.GameUtils.Game.PlatformInterface.Instance.GetGamer(playerIndex);
            }

            // The description is loaded from playerIndex whether or not monitoring is on.
            Initialize(AvatarUtils.GetAvatarDescription(playerIndex), false);
        }

        public Avatar(AvatarDescription desc)
        {
            Initialize(desc, false);
        }

        /// <summary>
        /// SetDescription runs before the renderer exists, so it has nothing to dispose.
        /// ResetAnimation then makes sure animation is never null before the first Update or draw.
        /// </summary>
        private void Initialize(AvatarDescription desc, bool isRandom)
        {
            SetDescription(desc, isRandom);
            Renderer = new AvatarRenderer(desc, false);
            ResetAnimation();

            // materials[0] supplies the ambient colour in RenderMaterial and the material for the
            // wireframe shader.
            materials.Add(new Material());
            shader = Quasar.Shaders.ShaderManager.Shaders["VertexColor"];
        }

        /// <summary>
        /// Disposes the old renderer, then returns a random description to the manager so it can be
        /// handed out again. Callers must assign a new Renderer straight after, because the
        /// disposed one is still referenced.
        /// </summary>
        private void SetDescription(AvatarDescription desc, bool isRandom)
        {
            if (Renderer != null)
                Renderer.Dispose();

            // Only descriptions that came from the manager go back to it; a player's or caller's
            // description is simply dropped.
            if (descriptionIsRandom && description != null)
                AvatarDescriptionManager.InsertDescription(description);

            this.description = desc;
            this.descriptionIsRandom = isRandom;
        }

        /// <summary>
        /// Swaps to a fixed description. The animation state is left alone, so the new look keeps
        /// the current pose.
        /// </summary>
        public void ChangeDescription(AvatarDescription desc)
        {
            SetDescription(desc, false);
            Renderer = new AvatarRenderer(desc, false);
        }

        /// <summary>
        /// Takes a new random description; the previous one goes back to the manager if it was also
        /// random.
        /// </summary>
        public void SetRandomDescription()
        {
            AvatarDescription desc = AvatarDescriptionManager.FetchDescription();
            SetDescription(desc, true);
            Renderer = new AvatarRenderer(desc, false);
        }

        /// <summary>
        /// The same, but asks the manager for a description of the given gender.
        /// </summary>
        public void SetRandomDescription(bool isMale)
        {
            AvatarDescription desc = AvatarDescriptionManager.FetchDescription(isMale);
            SetDescription(desc, true);
            Renderer = new AvatarRenderer(desc, false);
        }
        #endregion

        #region Update & Render(1/2)

        /// <summary>
        /// Multiplies the timer interval in Update. For example, 0.5 with a 0.016 s frame advances
        /// clips by 0.008 s.
        /// </summary>
        public float AnimationSpeed
        {
            get { return animationSpeed; }
            set { animationSpeed = value; }
        }

        /// <summary>
        /// The renderer's own bind pose once it reports Ready; before that, the static table.
        /// </summary>
        public IList<Matrix> BindPoses
        {
            get
            {
                if (Renderer.State == AvatarRendererState.Ready)
                    return Renderer.BindPose;

                return bindPoses;
            }
        }

        /// <summary>
        /// The pose RenderMaterial would draw: the blended bones while fading, otherwise the active
        /// source's transforms. For SkinnedModel, it holds the last converted pose.
        /// </summary>
        public IList<Matrix> Bones
        {
            get
            {
                if (isBlending)
                    return bones;

                switch (currentAnimationType)
                {
                    case AnimationType.BuiltIn:
                        return animation.BoneTransforms;

                    case AnimationType.SkinnedModel:
                        return bones;

                    case AnimationType.Collada:
                        return currentColladaAnimation.BoneTransforms;

                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Builds a bone's model-space matrix by multiplying its local matrix, then each ancestor's
        /// in turn, up to the root. Example: bone 5 combines bone 5, then bone 1, then bone 0. An
        /// index outside the pose gives Identity.
        /// </summary>
        public Matrix GetBone(AvatarBone bone)
        {
            int boneIndex = (int)bone;
            IList<Matrix> Bones = this.Bones;
            if (boneIndex < 0 || boneIndex >= Bones.Count)
                return Matrix.Identity;

            IList<Matrix> invBindPoses = this.BindPoses;
            // Each step pairs a bone's pose matrix with the BindPoses matrix at the same index.
            Matrix worldTransform = Bones[boneIndex] * invBindPoses[boneIndex];

            // Stops at bone 0, because its parent entry is -1.
            while (boneIndex != 0)
            {
                boneIndex = parentBones[boneIndex];
                worldTransform *= Bones[boneIndex] * invBindPoses[boneIndex];
            }

            return worldTransform;
        }

        /// <summary>
        /// Call once per frame before drawing. It first follows gamer changes, then advances the
        /// outgoing and incoming animations, and writes the mixed pose into bones while a fade
        /// runs. Nothing changes while the timer is disabled.
        /// </summary>
        public void Update()
        {
            if (monitorizePlayerIndex)
            {
                Quasar.GameUtils.Game.ISignedInGamer gamer = Quasar.GameUtils.Game.PlatformInterface.Instance.GetGamer(playerIndex);

                // A new reference, including a change to or from null, reloads that player's
                // description and builds a new renderer.
                if (gamer != lastGamer)
                {
                    lastGamer = gamer;
                    ChangeDescription(AvatarUtils.GetAvatarDescription(playerIndex));
                }
            }

            if (Timer.Enabled)
            {
                //animating
                float seconds = Timer.LastIntervalSeconds * animationSpeed;

                // Paused animations are still updated with zero time, so blending and pose output
                // keep working without moving the clip.
                if (!isAnimating)
                    seconds = 0f;

                TimeSpan time = TimeSpan.FromSeconds(seconds);


                //blending?
                IList<Matrix> blendMatrices = null;
                // Stays 1 when no fade runs, meaning the incoming pose at full weight.
                float lerpValue = 1f;

                if (isBlending)
                {
                    // Fraction of BlendTime that has passed. Example: 125 elapsed with BlendTime
                    // 250 gives 0.5, and the two poses are mixed evenly.
                    lerpValue = (float)(Timer.TotalTime - blendStart) / blendTime;

                    // Once the fade is complete, the flag is cleared and blendMatrices stays null.
                    // The mixing loop below is skipped, and later frames read the incoming source
                    // directly.
                    if (lerpValue >= 1f)
                        isBlending = false;

                    else
                    {
                        // The outgoing clip keeps advancing through the fade with its own looping
                        // flag, so it does not freeze while fading out.
                        switch (currentAnimationType2)
                        {
                            case AnimationType.BuiltIn:
                                if (updateAnimation) animation2.Update(time, isLoopingAnimation2);
                                blendMatrices = animation2.BoneTransforms;
                                break;

                            case AnimationType.SkinnedModel:
                                blendMatrices = bones2;
                                break;

                            case AnimationType.Collada:
                                if (updateAnimation) currentColladaAnimation2.Update(time, isLoopingAnimation2);
                                updatedBones = false;
                                blendMatrices = currentColladaAnimation2.BoneTransforms;
                                break;
                        }
                    }
                }

                IList<Matrix> boneMatrices = null;

                // Also runs when paused but blending, so the incoming pose is fetched as the fade
                // target.
                if (isAnimating || isBlending)
                {
                    switch (currentAnimationType)
                    {
                        case AnimationType.BuiltIn:
                            if (updateAnimation)
                                animation.Update(time, IsLoopingAnimation);
                            boneMatrices = animation.BoneTransforms;
                            break;

                        case AnimationType.SkinnedModel:
                            // The skinned player's transforms are not read here; RenderMaterial
                            // converts them when it next draws, because updatedBones was cleared.
                            if (updateAnimation)
                                skinnedAnimationPlayer.Update(time, true);
                            updatedBones = false;
                            break;

                        case AnimationType.Collada:
                            if (updateAnimation)
                                currentColladaAnimation.Update(time, IsLoopingAnimation);
                            boneMatrices = currentColladaAnimation.BoneTransforms;
                            updatedBones = false;
                            break;
                    }
                }

                // Mixes bone by bone, from the outgoing pose at weight 0 to the incoming pose at
                // weight 1. Both lists must hold at least BoneCount matrices.
                if (isBlending)
                {
                    for (int i = 0; i < AvatarColladaAnimation.BoneCount; i++)
                    {
                        // Rotation is taken as a quaternion and slerped, so the mix turns along
                        // the shortest arc instead of blending matrix entries.
                        Quaternion r1 = Quaternion.CreateFromRotationMatrix(blendMatrices[i]);
                        Quaternion r2 = Quaternion.CreateFromRotationMatrix(boneMatrices[i]);
                        Quaternion r;
                        Quaternion.Slerp(ref r1, ref r2, lerpValue, out r);

                        // Translations are mixed in a straight line, with the same weight as the
                        // rotations.
                        Vector3 vt1 = blendMatrices[i].Translation;
                        Vector3 vt2 = boneMatrices[i].Translation;
                        Vector3 vt;

                        Vector3.Lerp(ref vt1, ref vt2, lerpValue, out vt);

                        // Rotation first, then translation. Any scale in either source pose is
                        // lost in the mixed bone.
                        bones[i] = Matrix.CreateFromQuaternion(r) * Matrix.CreateTranslation(vt);
                    }
                }
            }
        }

        /// <summary>
        /// Gives this mesh and its motion to the current scene's sorter instead of drawing here;
        /// this class's drawing code is in RenderMaterial.
        /// </summary>
        public override void Render(Transform motion)
        {
            Quasar.Render.SceneRenderData.CurrentRenderData.Sorter.Add(this, motion);
        }

        /// <summary>
        /// Copies the camera, world matrix and lighting into the renderer, then draws the pose for
        /// the current state. A running fade always draws the mixed bones first.
        /// </summary>
        public override void RenderMaterial(Transform motion, int material)
        {
            Renderer.View = Quasar.Render.SceneRenderData.CurrentRenderData.Camera.CameraTransform;
            Renderer.Projection = Quasar.Render.SceneRenderData.CurrentRenderData.Camera.Projection;
            Renderer.World = motion.WorldMatrix;

            // Only the first default light is used. Its ambient is tinted by the material's
            // ambient, and its transform's ZVector gives the light direction.
            if (Quasar.Render.SceneRenderData.CurrentRenderData.Scene.DefaultLights.Count > 0)
            {
                Renderer.AmbientLightColor = Quasar.Render.SceneRenderData.CurrentRenderData.Scene.DefaultLights[0].Ambient * materials[material].Ambient;
                Renderer.LightColor = Quasar.Render.SceneRenderData.CurrentRenderData.Scene.DefaultLights[0].Diffuse;
                Renderer.LightDirection = Quasar.Render.SceneRenderData.CurrentRenderData.Scene.DefaultLights[0].Transform.ZVector;
            }
            else
            {
                Renderer.AmbientLightColor = materials[material].Ambient;
            }

            // The mixed pose takes priority over the active source while a fade runs.
            if (isBlending)
            {
                Renderer.Draw(bones, expression);
                return;
            }

            switch (currentAnimationType)
            {
                case AnimationType.BuiltIn:
                    {
                        Renderer.Draw(animation.BoneTransforms, expression);
                        break;
                    }

                case AnimationType.SkinnedModel:
                    {
                        // Converts the skinned player's output at most once per Update, however
                        // many times this is drawn.
                        if (!updatedBones)
                        {
                            updatedBones = true;

                            // Entries are matched by position: the n-th model bone fills bones[n].
                            // Model bones past the avatar's bone count are skipped.
                            Matrix[] abones = skinnedAnimationPlayer.GetBoneTransforms();
                            int index = -1;

                            foreach (ModelBone mb in currentSkinnedModel.Bones)
                            {
                                index++;
                                if (index < bones.Length)
                                {
                                    Vector3 t;
                                    Quaternion q;
                                    Vector3 s;
                                    // Only the rotation part is kept, so the clip's translation
                                    // and scale do not reach the avatar skeleton.
                                    abones[index].Decompose(out t, out q, out s);

                                    Matrix rot = Matrix.CreateFromQuaternion(q);

                                    bones[index] = rot;
                                }
                            }
                        }

                        Renderer.Draw(bones, expression);

                        break;
                    }

                // Collada transforms go straight to the renderer without conversion.
                case AnimationType.Collada:
                    Renderer.Draw(currentColladaAnimation.BoneTransforms, expression);
                    break;
            }
        }

        /// <summary>
        /// Debug view that draws one line per bone, from the bone to its parent, using the static
        /// bind poses and the VertexColor shader. Bones may hold no more entries than vertices has
        /// room for.
        /// </summary>
        private void DrawWireframeBones(Matrix[] Bones, Transform motion)
        {
            matrices.Clear();
            // Accumulates from the root down, so each bone's matrix already includes every
            // ancestor's.
            matrices.Add(Bones[0] * bindPoses[0]);
            for (int i = 1; i < Bones.Length; i++)
                matrices.Add(Bones[i] * bindPoses[i] * matrices[parentBones[i]]);

            // Bone 0 has no parent, so its two vertices are the same point and make a zero-length
            // line.
            vertices[0].Position = matrices[0].Translation;
            vertices[1] = vertices[0];

            // Vertex pair i/2 joins a bone, coloured red, to its parent, coloured green. Example:
            // i = 10 joins bone 5 to bone 1.
            for (int i = 2; i < Bones.Length * 2; i += 2)
            {
                vertices[i].Position = matrices[i / 2].Translation;
                vertices[i].Color = Color.Red;
                vertices[i + 1].Position = matrices[parentBones[i / 2]].Translation;
                vertices[i + 1].Color = Color.Green;
            }

            // materials[0] is the material added in Initialize, so that call must have run.
            shader.BeginRender(motion, materials[0]);

            for (int p = shader.PassNumber(materials[0]), i = 0; i < p; i++)
            {
                shader.ApplyPass(i);

                // A LineList takes two vertices per line, so Bones.Length lines use all
                // Bones.Length * 2 vertices.
                Global.Engine.Device.DrawUserPrimitives<Global.Vertex.VertexPositionColor>
                    (PrimitiveType.LineList, vertices, 0, Bones.Length);
            }

            shader.EndRender();
        }

        #endregion

        #region Disposing

        /// <summary>
        /// Sets Renderer to null after disposing it, so a second Dispose call skips it, then hands
        /// the remaining cleanup to the base Mesh.
        /// </summary>
        public override void Dispose()
        {
            if (Renderer != null)
            {
                Renderer.Dispose();
                Renderer = null;
            }

            base.Dispose();
        }
        #endregion
    }
}
