using UnityEngine;

/// <summary>
/// A form canvas (register, login, recover password, age confirmation, profile creation or edit). ValidateAll checks
/// every active LoginInputField under it, each one showing its own mark, and is true only when all of them pass.
/// </summary>
public class FormCanvasManager : MonoBehaviour
{
    public bool ValidateAll()
    {
        var valid = true;
        foreach (var field in GetComponentsInChildren<LoginInputField>())
        {
            valid &= field.Validate();
        }
        return valid;
    }
}
