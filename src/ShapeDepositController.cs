/*
 * Counts the shapes dropped into one deposit toward a target of 6 plus the level. It animates a
 * child slider toward that count and tints its sprites and slider images by active and filled
 * state. Start caches those children, so InitLevel, which writes to the slider, must run after
 * Start. When the count equals the target, it reports to ShapeDepositContainer.depositcontainer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShapeDepositController : MonoBehaviour
{
    public enum Type : byte{ None, Square, Triangle, Circle, Cross, Star }

    public Type myType = Type.None;
    public int myId = 0;
    private int collectedShapes = 0;
    private int maxDepositedShapes = 6;
    private bool active = false;

    private List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>( );
    private Slider progressSlider;
    private List<Image> progressSliderImages = new List<Image>();
    private ParticleSystem matchParticle;

    void Start()
    {
        matchParticle = GetComponentInChildren<ParticleSystem>( );
        spriteRenderers = GetComponentsInChildren<SpriteRenderer>( ).ToList( );

        progressSlider = GetComponentInChildren<Slider>( );
        progressSliderImages = progressSlider.gameObject.GetComponentsInChildren<Image>( ).ToList( );
    }

    public void InitLevel(int level = 0)
    {
        collectedShapes = 0;
        // For example, level 2 needs 8 shapes.
        maxDepositedShapes = 6 + level;

        progressSlider.value = collectedShapes;
        progressSlider.maxValue =maxDepositedShapes;

        // Setting the property also repaints the deposit; with a zeroed count and a level of 0 or
        // more, it turns white at 0.2 alpha.
        Active = false;
    }

    public bool Active
    {
        get => active;
        set
        {
            active = value;

            // Filled deposits turn grey and unfilled ones white; an active deposit stays strong
            // and an inactive one fades to 0.2 alpha.
            if (IsFilled)
            {
                Color newColor = new Color(.7f, .7f, .7f, 1);
                if (active)
                {
                    newColor.a = .8f;
                } else
                {
                    newColor.a = .2f;
                }

                spriteRenderers.ForEach(sprite => sprite.color = newColor);
                progressSliderImages.ForEach(image => image.color = newColor);

                return;
            }

            Color unfilledColor = Color.white;
            if (active)
            {
                unfilledColor.a = 1;
            } else
            {
                unfilledColor.a = .2f;
            }

            spriteRenderers.ForEach(sprite => sprite.color = unfilledColor);
            progressSliderImages.ForEach(image => image.color = unfilledColor);
        }
    }

    IEnumerator ChangeSlider( )
    {
        // Adds 0.05 every 0.01 s while the value is at most the count, so a rise from 2 to 3 takes
        // about 21 steps.
        while (progressSlider.value <= collectedShapes)
        {
            progressSlider.value += 0.05f;
            yield return new WaitForSeconds (0.01f);
        }
    }

    public int CollectedShapes
    {
        get => collectedShapes;
        set
        {
            // Each set plays the particle and starts another slider coroutine, even while earlier
            // ones are still running.
            matchParticle.Play( );
            collectedShapes = value;
            StartCoroutine ( ChangeSlider ( ) );
            CheckContainerFilled();
        }
    }

    /// <summary>
    /// This uses exact equality, so the target counts as reached only when the count lands on it
    /// exactly.
    /// </summary>
    public bool IsFilled => collectedShapes == maxDepositedShapes;

    private void CheckContainerFilled( )
    {
        if (IsFilled)
        {
            ShapeDepositContainer.depositcontainer.FilledOneMore(myId,this);

        }
    }
}
