// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup: they keep their state; nothing draws.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// Unity gives a Canvas its RectTransform as soon as the Canvas is added; this stub swaps
        /// it in only at Awake.
        /// </summary>
        void Awake() { RectTransform.Ensure(gameObject); }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }
}
