// Unity engine stand-in: renderers, TextMesh, Camera, Canvas and CanvasGroup — plain state, nothing is drawn.
namespace UnityEngine
{
    public enum CameraClearFlags { Depth = 3 }
    public enum RenderMode { ScreenSpaceCamera = 1 }

    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; }
        // Reading gives this renderer its own copy of the shared material, as Unity does.
        public Material material
        {
            get => m_Material ?? (m_Material = sharedMaterial != null ? new Material(sharedMaterial) : new Material());
            set => m_Material = sharedMaterial = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public int positionCount { get => positions.Length; set => System.Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public int cullingMask { get; set; } = -1;
        /// <summary>
        /// Left unset, this is 0, a value this stub's enum does not name, whereas a new Unity
        /// camera starts with Skybox clearing.
        /// </summary>
        public CameraClearFlags clearFlags { get; set; }
        public float depth { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }

    // Alpha, interactable and blocksRaycasts reach the UI below it (Selectable and the host's click read them).
    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
