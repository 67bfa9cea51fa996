/*
 * Setting CartoonID looks the cartoon up in the game manager singleton's cartoon list, copies its
 * thumbnail name, section image name and pixels-per-unit onto this button, then tints a background
 * sprite. Awake caches the sprite renderer that the SpriteRenderer property exposes.
 */
using System.Linq;
using EvvaRo;
using Firebase.Analytics;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System;
using UnityEngine.Serialization;

public class CartoonButton: MonoBehaviour
{
    public SpriteRenderer backgroundRenderer;
    public object SectionImage { get; private set; }
    SpriteRenderer spriteRenderer;

    string _urlImage;
    
    int PixelPerUnit;
    
    [SerializeField]
    public string UrlImage
    { get { return _urlImage; }
        set { _urlImage = value; }
    }

    public string NameFileMenu;
    public string NameFileSection;
	
    public Action<CartoonButton, Sprite> OnSpriteLoaded;

    private int _cartoonID;

    /// <summary>
    /// This is queried again on every read, so it reflects the shared list at that moment.
    /// </summary>
    public Cartoon Cartoon
    {
        get
        {
            return Singleton<GameManagerSingleton>.Instance.CartoonsList.FindCartoonByID(_cartoonID);
            
           
        }
    }

    public SpriteRenderer SpriteRenderer
    {
        get { return spriteRenderer; }
    }
    
    
    public int CartoonID
    {
        get { return _cartoonID; }

        set
        {
            _cartoonID = value;
            var cartoon = Cartoon;
            if (cartoon != null)
            {
                 NameFileMenu = cartoon.Thumbnail;
                 NameFileSection = cartoon.SectionImage;
                 PixelPerUnit  = cartoon.PixelPerUnit;

                 // The thumbnail feeds both NameFileMenu and UrlImage, and the section image feeds
                 // both section fields.
                 UrlImage = cartoon.Thumbnail;
                 SectionImage = cartoon.SectionImage;

                 if (backgroundRenderer == null)
                 {
                     Debug.Log("background Cadeira is NULL");
                     // The fallback is the last SpriteRenderer under the parent in hierarchy
                     // order, so this button needs a parent.
                     backgroundRenderer = this.transform.parent.GetComponentsInChildren<SpriteRenderer>().Last();
                 }
                 // White is applied even when a previous tint exists.
                 Color color = Color.white;
                 if (cartoon.ColorData != null)
                 {
                     color = cartoon.ColorData.Color;
                 }
                 backgroundRenderer.color = color;
            }
            else
            {
                Debug.LogError("Nao encontrado!!!");
            }
        }
    }

    /// <summary>
    /// SpriteRenderer returns null until Awake runs.
    /// </summary>
    void Awake() => spriteRenderer = GetComponent<SpriteRenderer>();

}
