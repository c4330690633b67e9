// Stand-in for UnityEngine.UI.ScrollRect: src only sets the scroll position (0..1 per axis, y = 1 is the top), which is kept as given; layout is not computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public Vector2 normalizedPosition { get; set; }
    }
}
