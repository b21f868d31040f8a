/*
 * Drives streaming for the registered models each frame. Models add and remove themselves, and
 * Update passes that set, the viewer camera, a cancellation token and the occlusion flag to the
 * implementation, then advances the occlusion culler. Start builds the implementation from the
 * serialized configuration and falls back to Camera.main. When culling is on and the layer exists,
 * Start also creates a static collider checker and one static culler shared by all started
 * controllers. Camera changes flow from the configuration's setter through HandleCameraChanged.
 * Disabling cancels and renews the token; destroying unsubscribes, releases the culler with its
 * last user and disposes the token wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Valsafen;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;

/// <summary>
/// The order of -50 runs this Update before components at the default order of 0, such as
/// StreamingModel, in the same frame.
/// </summary>
[DefaultExecutionOrder(-50)]
public class StreamController : MonoBehaviour
{
    [Serializable]
    public class StreamControllerMonobehaviourConfiguration
    {
        [SerializeField]
        [FormerlySerializedAs("viewerCamera")]
        private Camera m_viewerCamera;

        /// <summary>
        /// Not serialized, so subscribers are not saved with the scene; Start subscribes
        /// HandleCameraChanged here.
        /// </summary>
        [NonSerialized]
        public Action<Camera, Camera> OnCameraChanged;

        [Tooltip("Set this to the camera that you will use to move around the scene. Geometry is updated based on the position of the camera.")]
        public Camera viewerCamera
        {
            get => m_viewerCamera;
            set
            {
                // Unity's == applies, so a destroyed camera compares equal to null; assigning the
                // same camera raises no event.
                if (m_viewerCamera == value)
                {
                    return;
                }

                // The old camera is captured before the overwrite so listeners receive the pair
                // (old, new).
                var previousCamera = m_viewerCamera;
                m_viewerCamera = value;
                OnCameraChanged?.Invoke(previousCamera, value);
            }
        }


#pragma warning disable 0108, 0114
        [Tooltip("Dynamically Occlusion Culling"), Space(10)]
        public bool occlusionCulling = true;

        /// <summary>
        /// Start overwrites this with the lookup of the "PolygonStreaming" layer; -1 means that
        /// layer was not found.
        /// </summary>
        public int modelLayer = -1;

        /// <summary>
        /// This and raysPerFrame are read only by the controller that first creates the shared
        /// culler; later controllers' values are ignored.
        /// </summary>
        [Tooltip("Determine how many frames should be accumulated to decide whether an object should be hidden.")]
        [SerializeField]
        public int timeSlicing = 120;

        [Tooltip("How many rays are generated per frame.")]
        [SerializeField]
        public int raysPerFrame = 256;

        /// <summary>
        /// ~0 selects every layer; Start ORs in the model layer bit, e.g. layer 8 adds 1 &lt;&lt; 8
        /// = 256.
        /// </summary>
        [SerializeField]
        public LayerMask cullingMask = ~0;

        /// <summary>
        ///     Hidden node management settings
        /// </summary>
        [Space(10), Header("Hidden Node Management")]
        public HiddenNodeSettings hiddenNodeSettings = new HiddenNodeSettings();

        /// <summary>
        ///     Bounding box only partition settings for better visibility of large geometry
        /// </summary>
        [Header("Bounding Box Only Partition Settings")]
        [Tooltip("Use bounding box only partitions for better visibility when camera is inside objects and optimized occlusion culling. Prevents objects from disappearing when camera enters their bounds.")]
        public bool useBboxOnlyPartitions = true;

        [Tooltip("Padding added to bounding boxes to ensure geometry extending slightly beyond bounds remains visible (in meters)")]
        public float bboxOnlyPartitionPadding = 0.004f; // 4mm default padding

        [Tooltip("Camera distance (in meters) at which to switch to more accurate leaf-based distance calculations. Helps when camera is near or inside objects.")]
        public float leafDistanceThreshold = 10f; // 10m default threshold
#pragma warning restore 0108, 0114

        //converts the monobehaviour options to the StreamController (internal) configuration
        public StreamControllerImplementation.BoundingBoxOnlyConfig GetBoundingBoxOnlyConfig()
        {
            // Both the controller's Start and each model's setup build their bounding-box-only
            // settings from these three fields.
            return new StreamControllerImplementation.BoundingBoxOnlyConfig(
                useBboxOnlyPartitions,
                bboxOnlyPartitionPadding,
                leafDistanceThreshold
            );
        }

        /// <summary>
        /// Writes the camera field directly, so the copy raises no OnCameraChanged. The
        /// hiddenNodeSettings reference is shared rather than cloned; modelLayer and the event are
        /// not copied.
        /// </summary>
        public void CopyTo(StreamControllerMonobehaviourConfiguration copy)
        {
            copy.m_viewerCamera = m_viewerCamera;
            copy.occlusionCulling = occlusionCulling;
            copy.timeSlicing = timeSlicing;
            copy.raysPerFrame = raysPerFrame;
            copy.cullingMask = cullingMask;
            copy.hiddenNodeSettings = hiddenNodeSettings;
            copy.useBboxOnlyPartitions = useBboxOnlyPartitions;
            copy.bboxOnlyPartitionPadding = bboxOnlyPartitionPadding;
            copy.leafDistanceThreshold = leafDistanceThreshold;
        }
    }

    public StreamControllerMonobehaviourConfiguration streamControllerMonobehaviourConfiguration =
        new StreamControllerMonobehaviourConfiguration();

    public StreamControllerImplementation.StreamControllerInitOptions streamControllerInitOptions = new StreamControllerImplementation.StreamControllerInitOptions();

    //internal:
    private IDestroyTokenWrapper m_destroyTokenWrapper;
    /// <summary>
    /// Static, so one culler serves every controller in play.
    /// </summary>
    private static StreamingOcclusionCulling streamingOcclusionCulling;
    /// <summary>
    /// The started controllers that use the shared culler; it is destroyed with the last of them.
    /// </summary>
    private static readonly HashSet<StreamController> m_occlusionCullingUsers = new();

    /// <summary>
    /// Created once by the first controller that enables culling and kept after controllers are
    /// destroyed.
    /// </summary>
    private static IColliderIDChecker m_colliderIDChecker;

    /// <summary>
    /// Adding a model whose implementation is already present leaves one entry, but
    /// OnAddStreamingModel still fires.
    /// </summary>
    private HashSet<ModelImplementation> m_models = new();

    public Action<StreamingModel> OnAddStreamingModel { get; set; }
    public Action<StreamingModel> OnRemoveStreamingModel { get; set; }

    internal StreamControllerImplementation m_implementation;


    public void AddModel(StreamingModel model)
    {
        // Keys on the model's implementation as it is at call time.
        m_models.Add(model.m_implementation);
        OnAddStreamingModel?.Invoke(model);
    }

    public void RemoveModel(StreamingModel model)
    {
        m_models.Remove(model.m_implementation);
        OnRemoveStreamingModel?.Invoke(model);
    }

    private void Awake()
    {
        // Created in Awake so the token exists before Update, OnDisable or OnDestroy can read it.
        m_destroyTokenWrapper = DestroyTokenWrapperFactory.CreateIDestroyTokenWrapper(this);
    }

    private void Start()
    {
        // Subscribing before the fallback below lets the Camera.main assignment reach
        // HandleCameraChanged, where m_implementation already exists because it is built first.
        streamControllerMonobehaviourConfiguration.OnCameraChanged += HandleCameraChanged;

        var conf = streamControllerMonobehaviourConfiguration.GetBoundingBoxOnlyConfig();
        m_implementation = new StreamControllerImplementation(streamControllerInitOptions, conf, streamControllerMonobehaviourConfiguration.hiddenNodeSettings);

        if (streamControllerMonobehaviourConfiguration.viewerCamera == null)
        {
            Debug.LogWarning("XrgManager's viewerCamera property must be set! Defaulting to Camera.main");
            streamControllerMonobehaviourConfiguration.viewerCamera = Camera.main;
        }

        // Look up the layer called "PolygonStreaming"
        var modelLayer = LayerMask.NameToLayer("PolygonStreaming");
        // Stored so models can copy it into their implementations during setup.
        streamControllerMonobehaviourConfiguration.modelLayer = modelLayer;

        if (streamControllerMonobehaviourConfiguration.occlusionCulling)
        {
            if (modelLayer == -1)
            {
                Debug.LogError("PolygonStreaming layer not found! Occlusion culling will not work properly. Please add a 'PolygonStreaming' layer to your project.");
                // Returns without registering as a culling user; Update then finds no culler
                // unless another controller created one.
                return;
            }

            if (StreamController.m_colliderIDChecker == null)
            {
                //frame-stamped collision structure:
                m_colliderIDChecker = new ColliderIDCheckerStamped(() => { return Time.frameCount; }, 1048576 * 4);
            }

            if (streamingOcclusionCulling == null)
            {
                // The mask is widened only by the controller that creates the culler.
                streamControllerMonobehaviourConfiguration.cullingMask |= (1 << modelLayer);
                streamingOcclusionCulling = new StreamingOcclusionCulling(streamControllerMonobehaviourConfiguration.timeSlicing, streamControllerMonobehaviourConfiguration.raysPerFrame, streamControllerMonobehaviourConfiguration.cullingMask, m_colliderIDChecker);
            }
            // Only registered controllers can release the culler in OnDestroy; the set ignores a
            // repeated add.
            m_occlusionCullingUsers.Add(this);
        }
    }

    private void Update()
    {
        if (!enabled)
        {
            return;
        }
        // After OnDisable, the wrapper hands out a fresh token, so work started after re-enabling
        // is not already cancelled.
        m_implementation?.Update(m_models, streamControllerMonobehaviourConfiguration.viewerCamera, m_destroyTokenWrapper.CancellationToken, streamControllerMonobehaviourConfiguration.occlusionCulling);

        if (streamControllerMonobehaviourConfiguration.occlusionCulling)
        {
            // The shared culler is advanced once per controller with culling on, each passing its
            // own camera.
            streamingOcclusionCulling?.Update(streamControllerMonobehaviourConfiguration.viewerCamera);
        }
    }

    private void OnDisable()
    {
        // Cancels in-flight work tied to the current token and prepares a new one for re-enabling.
        m_destroyTokenWrapper?.CancelActiveToken();
        m_implementation?.OnDisable();
    }

    private void OnDestroy()
    {
        if (streamControllerMonobehaviourConfiguration != null)
        {
            streamControllerMonobehaviourConfiguration.OnCameraChanged -= HandleCameraChanged;
        }
        // Remove returns false for controllers that never registered, so they cannot tear down a
        // culler that others use. The last user destroys it and nulls the field so a later Start
        // creates a new one.
        if (m_occlusionCullingUsers.Remove(this) && m_occlusionCullingUsers.Count == 0)
        {
            streamingOcclusionCulling?.OnDestroy();
            streamingOcclusionCulling = null;
        }
        m_destroyTokenWrapper?.CancelActiveToken();
        // Once disposed, the wrapper's CancellationToken returns an already-cancelled token.
        m_destroyTokenWrapper?.Dispose();
        m_implementation?.OnDestroy();
        // Clears the frustum cache on every controller's destroy.
        StreamingOcclusionCullingObject.ClearFrustumCache();
    }

    private void OnValidate()
    {
        if (streamControllerMonobehaviourConfiguration.hiddenNodeSettings != null)
        {
            streamControllerMonobehaviourConfiguration.hiddenNodeSettings.OnValidate();
        }

        // Only outside play mode; assigning through the property raises OnCameraChanged, and
        // HandleCameraChanged tolerates a missing implementation and culler.
        if (streamControllerMonobehaviourConfiguration.occlusionCulling && streamControllerMonobehaviourConfiguration.viewerCamera == null && !Application.isPlaying)
        {
            streamControllerMonobehaviourConfiguration.viewerCamera = Camera.main;
        }

        Resources.Load<CacheSettings>("ValsafenCacheSettings");
    }

    private void HandleCameraChanged(Camera previousCamera, Camera newCamera)
    {
        // The frustum cache is cleared before the culler and implementation receive the new
        // camera.
        StreamingOcclusionCullingObject.ClearFrustumCache();
        if (streamControllerMonobehaviourConfiguration.occlusionCulling && streamingOcclusionCulling != null)
        {
            streamingOcclusionCulling.OnCameraChanged(newCamera);
        }

        if (m_implementation != null)
        {
            m_implementation.OnCameraChanged(previousCamera, newCamera);
        }
    }
}
