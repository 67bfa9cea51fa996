/*
 * Cycles this object's Image through the configured sprites on a UniRx timer that Start creates
 * and OnDisable disposes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class BackgroundImageSwitcher : MonoBehaviour
{
    private int index;
    private CompositeDisposable disposable;

    [SerializeField]
    private List<Sprite> spritesList;

    private Image image;

    private void Awake()
    {
        image = GetComponent<Image>();
    }

	// Use this for initialization
	private void Start () {
        disposable = new CompositeDisposable();
        // Ticks after one second, then every thirty.
        Observable
            .Timer(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(30))
            .Subscribe(x =>
            {
                SwitchImage();
            })
            .AddTo(disposable);
    }
    private void OnDisable()
    {
        if (disposable != null)
        {
            disposable.Dispose();
            // Nulling makes a repeated OnDisable a no-op.
            disposable = null;
        }
    }
    private void SwitchImage()
    {
        // The list must not be empty.
        image.sprite = spritesList[index];
        // With three sprites, index runs 0, 1, 2, 0.
        index = index == spritesList.Count - 1 ? 0 : index + 1;
    }
}
