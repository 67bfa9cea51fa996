/*
 * Drives a Unity UI Toggle on the same object: every value change stores IsOn, shows the on or off
 * object group, swaps the background sprite and raises ToggleChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollbarController : MonoBehaviour
{
	public bool IsOn { get; set; }

	public event ChangedEventHandler ToggleChanged;

	[SerializeField] private Sprite backScrollbarOn;
    [SerializeField] private Sprite backScrollbarOff;
    [SerializeField] private Image spriteBackScrollbar;

	[SerializeField] private GameObject _onObjects;
	[SerializeField] private GameObject _offObjects;

	[SerializeField] private Toggle _toggle;

	private void Awake()
	{
		_toggle = GetComponent<Toggle>();
		_toggle.onValueChanged.AddListener(value => ValueChanged(value));
		if (spriteBackScrollbar == null) spriteBackScrollbar = GetComponent<Image>();
		// Pushes any IsOn value set before Awake into the toggle as its starting state.
		_toggle.isOn = IsOn;
	}

	public void ValueChanged(bool toggleValue)
	{
		// A call from code goes through the toggle, so a later tap starts from the state shown.
		if (_toggle.isOn != toggleValue) { _toggle.isOn = toggleValue; return; }
		IsOn = toggleValue;
		_offObjects?.SetActive(!IsOn);
		_onObjects?.SetActive(IsOn);
		spriteBackScrollbar.sprite = IsOn ? backScrollbarOn : backScrollbarOff;

		ToggleChanged?.Invoke(IsOn);
	}

}
