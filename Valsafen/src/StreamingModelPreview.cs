/*
 * An empty component marked to execute in edit mode.
 */
using Valsafen;
using UnityEngine;
using UnityEngine.Networking;

[ExecuteInEditMode]
public class StreamingModelPreview : MonoBehaviour
{
}
