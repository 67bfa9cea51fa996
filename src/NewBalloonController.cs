/*
 * Grows the balloon's scale by a fixed step per pump and shrinks it steadily each frame. Its
 * sprite changes by size, and it bursts past a limit by resetting, hiding itself and raising
 * OnExploded.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class MyEvent : UnityEvent { }

public class NewBalloonController : MonoBehaviour
{
    public delegate void OnBalloonExploded();
    public OnBalloonExploded OnExploded;

    /// <summary>
    /// The per-second shrink rate equals the per-tap growth, so tapping faster than once a second
    /// makes the balloon grow.
    /// </summary>
    const float COUNTER_TAP_FORCE = 0.2f;
    const float TAP_FORCE = 0.2f;
    public Sprite normalBalloon;
    public Sprite fatBalloon;
    [HideInInspector] public SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        
    }

    void Start()
    {
        LoadSprite();
    }

    public void LoadSprite()
    {       
        spriteRenderer.sprite = normalBalloon;
    }

   

    // Update is called once per frame
    void Update()
    {
        AddCounterTapForce();

        SizeControl();

        }

    void AddCounterTapForce()
    {
        // Deflation stops at 0.8 on both axes, which is also the size Explode resets to.
        if (transform.localScale.x > 0.8f && transform.localScale.y > 0.8f)
        {
            transform.localScale -= new Vector3(COUNTER_TAP_FORCE, COUNTER_TAP_FORCE) * Time.deltaTime;
        }
    }

    public void PumpAir(System.Action onFinish)
    {
        transform.localScale += new Vector3(TAP_FORCE, TAP_FORCE);
        onFinish?.Invoke();
    }

    void SizeControl()
    {

        // Both axes must pass a threshold; the sprite is reassigned every frame.
        if (transform.localScale.x > 1.4f && transform.localScale.y > 1.4f)
        {
            spriteRenderer.sprite = fatBalloon;
        }
        else
        {
            spriteRenderer.sprite = normalBalloon;
        }

        if (transform.localScale.x > 2f && transform.localScale.y > 2f)
        {
            Explode();
        }
    }

    void Explode()
    {
        // The scale is reset before deactivating, so a reactivated balloon starts small.
        transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        gameObject.SetActive(false);
        OnExploded?.Invoke();
    }
}
