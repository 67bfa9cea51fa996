/*
 * Password-recovery form screen that holds a serialized email input field.
 */
using UnityEngine;

public class RecoverPasswordCanvasManager : FormCanvasManager
{
    [SerializeField]
    private LoginInputField emailInput;
}
