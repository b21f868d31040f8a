using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Valsafen
{
    /// <summary>
    /// Loads the registered models and, each frame, selects their nodes: starting from the roots it
    /// refines the node of highest priority (nearest for its size, times the model's quality
    /// priority) while the camera is within its refine distance and the triangles stay within the
    /// budget.
    /// </summary>
    public class StreamControllerImplementation
    {
        [Serializable]
        public class StreamControllerInitOptions
        {
            [Tooltip("Distances beyond CloseUpDistance are multiplied by this; larger values stream coarser.")]
            public float DistanceFactor = 1f;

            [Tooltip("Within this distance (in meters) distances are multiplied by CloseUpDistanceFactor instead.")]
            public float CloseUpDistance = 2f;

            public float CloseUpDistanceFactor = 0.5f;

            [Tooltip("A node is refined while the camera is within its radius times MaximumQuality; 0 sets no maximum.")]
            public float MaximumQuality = 10f;

            [Tooltip("A model file larger than this fails to load.")]
            public float MaxDownloadSizeInMB = 100f;

            public int TriangleBudget = 1000000;

            [Tooltip("Frees the mesh of a node hidden behind its children; it is rebuilt when shown again.")]
            public bool removeHiddenNodeMesh = false;

            [Tooltip("Counts the roots, which are always shown, against the triangle budget.")]
            public bool alwaysCountRoots = true;
        }

        /// <summary>
        /// With useBboxOnlyPartitions a node's distance is the distance to its bounds grown by
        /// bboxOnlyPartitionPadding (0 inside), else to their centre. Within leafDistanceThreshold
        /// the distance is taken to the nearest leaf below the node.
        /// </summary>
        public class BoundingBoxOnlyConfig
        {
            public readonly bool useBboxOnlyPartitions;
            public readonly float bboxOnlyPartitionPadding;
            public readonly float leafDistanceThreshold;

            public BoundingBoxOnlyConfig(bool useBboxOnlyPartitions, float bboxOnlyPartitionPadding, float leafDistanceThreshold)
            {
                this.useBboxOnlyPartitions = useBboxOnlyPartitions;
                this.bboxOnlyPartitionPadding = bboxOnlyPartitionPadding;
                this.leafDistanceThreshold = leafDistanceThreshold;
            }
        }

        // Read each frame, so later changes to the options take effect.
        private readonly StreamControllerInitOptions m_options;
        private readonly BoundingBoxOnlyConfig m_bboxConfig;
        private readonly HiddenNodeSettings m_hiddenNodeSettings;
        private readonly HashSet<ModelImplementation> m_loading = new HashSet<ModelImplementation>();
        private List<ModelImplementation> m_models = new List<ModelImplementation>();

        public StreamControllerImplementation(StreamControllerInitOptions options, BoundingBoxOnlyConfig bboxConfig, HiddenNodeSettings hiddenNodeSettings)
        {
            m_options = options;
            m_bboxConfig = bboxConfig;
            m_hiddenNodeSettings = hiddenNodeSettings;
        }

        public int TriangleBudget => m_options.TriangleBudget;

        /// <summary>The triangles of all nodes shown.</summary>
        public int ShownTriangles { get; private set; }

        public void Update(IEnumerable<ModelImplementation> models, Camera camera, CancellationToken cancellationToken, bool occlusionCulling)
        {
            m_models = models.Where(m => !m.IsDiscarded).ToList();
            m_loading.RemoveWhere(m => !m_models.Contains(m));
            foreach (var model in m_models)
            {
                if (m_loading.Add(model))
                {
                    _ = model.Load(m_options.MaxDownloadSizeInMB, cancellationToken);
                }
            }
            if (camera == null)
            {
                return;
            }
            var cameraPosition = camera.transform.position;
            var loaded = m_models.Where(m => m.IsInitialized).ToList();
            var queue = new PriorityQueue<(ModelImplementation.Node node, float distance), float>();
            int used = 0;
            foreach (var model in loaded)
            {
                foreach (var node in model.m_nodes)
                {
                    node.Selected = node.Refined = false;
                }
                foreach (var root in model.m_roots)
                {
                    root.Selected = true;
                    used += m_options.alwaysCountRoots ? root.Triangles : 0;
                    Enqueue(queue, root, cameraPosition);
                }
            }
            while (queue.TryDequeue(out var entry, out _))
            {
                var node = entry.node;
                if (node.Children.Count == 0 || !WantsRefinement(node, entry.distance))
                {
                    continue;
                }
                int cost = node.ChildTriangles - (node.Parent != null || m_options.alwaysCountRoots ? node.Triangles : 0);
                bool highPriority = m_hiddenNodeSettings.allowHighPriorityBudgetOverride && node.Model.WorldBounds(node, m_bboxConfig.bboxOnlyPartitionPadding).Contains(cameraPosition);
                if (used + cost > m_options.TriangleBudget && !highPriority)
                {
                    continue;
                }
                used += cost;
                node.Refined = true;
                foreach (var child in node.Children)
                {
                    child.Selected = true;
                    Enqueue(queue, child, cameraPosition);
                }
            }
            foreach (var model in loaded)
            {
                model.Apply(occlusionCulling, m_options.removeHiddenNodeMesh);
            }
            ShownTriangles = loaded.Sum(m => m.ShownTriangles);
        }

        /// <summary>MaximumQuality 0 sets no maximum: every distance is within it.</summary>
        private float RefineDistance(ModelImplementation.Node node)
        {
            return m_options.MaximumQuality == 0f ? float.PositiveInfinity : Size(node) * m_options.MaximumQuality;
        }

        /// <summary>The node's radius times the model's quality priority.</summary>
        private float Size(ModelImplementation.Node node)
        {
            return node.Model.WorldBounds(node, 0f).extents.magnitude * (1 + node.Model.QualityPriority);
        }

        /// <summary>Queues the node with its distance, nearer and larger nodes first.</summary>
        private void Enqueue(PriorityQueue<(ModelImplementation.Node, float), float> queue, ModelImplementation.Node node, Vector3 cameraPosition)
        {
            float distance = Distance(node, cameraPosition);
            queue.Enqueue((node, distance), -Size(node) / Mathf.Max(distance, 1e-4f));
        }

        /// <summary>
        /// The hidden-node paddings are the hysteresis: a coarse node is refined within its refine
        /// distance plus creationPadding and stays refined within it plus removalPadding.
        /// </summary>
        private bool WantsRefinement(ModelImplementation.Node node, float distance)
        {
            // A node without a mesh has no coarse form to show.
            if (node.Source.Mesh == null)
            {
                return true;
            }
            float padding = !m_hiddenNodeSettings.enabled ? 0f : node.WasRefined ? m_hiddenNodeSettings.removalPadding : m_hiddenNodeSettings.creationPadding;
            return distance - padding < RefineDistance(node);
        }

        private float Distance(ModelImplementation.Node node, Vector3 cameraPosition)
        {
            float distance = BoundsDistance(node, cameraPosition);
            if (distance < m_bboxConfig.leafDistanceThreshold)
            {
                distance = LeafDistance(node, cameraPosition);
            }
            return distance * (distance < m_options.CloseUpDistance ? m_options.CloseUpDistanceFactor : m_options.DistanceFactor);
        }

        private float LeafDistance(ModelImplementation.Node node, Vector3 cameraPosition)
        {
            return node.Children.Count == 0 ? BoundsDistance(node, cameraPosition) : node.Children.Min(c => LeafDistance(c, cameraPosition));
        }

        private float BoundsDistance(ModelImplementation.Node node, Vector3 cameraPosition)
        {
            if (!m_bboxConfig.useBboxOnlyPartitions)
            {
                return Vector3.Distance(node.Model.WorldBounds(node, 0f).center, cameraPosition);
            }
            return Mathf.Sqrt(node.Model.WorldBounds(node, m_bboxConfig.bboxOnlyPartitionPadding).SqrDistance(cameraPosition));
        }

        /// <summary>The models follow the controller's new viewer camera.</summary>
        public void OnCameraChanged(Camera previousCamera, Camera newCamera)
        {
            foreach (var model in m_models)
            {
                model.ViewerCamera = newCamera;
            }
        }

        /// <summary>Loads cancelled with the controller's token start again once it is enabled.</summary>
        public void OnDisable()
        {
            m_loading.RemoveWhere(m => !m.IsInitialized);
        }

        /// <summary>Nothing streams the models any more: their nodes are removed.</summary>
        public void OnDestroy()
        {
            foreach (var model in m_models)
            {
                model.ClearNodes();
            }
            m_models.Clear();
            m_loading.Clear();
        }
    }
}
