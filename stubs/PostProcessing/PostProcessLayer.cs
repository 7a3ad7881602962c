// Stand-in for Unity's Post Processing package (UnityEngine.Rendering.PostProcessing.PostProcessLayer): keeps the camera's deferred fog settings; nothing draws.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessLayer : MonoBehaviour
    {
        public Fog fog = new Fog();
    }

    [Serializable]
    public class Fog
    {
        public bool enabled;
        public bool excludeSkybox;
    }
}
