// Stand-in for the UI Extensions library's ExtensionsToggle, which that library declares in namespace UnityEngine.UI.
namespace UnityEngine.UI
{
    public class ExtensionsToggle : Selectable
    {
        public bool IsOn { get; set; }
    }
}
