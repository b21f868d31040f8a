/*
 * At runtime load, constructs a GltfInstantiator with a null argument and discards the instance.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Networking;
using UnityEngine.Serialization;

public static class PolygonStreamingLinker
{
    [RuntimeInitializeOnLoadMethod]
    private static void LinkGltfInstantiator()
    {
        new Valsafen.GltfInstantiator(null);
    }
}
