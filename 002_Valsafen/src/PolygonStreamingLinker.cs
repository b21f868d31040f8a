using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Experimental.GlobalIllumination;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using UnityEngine.Experimental.Rendering;

public static class PolygonStreamingLinker
{
    /// <summary>
    /// Constructing the instantiator at load keeps the type referenced so code stripping does not
    /// remove it.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void LinkGltfInstantiator()
    {
        new Valsafen.GltfInstantiator(null);
    }
}
