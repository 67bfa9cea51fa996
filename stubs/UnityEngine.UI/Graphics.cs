// Stand-in for Unity UI's graphics (UnityEngine.UI Graphic, Image, RawImage, Text): they draw nothing and keep their state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Material _material;
        public virtual Color color { get; set; } = Color.white;
        /// <summary>The material set on it, or its own copy of the default UI material.</summary>
        public virtual Material material { get => _material ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }; set => _material = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        Sprite _overrideSprite;
        float _fillAmount = 1f;
        public Sprite sprite { get; set; }
        /// <summary>The sprite shown: the override when set, otherwise the sprite.</summary>
        public Sprite overrideSprite { get => _overrideSprite != null ? _overrideSprite : sprite; set => _overrideSprite = value; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic { }

    public class Text : MaskableGraphic
    {
        string _text = "";
        public virtual string text { get => _text; set => _text = value ?? ""; }
    }
}
