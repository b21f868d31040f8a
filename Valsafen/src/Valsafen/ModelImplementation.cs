/*
 * Holds one streamed model and keeps its GameObjects in step with a per-frame selection. Load
 * fetches the file, taking it from a cache shared by all models when a hashCode is given, checks
 * its size and parses it. It then mirrors the glTF node tree as Node objects whose model-space
 * bounds enclose their whole subtree. The controller sets Selected and Refined on those nodes each
 * frame and then calls Apply. Apply creates or shows selected, unrefined meshed nodes, hides
 * refined ones and destroys unselected ones, building meshes only when a node is shown.
 * FetchColliderMesh is a separate, uncached path that builds no node tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SharpGLTF.Schema2;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using Camera = UnityEngine.Camera;
using Material = UnityEngine.Material;
using Mesh = UnityEngine.Mesh;
using Object = UnityEngine.Object;

namespace Valsafen
{
    /// <summary>
    /// One streamed model. Its XRG file is a glTF model whose node tree is the partition tree: a
    /// node's mesh is its coarse form and its children refine it. The StreamControllerImplementation
    /// loads it and selects its nodes each frame; the selected nodes are shown as GameObjects under
    /// GeometryTransform.
    /// </summary>
    public class ModelImplementation
    {
        /// <summary>
        /// One partition-tree node mirroring one glTF node; Position, Rotation and Scale are its
        /// model-space pose, applied as the local transform under GeometryTransform.
        /// </summary>
        internal class Node
        {
            public ModelImplementation Model;
            public SharpGLTF.Schema2.Node Source;
            public Node Parent;
            public readonly List<Node> Children = new List<Node>();
            // Model space, around the node's mesh and all its descendants.
            public Bounds Bounds;
            public int Triangles;
            public Vector3 Position;
            public Quaternion Rotation;
            public Vector3 Scale;
            // This frame's selection; a refined node is hidden behind its children.
            public bool Selected;
            public bool Refined;
            /// <summary>
            /// Holds last frame's Refined value, copied in Apply; the controller uses it to choose
            /// removalPadding over creationPadding.
            /// </summary>
            public bool WasRefined;
            /// <summary>
            /// These component fields stay null until Create runs, and Remove resets them; Collider
            /// and Culling stay null unless occlusion culling with a model layer is on.
            /// </summary>
            public GameObject GameObject;
            public MeshFilter Filter;
            public MeshRenderer Renderer;
            public MeshCollider Collider;
            public StreamingOcclusionCullingObject Culling;

            /// <summary>
            /// The cost of showing the direct children in place of this node; it is recomputed on
            /// each read.
            /// </summary>
            public int ChildTriangles => Children.Sum(c => c.Triangles);
        }

        /// <summary>
        /// Shared by every model: bytes are keyed by URL plus "#" plus hashCode, and s_cacheOrder
        /// holds the keys in insertion order for eviction.
        /// </summary>
        private static readonly Dictionary<string, byte[]> s_cache = new Dictionary<string, byte[]>();
        private static readonly Queue<string> s_cacheOrder = new Queue<string>();

        private readonly string m_sourceUrl;
        private readonly string m_hashCode;
        private readonly Material m_material;
        private readonly Material m_transparentMaterial;
        private readonly MaterialFlags m_materialFlags;
        private readonly StreamingModelRuntimeOptions m_runtimeOptions;
        private readonly CancellationToken m_cancellationToken;
        private GltfInstantiator m_instantiator;

        internal readonly List<Node> m_nodes = new List<Node>();
        internal readonly List<Node> m_roots = new List<Node>();

        public ModelImplementation(string sourceUrl, string hashCode, Material material, Material transparentMaterial, MaterialFlags materialFlags, StreamingModelRuntimeOptions runtimeOptions, CancellationToken cancellationToken)
        {
            m_sourceUrl = sourceUrl;
            m_hashCode = hashCode;
            m_material = material;
            m_transparentMaterial = transparentMaterial;
            m_materialFlags = materialFlags;
            m_runtimeOptions = runtimeOptions;
            m_cancellationToken = cancellationToken;
        }

        /// <summary>
        /// With useBboxOnlyPartitions, a node whose padded bounds hold the viewer camera is never
        /// hidden by occlusion culling.
        /// </summary>
        public StreamControllerImplementation.BoundingBoxOnlyConfig OcclusionConfig { get; set; }
        public Transform GeometryTransform { get; set; }
        public Camera ViewerCamera { get; set; }
        public bool UseOcclusionCulling { get; set; }
        public int ModelLayer { get; set; } = -1;
        public Action OnLoadSuccess { get; set; }
        public Action<Exception> OnLoadFail { get; set; }
        public bool IsInitialized { get; private set; }
        public bool IsDiscarded { get; private set; }

        internal int QualityPriority => m_runtimeOptions.qualityPriority;
        internal int ShownNodes { get; private set; }
        internal int ShownTriangles { get; private set; }
        internal int Downloads { get; private set; }
        internal long DownloadedBytes { get; private set; }

        internal async Task Load(float maxDownloadSizeInMB, CancellationToken controllerToken)
        {
            // Either the model's own token or the controller's token cancels the fetch.
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(m_cancellationToken, controllerToken);
            try
            {
                var bytes = await Fetch(cts.Token);
                // With maxDownloadSizeInMB 100 the limit is 104,857,600 bytes; cached bytes are
                // checked too, because Fetch returns them before this line.
                if (bytes.Length > maxDownloadSizeInMB * 1024 * 1024)
                {
                    throw new InvalidDataException($"{m_sourceUrl} has {bytes.Length} bytes, more than MaxDownloadSizeInMB ({maxDownloadSizeInMB})");
                }
                m_instantiator = new GltfInstantiator(Parse(bytes));
                // Nodes are added depth-first, each before its children, so m_nodes ends with
                // every node and m_roots with the default scene's top nodes.
                m_roots.AddRange(m_instantiator.Roots.Select(root => AddNode(root, null)));
                // IsInitialized and OnLoadSuccess follow only a complete parse and tree build; a
                // failure before this leaves the model uninitialized.
                IsInitialized = true;
                Debug.Log($"[ModelImplementation][Load] {m_sourceUrl}: {m_nodes.Count} nodes");
                OnLoadSuccess?.Invoke();
            }
            catch (OperationCanceledException) when (cts.IsCancellationRequested)
            {
                // Reached only when a linked token was cancelled; any other
                // OperationCanceledException falls through to OnLoadFail.
                Debug.Log($"[ModelImplementation][Load] {m_sourceUrl}: cancelled");
            }
            catch (Exception e)
            {
                Debug.LogError($"[ModelImplementation][Load] {m_sourceUrl}: {e.Message}");
                OnLoadFail?.Invoke(e);
            }
        }

        /// <summary>Downloads the model, or takes it from the cache when the model names a hashCode.</summary>
        private async Task<byte[]> Fetch(CancellationToken token)
        {
            // Without a hashCode the key is null and the bytes are neither looked up nor stored.
            string key = string.IsNullOrEmpty(m_hashCode) ? null : m_sourceUrl + "#" + m_hashCode;
            if (key != null && s_cache.TryGetValue(key, out var cached))
            {
                return cached;
            }
            var bytes = await Download(m_sourceUrl, token);
            Downloads++;
            DownloadedBytes += bytes.Length;
            // The bytes are cached only when the CacheSettings asset loads from Resources.
            var settings = Resources.Load<CacheSettings>("ValsafenCacheSettings");
            if (key != null && settings != null)
            {
                s_cache[key] = bytes;
                s_cacheOrder.Enqueue(key);
                // Oldest keys are evicted first until the total fits; with 64 MB the limit is
                // 67,108,864 bytes. A file larger than the limit is evicted as well, which leaves
                // the cache empty.
                while (s_cache.Values.Sum(b => (long)b.Length) > settings.maxCacheSizeInMB * 1024 * 1024)
                {
                    s_cache.Remove(s_cacheOrder.Dequeue());
                }
            }
            return bytes;
        }

        private static async Task<byte[]> Download(string url, CancellationToken token)
        {
            using var request = UnityWebRequest.Get(url);
            var done = new TaskCompletionSource<bool>();
            // The request's completion is bridged to a Task. On cancellation the await throws
            // TaskCanceledException, which Load treats as cancelled.
            request.SendWebRequest().completed += _ => done.TrySetResult(true);
            using (token.Register(() => done.TrySetCanceled()))
            {
                await done.Task;
            }
            if (request.result != UnityWebRequest.Result.Success)
            {
                throw new IOException(request.error);
            }
            return request.downloadHandler.data;
        }

        /// <summary>A .glb or a .gltf with its buffers embedded.</summary>
        private static ModelRoot Parse(byte[] bytes)
        {
            // Any external buffer or image reference throws FileNotFoundException, so only
            // self-contained files load.
            return ReadContext.Create(name => throw new FileNotFoundException("An XRG model is one file", name)).ReadSchema2(new MemoryStream(bytes));
        }

        private Node AddNode(SharpGLTF.Schema2.Node source, Node parent)
        {
            var node = new Node { Model = this, Source = source, Parent = parent };
            GltfInstantiator.GetPose(source, out node.Position, out node.Rotation, out node.Scale);
            m_nodes.Add(node);
            var points = new List<Vector3>();
            if (source.Mesh != null)
            {
                node.Triangles = m_instantiator.CountTriangles(source.Mesh);
                // Each vertex is scaled, then rotated, then moved by the node's pose, so the
                // points are in model space like the bounds.
                points.AddRange(m_instantiator.GetVertices(source.Mesh).Select(v => node.Position + node.Rotation * Vector3.Scale(node.Scale, v)));
            }
            foreach (var child in source.VisualChildren.Select(c => AddNode(c, node)))
            {
                node.Children.Add(child);
                // Enclosing each child's min and max corners grows this node's bounds over the
                // child's whole subtree.
                points.Add(child.Bounds.min);
                points.Add(child.Bounds.max);
            }
            // Bounds start at the first point, not the origin, so the origin is never included; a
            // node with no mesh and no children gets zero-size bounds at its own position.
            node.Bounds = new Bounds(points.Count > 0 ? points[0] : node.Position, Vector3.zero);
            foreach (var point in points)
            {
                node.Bounds.Encapsulate(point);
            }
            return node;
        }

        /// <summary>The node's bounds in world space, grown by padding on each side.</summary>
        internal Bounds WorldBounds(Node node, float padding)
        {
            var local = node.Bounds;
            var world = new Bounds(GeometryTransform.TransformPoint(local.center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                // Bits 0, 1 and 2 of i pick the sign per axis, giving all eight corners;
                // transforming them keeps any rotation or scale of GeometryTransform inside the
                // box.
                var corner = new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1);
                world.Encapsulate(GeometryTransform.TransformPoint(local.center + Vector3.Scale(local.extents, corner)));
            }
            // Expand takes the total size, so a padding of 0.5 grows each axis by 1.
            world.Expand(2f * padding);
            return world;
        }

        /// <summary>Shows the selected nodes, keeps refined ones hidden and removes the rest.</summary>
        internal void Apply(bool occlusionCulling, bool removeHiddenNodeMesh)
        {
            ShownNodes = 0;
            ShownTriangles = 0;
            foreach (var node in m_nodes)
            {
                // A selected node with no mesh or a refined node is only deactivated, keeping its
                // GameObject for when it is coarsened again.
                if (node.Selected && !node.Refined && node.Source.Mesh != null)
                {
                    Show(node, occlusionCulling);
                }
                else if (node.Selected && node.GameObject != null)
                {
                    node.GameObject.SetActive(false);
                    if (removeHiddenNodeMesh)
                    {
                        FreeMesh(node);
                    }
                }
                else if (!node.Selected)
                {
                    Remove(node);
                }
                // Next frame's refinement test reads this to apply hysteresis.
                node.WasRefined = node.Refined;
            }
        }

        private void Show(Node node, bool occlusionCulling)
        {
            if (node.GameObject == null)
            {
                Create(node);
            }
            // The mesh is built on first show and rebuilt after FreeMesh; the collider shares the
            // same mesh instance.
            if (node.Filter.sharedMesh == null)
            {
                node.Filter.sharedMesh = m_instantiator.CreateMesh(node.Source.Mesh, m_materialFlags.normals);
                if (node.Collider != null)
                {
                    node.Collider.sharedMesh = node.Filter.sharedMesh;
                }
            }
            node.GameObject.SetActive(true);
            // An occluded node keeps its collider, so the rays can find it again.
            node.Renderer.enabled = !(occlusionCulling && node.Culling != null && node.Culling.IsOccluded && !CameraInside(node));
            ShownNodes++;
            ShownTriangles += node.Triangles;
        }

        private bool CameraInside(Node node)
        {
            // Returns false when bbox-only partitions are off or no viewer camera is set, so an
            // occluded node is hidden even with the camera inside it.
            return OcclusionConfig.useBboxOnlyPartitions && ViewerCamera != null
                && WorldBounds(node, OcclusionConfig.bboxOnlyPartitionPadding).Contains(ViewerCamera.transform.position);
        }

        private void Create(Node node)
        {
            var go = new GameObject(node.Source.Name ?? "Node " + node.Source.LogicalIndex);
            // Passing false keeps the assigned values local, so the node pose is relative to
            // GeometryTransform.
            go.transform.SetParent(GeometryTransform, false);
            go.transform.localPosition = node.Position;
            go.transform.localRotation = node.Rotation;
            go.transform.localScale = node.Scale;
            if (ModelLayer >= 0)
            {
                go.layer = ModelLayer;
            }
            node.Filter = go.AddComponent<MeshFilter>();
            node.Renderer = go.AddComponent<MeshRenderer>();
            // Materials come from the instantiator, which makes one per glTF material and shares
            // it across nodes.
            node.Renderer.sharedMaterials = m_instantiator.CreateMaterials(node.Source.Mesh, m_material, m_transparentMaterial, m_materialFlags);
            node.Renderer.lightProbeUsage = m_materialFlags.lightProbeUsage ? LightProbeUsage.BlendProbes : LightProbeUsage.Off;
            // Without the model layer the rays could not tell streamed geometry apart.
            if (UseOcclusionCulling && ModelLayer >= 0)
            {
                node.Collider = go.AddComponent<MeshCollider>();
                node.Culling = go.AddComponent<StreamingOcclusionCullingObject>();
            }
            node.GameObject = go;
        }

        private static void FreeMesh(Node node)
        {
            // Only the node's own mesh, made in Show, is destroyed; the shared materials stay.
            Object.Destroy(node.Filter.sharedMesh);
            node.Filter.sharedMesh = null;
            if (node.Collider != null)
            {
                node.Collider.sharedMesh = null;
            }
        }

        private static void Remove(Node node)
        {
            if (node.GameObject != null)
            {
                FreeMesh(node);
                // Filter and Renderer keep their old references, but Show checks GameObject first
                // and Create replaces them.
                Object.Destroy(node.GameObject);
                node.GameObject = null;
                node.Collider = null;
                node.Culling = null;
            }
        }

        /// <summary>Removes every node's GameObject.</summary>
        internal void ClearNodes()
        {
            foreach (var node in m_nodes)
            {
                Remove(node);
                // Clearing WasRefined means the next selection applies creationPadding, as for a
                // fresh node.
                node.Selected = node.Refined = node.WasRefined = false;
            }
            ShownNodes = 0;
            ShownTriangles = 0;
        }

        public void Discard()
        {
            // The controller's Update drops discarded models, so this model is neither loaded nor
            // selected again.
            IsDiscarded = true;
            ClearNodes();
        }

        /// <summary>
        /// The model's coarsest meshes (each top-most node that has one) in model space, as one mesh.
        /// </summary>
        public static async Task<Mesh> FetchColliderMesh(string url)
        {
            // This path uses no cache, size limit or cancellation.
            var instantiator = new GltfInstantiator(Parse(await Download(url, CancellationToken.None)));
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            var pending = new Stack<SharpGLTF.Schema2.Node>(instantiator.Roots);
            while (pending.Count > 0)
            {
                var node = pending.Pop();
                if (node.Mesh == null)
                {
                    // A meshless node is replaced by its children; the search stops at each meshed
                    // node and skips the meshes below it.
                    node.VisualChildren.ToList().ForEach(pending.Push);
                    continue;
                }
                GltfInstantiator.GetPose(node, out var position, out var rotation, out var scale);
                var mesh = instantiator.CreateMesh(node.Mesh, NormalsMode.CALCULATEFROMTHETRIANGLES);
                // Indices are offset by the vertex count before this mesh's vertices are appended:
                // after 100 vertices, index 0 becomes 100.
                triangles.AddRange(mesh.triangles.Select(t => t + vertices.Count));
                vertices.AddRange(mesh.vertices.Select(v => position + rotation * Vector3.Scale(scale, v)));
            }
            var result = new Mesh { name = url, vertices = vertices.ToArray(), triangles = triangles.ToArray() };
            result.RecalculateNormals();
            return result;
        }
    }
}
