/*
 * Drives one tower block through its cycle: parked at its start position, hung under the hook with
 * the width the manager stores in NextBlockScaleX, then dropped to fall under physics. On landing,
 * it is compared with the block reported by GetFirstBlock and classed as centred, overhanging
 * right or overhanging left. An overhang trims the sprite to the overlap, shows the cut-off part
 * as a separate child piece, records the width for the next block and asks the manager for the
 * next block. Landing on any other block, or falling below y = -15, ends the game through
 * TowerGameManager.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Block_Script : MonoBehaviour
{
    private enum SidePosition
    {
        Left,
        Right,
        Center,
    }

    /// <summary>
    /// While true, landings are ignored. Drop clears it and the first valid landing sets it again,
    /// so each drop is scored once.
    /// </summary>
    public bool _collisionDetect = false;

    private Vector2 _startPosition;

    [SerializeField] private Transform _hookTransform, _anchorBlockTransform;
    private Transform _anchor;
    private Rigidbody2D _rb;
    [SerializeField] private TowerGameManager _Manager;
    [SerializeField] private GameObject CakeType;
    [SerializeField] private GameObject CakeCover;
    /// <summary>
    /// Static, so it is shared by all blocks: only the first block to fall below -15 calls
    /// GameOver. SetInicialPosition clears it.
    /// </summary>
    static bool _goCall;

    private GameObject _gObjBlockFall, _gObjSpriteBlock;

    Renderer _rendBlockCollided, _rendChild0;
    Vector2 _boundsBlockBelow, _sizeBlockBelow;
    float posMin, posMax, currrentMin, currrentMax, newSize, currentSize, newScale, newposition, nextScale;
    SidePosition _position;

    private void Awake()
    {
        // Captured in Awake so that Start and the reset methods can return the block to where it
        // was placed in the scene.
        _startPosition = transform.position;
    }

    public void Start()
    {
        _boundsBlockBelow = new Vector2(0, 0);
        transform.position = _startPosition;
        _collisionDetect = true;
        _anchor = transform.parent;
        // Child 0 must be the visible sprite and child 1 the cut-off piece; CutBlock relies on the
        // same order deeper down.
        _gObjSpriteBlock = transform.GetChild(0).gameObject;
        _gObjBlockFall = transform.GetChild(1).gameObject;
        _rb = GetComponent<Rigidbody2D>();
        _rb.constraints = RigidbodyConstraints2D.FreezePositionY;
        _rb.constraints |= RigidbodyConstraints2D.FreezePositionX;
        _rendChild0 = _gObjSpriteBlock.GetComponent<Renderer>();
    }
    private void FixedUpdate()
    {
        if (transform.position.y < -15)
        {
            if (_Manager._gameOver == false && _Manager._inGame == true && _goCall == false)
            {
                _goCall = true;
                _Manager.GameOver();
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Needs _Manager assigned and at least two blocks in its list, because GetFirstBlock reads
        // the second entry.
        Gizmos.DrawSphere(_Manager.GetFirstBlock().transform.position, 0.2f);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "TowerGameBlock" && _collisionDetect == false)
            if (_Manager._inGame && !_Manager._gameOver)
            {
                // GetFirstBlock returns the second-highest block. While this block falls, the
                // block on the hook is highest, so the second is the top of the tower; touching
                // any other block means a miss.
                if (collision.gameObject != _Manager.GetFirstBlock())
                {
                    _Manager.GameOver();
                }
                else
                {
                    _collisionDetect = true;

                    _rendBlockCollided = collision.gameObject.GetComponentInChildren<Renderer>();

                    // Allows 0.3 units of slack. The block counts as centred if its right edge
                    // overshoots by at most 0.3 with its left edge inside, or its left edge
                    // overshoots by at most 0.3 with its right edge inside. Example: below spans 0
                    // to 4; 0.2 to 4.25 is centred, while 0.2 to 4.5 is right.
                    if (_rendChild0.bounds.max.x <= _rendBlockCollided.bounds.max.x + 0.3f && _rendChild0.bounds.min.x >= _rendBlockCollided.bounds.min.x ||
                        _rendChild0.bounds.min.x >= (_rendBlockCollided.bounds.min.x - 0.3f) && _rendChild0.bounds.max.x <= _rendBlockCollided.bounds.max.x)
                    {
                        _position = SidePosition.Center;
                        _Manager.PlayParticleCenterFeedBack();
                    }
                    else if (_rendChild0.bounds.max.x > _rendBlockCollided.bounds.max.x + 0.3f)
                    {
                        _position = SidePosition.Right;
                        _boundsBlockBelow = collision.gameObject.GetComponentInChildren<Renderer>().bounds.max;
                    }
                    else
                    {
                        _position = SidePosition.Left;
                        _boundsBlockBelow = collision.gameObject.GetComponentInChildren<Renderer>().bounds.min;
                    }
                    _sizeBlockBelow = collision.gameObject.transform.localScale;
                    CutBlock();
                    // The Score setter adds one per assignment and redraws the text.
                    _Manager.Score++;
                }
            }
    }

    public void SetToHook()
    {
        _gObjBlockFall.SetActive(false);
        // Hangs the block a fixed distance below the hook and parents it to the hook, so it swings
        // with it.
        transform.position = new Vector2(_hookTransform.transform.position.x, _hookTransform.transform.position.y - 1.42f);
        transform.SetParent(_hookTransform);
        transform.rotation = Quaternion.Euler(new Vector2(0, 0));
        // NextBlockScaleX stays 0 until a cut has recorded a width, so the first block keeps its
        // own scale.
        if (_Manager.NextBlockScaleX != 0)
            _gObjSpriteBlock.transform.localScale = new Vector3(_Manager.NextBlockScaleX, _gObjSpriteBlock.transform.localScale.y, _gObjSpriteBlock.transform.localScale.z);
        else
            _gObjSpriteBlock.transform.localScale = new Vector3(_gObjSpriteBlock.transform.localScale.x, _gObjSpriteBlock.transform.localScale.y, _gObjSpriteBlock.transform.localScale.z);

        // Frozen while on the hook, so only the parent's movement carries it.
        _rb.constraints = RigidbodyConstraints2D.FreezeAll;
        _gObjSpriteBlock.transform.localPosition = new Vector3(0, _gObjSpriteBlock.transform.localPosition.y, _gObjSpriteBlock.transform.localPosition.z);
        // Lowers the scenery by this block's height to keep the work area in view.
        _Manager.FloorUp(GetComponentInChildren<Renderer>().bounds.size.y);
        SetCake();
    }
    void SetCake()
    {
    }

    public void Drop()
    {
        // Cleared so that OnCollisionEnter2D handles the coming landing.
        _collisionDetect = false;
        transform.SetParent(_anchorBlockTransform);
        _rb.constraints = RigidbodyConstraints2D.None;
        // This second assignment replaces the first, leaving only rotation frozen, so the block
        // falls without tipping.
        _rb.constraints = RigidbodyConstraints2D.FreezeRotation;
    }

    public void RandomForce()
    {
        transform.SetParent(_anchorBlockTransform);
        _rb.constraints = RigidbodyConstraints2D.None;
        // Gives a random up-and-right push of up to about 70 units per second (50 × √2) to scatter
        // blocks at game over.
        _rb.velocity = new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)) * 50;
    }

    public void Restart()
    {
        transform.SetParent(_anchorBlockTransform);
        transform.position = _startPosition;
        _rb = GetComponent<Rigidbody2D>();
        _rb.constraints = RigidbodyConstraints2D.None;
        _rb.constraints = RigidbodyConstraints2D.FreezeRotation;
    }

    public void SetInicialPosition()
    {
        _goCall = false;
        _collisionDetect = true;
        transform.rotation = Quaternion.Euler(new Vector2(0, 0));
        transform.position = _startPosition;
        _rb.constraints = RigidbodyConstraints2D.FreezePositionY;
        _rb.constraints |= RigidbodyConstraints2D.FreezePositionX;
        transform.SetParent(_anchorBlockTransform);
        GetComponentInChildren<Transform>().localScale = new Vector3(1, 1.52f, 1);
    }
    private void CutBlock()
    {
        // Edges of the whole block before the cut; SetNewSizeBlockFall uses them to size the lost
        // part.
        currrentMin = GetComponentInChildren<Renderer>().bounds.min.x;
        currrentMax = GetComponentInChildren<Renderer>().bounds.max.x;
        currentSize = currrentMax - currrentMin;

        if (_position == SidePosition.Right)
        {
            // For a right overhang, the kept part runs from this block's left edge to the right
            // edge of the block below. Example: this block spans 1 to 5 and the one below 0 to 4,
            // giving newSize 3 and centre 2.5.
            posMin = _rendChild0.bounds.min.x;
            posMax = _rendBlockCollided.bounds.max.x;
            newSize = posMax - posMin;
        }
        else if (_position == SidePosition.Left)
        {
            // For a left overhang, posMin is this block's right edge and posMax the left edge of
            // the block below, so newSize is negative. posMin + newSize/2 still lands midway.
            // Example: this block spans -1 to 3 and the one below 0 to 4, giving newSize -3 and
            // centre 1.5.
            posMin = _rendChild0.bounds.max.x;
            posMax = _rendBlockCollided.bounds.min.x;
            newSize = posMax - posMin;
        }
        else
        {
            // A centred landing snaps the sprite onto the x of the block below with no trim.
            _gObjSpriteBlock.transform.position = new Vector3(_rendBlockCollided.gameObject.transform.position.x, _gObjSpriteBlock.transform.position.y, _gObjSpriteBlock.transform.position.z);
            _Manager.GetNewBlock();
            return;
        }

        // Expected hierarchy: child 0 holds one sprite whose own child 0 holds another. Its child
        // 1 (the cut-off piece) has the same two-layer setup. Setting SpriteRenderer.size changes
        // the drawn width in sliced or tiled draw mode; newSize is in world units, so the sprites
        // take it divided by the sprite's scale.
        SpriteRenderer SpriteSombra = gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>();
        SpriteRenderer SpriteSprite = SpriteSombra.gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>();

        SpriteRenderer SpriteSombraBlockFall = SpriteSombra.gameObject.transform.GetChild(1).GetComponent<SpriteRenderer>();
        SpriteRenderer SpriteSpriteBlockFall = SpriteSombraBlockFall.gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>();
        float spriteWidth = newSize / _gObjSpriteBlock.transform.localScale.x;

        SpriteSombra.size = new Vector2(spriteWidth, SpriteSombra.size.y);
        SpriteSprite.size = new Vector2(spriteWidth, SpriteSprite.size.y);

        SpriteSombraBlockFall.size = new Vector2(spriteWidth, SpriteSombraBlockFall.size.y);
        SpriteSpriteBlockFall.size = new Vector2(spriteWidth, SpriteSpriteBlockFall.size.y);

        newposition = posMin + newSize / 2;

        _gObjSpriteBlock.transform.position = new Vector3(newposition, _gObjSpriteBlock.transform.position.y, _gObjSpriteBlock.transform.position.z);
        // Records the sprite's localScale.x shrunk to the kept share of the width, for SetToHook to
        // copy onto the next block.
        _Manager.NextBlockScaleX = _gObjSpriteBlock.transform.localScale.x * Mathf.Abs(newSize) / currentSize;
        SetNewSizeBlockFall();
    }

    private void SetNewSizeBlockFall()
    {
        // The cut-off piece starts at the kept sprite's scale and is then shrunk to the lost share
        // of the width.
        _gObjBlockFall.transform.localScale = _gObjSpriteBlock.transform.localScale;
        if (_position == SidePosition.Right)
        {
            float PassedBounds = posMax;
            // Example: this block spans 1 to 5 (size 4) and the block below ends at 4. The lost
            // width is 1 and the kept share 75%, so a scale of 1 loses 0.75, leaving 0.25, and the
            // piece is centred at 4.5.
            float LostInWidth = currrentMax - PassedBounds;
            float LostInPercentage = 100f - (LostInWidth / currentSize) * 100;
            float _BlockFallscale = (_gObjSpriteBlock.transform.localScale.x * LostInPercentage) / 100;

            _gObjBlockFall.transform.localScale -= new Vector3(_BlockFallscale, 0, 0);
            _gObjBlockFall.transform.position = new Vector3(PassedBounds + LostInWidth / 2, _gObjBlockFall.transform.position.y, _gObjBlockFall.transform.position.z);
        }
        else if (_position == SidePosition.Left)
        {
            float PassedBounds = currrentMin;
            // Example: this block spans -1 to 3 and the block below starts at 0. The lost width is
            // 1, so the piece is centred at -0.5 and placed at the block's own y.
            float LostInWidth = posMax - PassedBounds;
            float LostInPercentage = 100f - (LostInWidth / currentSize) * 100;
            float _BlockFallscale = (_gObjSpriteBlock.transform.localScale.x * LostInPercentage) / 100;

            _gObjBlockFall.transform.localScale -= new Vector3(_BlockFallscale, 0, 0);
            _gObjBlockFall.transform.position = new Vector3(PassedBounds + LostInWidth / 2, transform.position.y, _gObjBlockFall.transform.position.z);
            // Only the left case hides the piece after half a second. A right piece stays active
            // until SetToHook deactivates it when this block is next hung.
            Invoke("DesactivateBlockFall", 0.5f);
        }

        _gObjBlockFall.SetActive(true);
        _Manager.GetNewBlock();
    }

    private void DesactivateBlockFall()
    {
        _gObjBlockFall.SetActive(false);
    }
}
