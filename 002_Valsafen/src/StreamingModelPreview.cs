using Valsafen;
using UnityEngine;

[ExecuteInEditMode]
public class StreamingModelPreview : MonoBehaviour
{
}
