using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loops a tree from _startPos to _endPos over 3 seconds, doubling its scale, then picks a new
/// sprite and restarts.
/// </summary>
public class TreeMovement : MonoBehaviour
{
    // Reference to our manager
    [SerializeField]
    private CarManager _manager;

    [SerializeField]
    private Transform _startPos;
    [SerializeField]
    private Transform _endPos;

    [SerializeField]
    private List<Sprite> _treeSprite = new List<Sprite>();

    private float _myScale = 0.75f;

    private float remainingTime = 3;
    private Tween _moveTween;
    private Tween _scaleTween;
    private SpriteRenderer _sr;

    void Awake()
    {
        // Initializing our sprite rendered
        _sr = GetComponent<SpriteRenderer>();

        Init();
    }

    void Update()
    {

    }

    // Does the first initialization
    private void Init()
    {
        // Randomizes the tree
        _sr.sprite = _treeSprite[Random.Range(0,2)];

        // Sets tree position based on the parameters
        transform.position = _startPos.position;
        // A Vector2 sets z scale to 0.
        transform.localScale = new Vector2(_myScale, _myScale);

        TreePassingBy();
    }

    // Moves the tree on the game
    private void TreePassingBy()
    {
        // The restart runs from OnComplete, so each pass starts right after the last one ends.
        _moveTween = transform.DOMove(_endPos.position, remainingTime).OnComplete(() => EndReached());
        _scaleTween = transform.DOScale(new Vector2(_myScale * 2, _myScale * 2), remainingTime);  
    }

    // Resets all variables to inital values and initializes again
    private void EndReached()
    {
        // Both tweens are killed and cleared before Init creates new ones.
        _moveTween.Kill();
        _moveTween = null;

        _scaleTween.Kill();
        _scaleTween = null;      

        Init();        
    }
}
