using System.Collections.Generic;
using System.Linq;
using SharpGLTF.Schema2;
using UnityEngine;
using Material = UnityEngine.Material;
using Mesh = UnityEngine.Mesh;

namespace Valsafen
{
    /// <summary>
    /// Turns the parts of a parsed XRG (glTF) model into engine meshes and materials. glTF is
    /// right-handed and Unity left-handed: x is mirrored and triangle winding reversed.
    /// </summary>
    public class GltfInstantiator
    {
        private readonly ModelRoot m_gltf;
        // One engine material per glTF material, made on first use.
        private readonly Dictionary<int, Material> m_materials = new Dictionary<int, Material>();

        public GltfInstantiator(ModelRoot gltf)
        {
            m_gltf = gltf;
        }

        /// <summary>The top nodes of the model's default scene.</summary>
        public IEnumerable<SharpGLTF.Schema2.Node> Roots => m_gltf.DefaultScene.VisualChildren;

        /// <summary>The node's placement in model space.</summary>
        public static void GetPose(SharpGLTF.Schema2.Node node, out Vector3 position, out Quaternion rotation, out Vector3 scale)
        {
            System.Numerics.Matrix4x4.Decompose(node.WorldMatrix, out var s, out var r, out var t);
            position = new Vector3(-t.X, t.Y, t.Z);
            rotation = new Quaternion(r.X, -r.Y, -r.Z, r.W);
            scale = new Vector3(s.X, s.Y, s.Z);
        }

        public Vector3[] GetVertices(SharpGLTF.Schema2.Mesh mesh)
        {
            return mesh.Primitives.SelectMany(p => p.GetVertexAccessor("POSITION").AsVector3Array()).Select(v => new Vector3(-v.X, v.Y, v.Z)).ToArray();
        }

        public int CountTriangles(SharpGLTF.Schema2.Mesh mesh)
        {
            return mesh.Primitives.Sum(p => p.GetTriangleIndices().Count());
        }

        /// <summary>A mesh with one submesh per glTF primitive.</summary>
        public Mesh CreateMesh(SharpGLTF.Schema2.Mesh mesh, NormalsMode normals)
        {
            var result = new Mesh { name = mesh.Name, vertices = GetVertices(mesh), subMeshCount = mesh.Primitives.Count };
            int offset = 0;
            for (int i = 0; i < mesh.Primitives.Count; i++)
            {
                var primitive = mesh.Primitives[i];
                result.SetTriangles(primitive.GetTriangleIndices().SelectMany(t => new[] { offset + t.Item1, offset + t.Item3, offset + t.Item2 }).ToArray(), i);
                offset += primitive.GetVertexAccessor("POSITION").Count;
            }
            if (normals == NormalsMode.CALCULATEFROMTHETRIANGLES)
            {
                result.RecalculateNormals();
            }
            return result;
        }

        /// <summary>
        /// One material per primitive: a blended glTF material takes transparentMaterial, others
        /// material; unless customMaterials, each is a copy tinted with the file's base colour.
        /// </summary>
        public Material[] CreateMaterials(SharpGLTF.Schema2.Mesh mesh, Material material, Material transparentMaterial, MaterialFlags flags)
        {
            return mesh.Primitives.Select(p =>
            {
                var source = p.Material;
                var template = source != null && source.Alpha == AlphaMode.BLEND ? transparentMaterial : material;
                if (flags.customMaterials)
                {
                    return template;
                }
                int key = source?.LogicalIndex ?? -1;
                if (!m_materials.TryGetValue(key, out var result))
                {
                    result = template != null ? new Material(template) : new Material((Shader)null);
                    var color = source?.FindChannel("BaseColor")?.Color ?? System.Numerics.Vector4.One;
                    result.color = new Color(color.X, color.Y, color.Z, color.W);
                    if (source != null && source.Alpha == AlphaMode.MASK)
                    {
                        result.SetFloat("_Cutoff", flags.alphaClipThreshold);
                    }
                    m_materials[key] = result;
                }
                return result;
            }).ToArray();
        }
    }
}
