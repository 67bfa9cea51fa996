/*
 * Keeps an inspector reference to a warning sign and does nothing else.
 */
using UnityEngine;


public class IOSLocalPurchaseWarningSign : MonoBehaviour
{
    [SerializeField]
    private GameObject warningSign;

    // Start is called before the first frame update
    void Start()
    {
    }
}
