/*
 * One ant in the cookie game. After Initialize it faces the plate and, after a random delay, gets
 * one push toward it. It then either grabs a sweet at the plate and turns back, or is tapped,
 * marked killed and sent back ten times faster. Update watches a screen box: once the ant has been
 * inside it, leaving marks it killed, and being outside while killed retires it. Retiring reports
 * to AntManager and makes any sweet still held stolen. SweetController calls CookiePoint and
 * GoBack when a sweet is rescued.
 */
using System.Collections;
using TouchScript.Gestures;
using UnityEngine;

namespace LansaTo.SaveTheCookieGame
{
    public class AntController : MonoBehaviour
    {
        public bool WasKilled { get; set; }
        
        private float _movementForce = 20f;
        private Vector3 _initialPosition;

        private readonly float _xLimit = 9.0f;
        private readonly float _yLimit = 6.0f;

        private bool _enteredScreen;
        private bool _carryingSweet;
        private bool _isDead;
        private bool _isGoingBack;
        
        /// <summary>
        /// Shared by this ant's IncreaseSpeed calls across waves, until ResetAntSpeed puts them
        /// back to 5 and 15.
        /// </summary>
        private int minSpeed = 5;
        private int maxSpped = 15;

        private AudioSource _source;

        [SerializeField] private AudioClip _smashed;
        [SerializeField] private AudioClip _gotTheCookie;

        private TapGesture _gestureContainer;
        private Collider2D _col;
        private Rigidbody2D _rb;
        private ParticleSystem _blast;

        [SerializeField] private CookieController _plate;
        [SerializeField] private AntManager _controller;

        private SweetController _cookie;

        private void Awake()
        {
            _col = GetComponent<Collider2D>();
            _rb = GetComponent<Rigidbody2D>();
            _gestureContainer = GetComponent<TapGesture>();
            _source = GetComponent<AudioSource>();
            _blast = GetComponentInChildren<ParticleSystem>();
        }

        private void OnEnable()
        {
            _gestureContainer.Tapped += TapHandler;
        }

        private void OnDisable()
        {
            _gestureContainer.Tapped -= TapHandler;
        }

        private void Update()
        {
            // After a game has started but while no wave runs, for example after EndGame on a win,
            // the ant is held still every frame.
            if(SaveTheCookieManager.Instance.StartedGame && !SaveTheCookieManager.Instance.Initialized)
            {
                _rb.velocity = Vector3.zero;
            }
            
            if (!_enteredScreen)
            {
                // The box is |x| under 9 and |y| under 6. Until the ant first comes inside it, the
                // exit checks are skipped, so an ant starting outside is not retired at once.
                _enteredScreen |= this.transform.position.x < _xLimit && this.transform.position.x > -_xLimit && this.transform.position.y < _yLimit && this.transform.position.y > -_yLimit;
                return;
            }
            else
            {
                if (!WasKilled )
                {
                    // Leaving the box only marks the ant. It is retired on a later frame if it is
                    // still outside then.
                    WasKilled |= this.transform.position.x > _xLimit || this.transform.position.x < -_xLimit || this.transform.position.y > _yLimit || this.transform.position.y < -_yLimit;
                }
                else if (WasKilled)
                {
                    if(this.transform.position.x > _xLimit || this.transform.position.x < -_xLimit || this.transform.position.y > _yLimit || this.transform.position.y < -_yLimit)
                    {
                        this.Kill();                        
                        _rb.velocity = Vector2.zero;
                        gameObject.SetActive(false);                        
                        return;
                    }
                }
            }
        }


        private void Kill()
        {
            // _isDead makes AntManager hear about each ant once per Initialize.
            if (this._isDead)
                return;
            // A sweet still held here is lost. CookiePoint clears _cookie after a rescue, so in
            // that case nothing is stolen.
            _cookie?.Stolen();
            _cookie = null;
            _isDead = true;
            _controller.AntKilled(this);
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {            
            if (collision.transform.name == "Plate")
            {
                // Takes the first sweet nobody is carrying. With none left, the ant turns back
                // empty-handed at turbo speed.
                var cookieController = collision.GetComponent<CookieController>();
                var cookie = cookieController.GetCookie();
                if (cookie != null)
                {
                    cookie.Grab(this);
                    _cookie = cookie;
                    this.GoBack();
                    _source.PlayOneShot(_gotTheCookie);
                    _carryingSweet = true;
                    // With the collider off, the ant does not trigger the plate again on the way
                    // out. Initialize or CookiePoint turns it back on.
                    _col.enabled = false;                    
                }
                else
                {
                    this.GoBack(true);                    
                }
            }
        }

        public void Initialize()
        {
            gameObject.SetActive(true);
            _col.enabled = true;
            _isDead = false;
            _isGoingBack = false;
            WasKilled = false;
            _carryingSweet = false;
            _enteredScreen = false;
            _cookie = null;
            _rb.velocity = Vector2.zero;
            _initialPosition = this.transform.position;
            Rotate(_plate.transform.position);
            IncreaseSpeed();

            var randomTime = UnityEngine.Random.Range(0.1f, 1.0f);   

            StartCoroutine(TimeToStart(randomTime));
        }

        public void IncreaseSpeed()
        {
            // Range(0, 2) yields 0 or 1, so the fast and slow force are equally likely. Both
            // limits then grow, so the first call picks 15 or 5 and the second 19 or 7.
            _movementForce = UnityEngine.Random.Range(0,2) != 0 ? maxSpped : minSpeed;
            minSpeed += 2;
            maxSpped += 4;
        }

        void Rotate(Vector3 value)
        {
            Vector3 diff = value - transform.position;
            // Atan2 gives the angle of the direction in the XY plane. Turning about Z by that
            // angle points the ant's local +x, along which TimeToStart pushes, at the target. A
            // target straight above gives 90 degrees.
            var rot = Quaternion.AngleAxis(Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg, Vector3.forward);
            this.transform.rotation = rot;
        }

        IEnumerator TimeToStart(float value = 1f)
        {
            yield return new WaitForSeconds(value);

            // A single force along local +x. This class adds no further force, so later motion
            // comes from this push and from velocity changes in GoBack.
            _rb.AddRelativeForce(new Vector2(_movementForce, 0));
        }

        public void GoBack(bool isTurbo = false)
        {
            // Only the first call turns the ant and reverses its velocity. Turbo multiplies the
            // current velocity by 10 on every call, so a second turbo call makes it 100 times the
            // original.
            if (!this._isGoingBack)
            {
                Rotate(_initialPosition);
                this._isGoingBack = true;
                _rb.velocity *= -1;
            }

            if (isTurbo)
                _rb.velocity *= 10;
        }

        public void CookiePoint(int points) {
            
            _controller.AddPoints(points);
            _controller.ShowPointsFeedB(gameObject.transform, points);
            _carryingSweet = false;
            _col.enabled = true;
            _cookie = null;
        }

        public void ResetAntSpeed() {
            minSpeed = 5;
            maxSpped = 15;
        }

        private void TapHandler(object sender, System.EventArgs e)
        {   
            // Taps on an ant that is already killed or carrying a sweet do nothing; a carried
            // sweet is rescued by tapping the sweet itself.
            if (WasKilled || _carryingSweet)
                return;
            
            WasKilled = true;

            _source.PlayOneShot(_smashed);
            _blast.Play();

            _controller.AddPoints(1);
            _controller.ShowPointsFeedB(gameObject.transform, 1);

            GoBack(true);
        }
    }
}
