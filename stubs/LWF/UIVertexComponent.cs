// Stand-in for LWF (the Flash-animation renderer), its UI renderer component: draws nothing;
// holds enabled and raycastTarget for the code that sets them.
using UnityEngine;

namespace LWF.UIVertexRenderer
{
    public class UIVertexComponent : MonoBehaviour
    {
        public bool raycastTarget { get; set; } = true;
    }
}
