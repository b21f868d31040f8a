// Stand-in for the asset bundle tool's AssetBundleHelper component. ModelViewingDevice adds it to
// itself; nothing in the project calls a member of it, so the stand-in holds none.
using UnityEngine;

namespace AssetBundleTool
{
    public class AssetBundleHelper : MonoBehaviour
    {
    }
}
