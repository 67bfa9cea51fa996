/*
 * Menu button whose click does nothing; subclasses such as ButtonNews override ButtonOnClick.
 */
using UnityEngine;

public class ButtonMenu : SingleButtonBase
{
    public override void ButtonOnClick()
    {
    }
}
