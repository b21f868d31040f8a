/*
 * Turns a 2x2 matrix, given directly or built from two material vector properties, into a rotation
 * in degrees and a two-axis scale. FromMaterial builds the matrix and FromMatrix splits it with
 * Normalize into lengths and unit vectors.
 */
using Unity.Mathematics;
using UnityEngine;

namespace Valsafen
{
    internal struct UvTransform
    {
        public const float TODEGREES = 180 / math.PI;

        public float rotation;
        public float2 scale;

        public static UvTransform FromMaterial(Material material, int scaleTransformPropertyId, int rotationPropertyId)
        {
            Vector4 scaleTransform = material.GetVector(scaleTransformPropertyId);
            Vector4 rotationInfo = material.GetVector(rotationPropertyId);

            // Columns are (scaleTransform.x, scaleTransform.y) and (rotationInfo.x,
            // rotationInfo.y).
            var scaleRotation = new float2x2(scaleTransform.x, scaleTransform.y, rotationInfo.x, rotationInfo.y);
            return FromMatrix(scaleRotation);
        }

        public static UvTransform FromMatrix(float2x2 scaleRotation)
        {
            // Scale x is the length of the diagonal pair, scale y that of the off-diagonal pair;
            // their unit vectors feed the angle below.
            var result = new UvTransform {
                scale = new float2(
                    Normalize(new float2(scaleRotation.c0.x, scaleRotation.c1.y), out var scaleRotationC0),
                    Normalize(new float2(scaleRotation.c0.y, scaleRotation.c1.x), out var scaleRotationC1)
                )
            };

            // acos yields 0..pi; a negative sine pushes the angle into pi..2pi, so rotation spans
            // 0..360 degrees.
            var rotation = math.acos(scaleRotationC0.x);
            // For example, c0 = (1, -1) and c1 = (1, 1) give cosine 0.707, so acos yields 45
            // degrees; the second unit vector's x is -0.707, so the result is 315 degrees.
            if (scaleRotationC1.x < 0) {
                rotation = 2 * math.PI - rotation;
            }

            result.rotation = rotation * TODEGREES;

            return result;
        }

        /// <summary>
        /// A zero-length input gives NaN components in the output.
        /// </summary>
        public static float Normalize(float2 input, out float2 output) {
            var magnitude = math.length(input);
            output = input / magnitude;
            return magnitude;
        }
    }
}
