// Stand-in for UnityEngine.Canvas and UnityEngine.CanvasGroup: plain data; a disabled Canvas or a CanvasGroup with blocksRaycasts/interactable off stops taps (see UIInput).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = value < 0f ? 0f : (value > 1f ? 1f : value); } }
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}
