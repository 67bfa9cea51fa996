/*
 * Exposes the text component that PopUpErrorPanel writes its message into.
 */
using UnityEngine;

public class PopUpErrorPanelConfig : MonoBehaviour
{
    [SerializeField]
    private TMPro.TextMeshProUGUI content;
    public TMPro.TextMeshProUGUI Content { get { return content; } }
}
