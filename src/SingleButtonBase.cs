using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the buttons that run one action: while enabled, a click on the Button of the same
/// object runs ButtonOnClick.
/// </summary>
[RequireComponent(typeof(Button))]
public abstract class SingleButtonBase : MonoBehaviour
{
    protected Button button;

    protected virtual void Awake()
    {
        button = GetComponent<Button>();
    }

    protected virtual void OnEnable()
    {
        button.onClick.AddListener(ButtonOnClick);
    }

    protected virtual void OnDisable()
    {
        button.onClick.RemoveListener(ButtonOnClick);
    }

    public abstract void ButtonOnClick();
}
