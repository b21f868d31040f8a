using System;
using System.Linq;
using System.Threading.Tasks;
using Valsafen;
using UnityEngine;
using UnityEngine.Events;

public class StreamingModel : MonoBehaviour
{
    public StreamController streamController;
    public string sourceUrl;
    public string hashCode;

    public bool lightProbeUsage;
    public bool customMaterials;
    public Material material;
    public Material transparentMaterial;

    /// <summary>
    ///     Handles cancellation of async tasks at Destroy, OnDisable and Scene change.
    /// </summary>
    public IDestroyTokenWrapper DestroyTokenWrapper { get; private set; }

    //runtime options:
    public NormalsMode normals = NormalsMode.CALCULATEFROMTHETRIANGLES;
    /// <summary>
    /// Private, so the Range slider is not shown and the value stays 0.5.
    /// </summary>
    [Range(0.0f, 1.0f)]
    private float alphaClipThreshold = 0.5f;
    public StreamingModelRuntimeOptions StreamingRuntimeOptionsSettings = new StreamingModelRuntimeOptions();

    //internal:
    private bool m_registered = false;

    internal ModelImplementation m_implementation;
    private Action m_OnSuccess;
    private Action<Exception> m_OnFail;

    private void SetupImpl()
    {
        if (DestroyTokenWrapper == null)
        {
            DestroyTokenWrapper = DestroyTokenWrapperFactory.CreateIDestroyTokenWrapper(this);
        }

        MaterialFlags materialFlags = new MaterialFlags
        {
            normals = normals,
            alphaClipThreshold = alphaClipThreshold,

            lightProbeUsage = lightProbeUsage,
            customMaterials = customMaterials
        };

        // The model captures the current token; CancelActiveToken later replaces it, so a new
        // implementation picks up the new one.
        m_implementation = new ModelImplementation(sourceUrl, hashCode, material, transparentMaterial, materialFlags, StreamingRuntimeOptionsSettings, DestroyTokenWrapper.CancellationToken);
        // Settings are read from the controller when the implementation is built, so later
        // controller changes do not reach existing models.
        m_implementation.OcclusionConfig = streamController.streamControllerMonobehaviourConfiguration.GetBoundingBoxOnlyConfig();
        m_implementation.GeometryTransform = transform;
        m_implementation.ViewerCamera = streamController.streamControllerMonobehaviourConfiguration.viewerCamera;
        m_implementation.UseOcclusionCulling = streamController.streamControllerMonobehaviourConfiguration.occlusionCulling;
        m_implementation.ModelLayer = streamController.streamControllerMonobehaviourConfiguration.modelLayer;

        // Stored callbacks are handed over so callers may register them before the model is set
        // up.
        m_implementation.OnLoadFail = m_OnFail;
        m_implementation.OnLoadSuccess = m_OnSuccess;
    }

    private void Update()
    {
        if (streamController == null)
        {
            //if the streamController is null, we can't do anything here!
            return;
        }

        // Set up lazily in Update, and again after OnDisable discarded the previous
        // implementation.
        if (m_implementation == null || m_implementation.IsDiscarded)
            SetupImpl();

        // Registration waits until the controller is known, since it may be assigned after Awake.
        if (!m_registered)
        {
            streamController.AddModel(this);
            m_registered = true;
        }

    }
    private void OnDisable()
    {
        // Cancel first so in-flight loads stop before the implementation is discarded.
        DestroyTokenWrapper?.CancelActiveToken();
        if (m_registered && streamController != null)
        {
            streamController.RemoveModel(this);
            m_registered = false;
        }

        if (m_implementation != null)
        {
            m_implementation.Discard();
            m_implementation = null;
        }
    }

    private void OnDestroy()
    {
        DestroyTokenWrapper?.CancelActiveToken();
        DestroyTokenWrapper?.Dispose();

        // Unlike OnDisable this removes unconditionally; removing an unregistered model from the
        // HashSet does nothing.
        if (streamController != null)
        {
            streamController.RemoveModel(this);
            m_registered = false;
        }

        if (m_implementation != null)
        {
            m_implementation.Discard();
            m_implementation = null;
        }
    }

    /// <summary>
    /// Immediately invokes the callback if the model is already loaded or sets the callback for when the model is loaded
    /// </summary>
    /// <param name="onSuccess">callback to invoke when model is loaded</param>
    public void SetLoadedCallback(Action onSuccess)
    {
        // A discarded or missing implementation cannot take the callback, so it is stored for the
        // next SetupImpl.
        if (m_implementation != null && !m_implementation.IsDiscarded)
        {
            if (m_implementation.IsInitialized)
            {
                onSuccess?.Invoke();
            }
            else
            {
                // Replaces any success callback already set on this implementation.
                m_implementation.OnLoadSuccess = onSuccess;
            }
        }
        else
        {
            m_OnSuccess = onSuccess;
        }
    }

    /// <summary>
    /// Sets a callback for when the model fails to load
    /// </summary>
    /// <param name="onFail">callback to invoke when the model fails to load</param>
    public void SetLoadFailedCallback(Action<Exception> onFail)
    {
        // A discarded or missing implementation cannot take the callback, so it is stored for the
        // next SetupImpl.
        if (m_implementation != null && !m_implementation.IsDiscarded)
        {
            m_implementation.OnLoadFail = onFail;
        }
        else
        {
            m_OnFail = onFail;
        }
    }

    /// <summary>
    /// Retrieves a mesh from a URL. Will load the base mesh and collider mesh.
    /// </summary>
    /// <param name="url">URL of the XRG mesh</param>
    /// <returns>Task resolving to a UnityEngine.Mesh</returns>
    public static Task<Mesh> FetchColliderMesh(string url)
    {
        return ModelImplementation.FetchColliderMesh(url);
    }
}
