// Stand-in for DynamicUI (an outside UI package, not in this repo): DUICanvas, the canvas its panels
// belong to; the scripts run coroutines on it.
using UnityEngine;

namespace DynamicUI
{
    public class DUICanvas : MonoBehaviour
    {
    }
}
