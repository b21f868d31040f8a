// Stand-in for TriLib (TriLibCore), the runtime model loader: reads a glTF/GLB file with
// SharpGLTF.Core on a worker thread, then, on the frame loop, builds one GameObject per glTF node
// (its mesh, and the materials the options' MaterialMapper makes) under the wrapper GameObject.
// A file it cannot read is reported to onError. glTF is right-handed and Unity left-handed: x is
// mirrored and the triangle winding reversed.
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using SharpGLTF.Schema2;
using TriLibCore.Interfaces;
using TriLibCore.Mappers;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

namespace TriLibCore
{
    /// <summary>
    /// Unlike TriLib, which also imports formats such as FBX and OBJ, this loader reads only glTF
    /// and GLB and builds no animations from the file.
    /// </summary>
    public class AssetLoaderOptions
    {
        public MaterialMapper[] MaterialMappers;
    }

    public class AssetLoaderContext
    {
        public string Filename;
        public GameObject WrapperGameObject;
        public GameObject RootGameObject;
        public AssetLoaderOptions Options;
    }

    public static class AssetLoader
    {
        private class ContextualizedError : IContextualizedError
        {
            private readonly Exception m_Exception;

            public ContextualizedError(Exception exception) => m_Exception = exception;

            public Exception GetInnerException() => m_Exception;
        }

        public static AssetLoaderOptions CreateDefaultLoaderOptions() => new AssetLoaderOptions { MaterialMappers = new[] { ScriptableObject.CreateInstance<MaterialMapper>() } };

        public static AssetLoaderContext LoadModelFromFile(string path, Action<AssetLoaderContext> onLoad, Action<IContextualizedError> onError, GameObject wrapperGameObject, AssetLoaderOptions assetLoaderOptions)
        {
            var context = new AssetLoaderContext { Filename = path, WrapperGameObject = wrapperGameObject, Options = assetLoaderOptions };
            Load(context, onLoad, onError);
            return context;
        }

        private static async void Load(AssetLoaderContext context, Action<AssetLoaderContext> onLoad, Action<IContextualizedError> onError)
        {
            ModelRoot gltf;
            try
            {
                gltf = await Task.Run(() => ModelRoot.Load(context.Filename));
            }
            catch (Exception e)
            {
                onError?.Invoke(new ContextualizedError(e));
                return;
            }
            context.RootGameObject = new GameObject(Path.GetFileNameWithoutExtension(context.Filename));
            context.RootGameObject.transform.SetParent(context.WrapperGameObject?.transform, false);
            foreach (var node in gltf.DefaultScene.VisualChildren)
            {
                Build(node, context.RootGameObject.transform, context.Options.MaterialMappers[0]);
            }
            onLoad?.Invoke(context);
        }

        private static void Build(Node node, Transform parent, MaterialMapper mapper)
        {
            var go = new GameObject(node.Name ?? "Node");
            go.transform.SetParent(parent, false);
            Matrix4x4.Decompose(node.LocalMatrix, out var scale, out var rotation, out var translation);
            go.transform.localPosition = new Vector3(-translation.X, translation.Y, translation.Z);
            go.transform.localRotation = new Quaternion(rotation.X, -rotation.Y, -rotation.Z, rotation.W);
            go.transform.localScale = new Vector3(scale.X, scale.Y, scale.Z);
            if (node.Mesh != null)
            {
                var primitives = node.Mesh.Primitives;
                var positions = primitives.Select(p => p.GetVertexAccessor("POSITION").AsVector3Array().ToArray()).ToArray();
                var mesh = new UnityEngine.Mesh { name = node.Mesh.Name, vertices = positions.SelectMany(a => a).Select(v => new Vector3(-v.X, v.Y, v.Z)).ToArray(), subMeshCount = primitives.Count };
                for (int i = 0, first = 0; i < primitives.Count; first += positions[i].Length, i++)
                {
                    mesh.SetTriangles(primitives[i].GetTriangleIndices().SelectMany(t => new[] { first + t.Item1, first + t.Item3, first + t.Item2 }).ToArray(), i);
                }
                // Normals are computed from the triangles and no texture coordinates are set,
                // unlike TriLib, which takes the file's normals and UVs.
                mesh.RecalculateNormals();
                go.AddComponent<MeshFilter>().sharedMesh = mesh;
                go.AddComponent<MeshRenderer>().sharedMaterials = primitives.Select(p =>
                {
                    var color = p.Material?.FindChannel("BaseColor")?.Color ?? System.Numerics.Vector4.One;
                    return mapper.Map(p.Material?.Name ?? "Default", new Color(color.X, color.Y, color.Z, color.W));
                }).ToArray();
            }
            foreach (var child in node.VisualChildren)
            {
                Build(child, go.transform, mapper);
            }
        }
    }
}

namespace TriLibCore.Interfaces
{
    public interface IContextualizedError
    {
        Exception GetInnerException();
    }
}
