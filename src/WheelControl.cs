/*
 * Turns an on-screen steering wheel as the player drags it, copies a third of its angle onto two
 * wheel images, and slides the main camera sideways in proportion to the steer angle. Once the
 * camera passes either edge threshold, it plays grass particles and sound. Dragging counts only
 * after OnMouseDown on this object sets isRotating, and only while CarManager.gameManager.turnOn
 * holds. Releasing the button anywhere tweens the wheel and both wheel images back to zero.
 * AjustVelocity sets the camera speed factor and the frame interval that the ChangeSprite
 * coroutine, started by StartWheels, uses to animate the wheel sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class WheelControl : MonoBehaviour
{

    [SerializeField] Transform mainCamera;
    [SerializeField] private GameObject leftWheel, rightWheel;
    [SerializeField] private Sprite wheel1, wheel2, wheel3;
    [SerializeField] private ParticleSystem grassParticleL, grassParticleR;
    private Vector3 initialPos;
    private Vector2 mousePos;
    private Vector3 initialRotation;
    private Quaternion rotation;
    private Quaternion prevRotation;
    private Vector3 screenPos;
    private Image leftWheelImg, rightWheelImg;
    private Vector3 prevAgle;
    private float angleOffset;
    private float speedSpriteChange;
    private bool isRotating;
    /// <summary>
    /// Starts at 100 until AjustVelocity replaces it with a value from 0 to 3. It multiplies the
    /// steer angle in degrees: at medium (1) and a 30° turn, the camera moves 30 units per second.
    /// </summary>
    private float camSpeed = 100f;
    /// <summary>
    /// camMin and camMax are checked before each move, so the last step of a frame can carry the
    /// camera slightly past them.
    /// </summary>
    private float camMin = -65f;
    private float camMax = 43.9f;
    bool playingParticleGrassL, playingParticleGrassR;
    IEnumerator wheelCor;

    void Start()
    {
        leftWheelImg = leftWheel.transform.GetComponent<Image>();
        rightWheelImg = rightWheel.transform.GetComponent<Image>();
        initialPos = mainCamera.transform.position;
        initialRotation = Vector3.zero;
    }
    private float angle;
    void Update()
    {
        if (CarManager.gameManager.turnOn && isRotating)
        {
            prevAgle = this.transform.eulerAngles;
            if (Input.GetMouseButtonDown(0))
            {
                screenPos = Camera.main.WorldToScreenPoint(transform.position);
                Vector3 pressDirection = Input.mousePosition - screenPos;
                // Stores the gap between the wheel's current facing and the pointer's direction at
                // the moment of the press, so the wheel doesn't snap to the pointer. Example: the
                // wheel is at 0° and the press is straight above centre (90°), so the offset is
                // -90. Dragging the pointer to 60° then sets the wheel to -30°.
                angleOffset = (Mathf.Atan2(transform.right.y, transform.right.x) - Mathf.Atan2(pressDirection.y, pressDirection.x)) * Mathf.Rad2Deg;
            }

            if (Input.GetMouseButton(0))
            {
                Vector3 dragDirection = Input.mousePosition - screenPos;
                angle = Mathf.Atan2(dragDirection.y, dragDirection.x) * Mathf.Rad2Deg;
                // An angle outside ±80 leaves the wheel where it was, which limits how far it can
                // turn.
                if ((angle + angleOffset) > -80 && (angle + angleOffset) < 80)
                {
                    transform.eulerAngles = new Vector3(0, 0, (angle + angleOffset));
                    leftWheel.transform.eulerAngles = new Vector3(0, 0, (angle + angleOffset) / 3);
                    rightWheel.transform.eulerAngles = new Vector3(0, 0, (angle + angleOffset) / 3);
                }

            }

            // The sign of the rotation quaternion's z part follows the turn direction. Positive
            // (counterclockwise) moves the camera left, negative moves it right, and an exactly
            // centred wheel leaves it still.
            if (this.transform.rotation.z > 0)
            {
                if (mainCamera.transform.position.x > camMin)
                {
                    // The step per frame is camSpeed × absolute steer angle × deltaTime, so a
                    // harder turn drifts faster.
                    mainCamera.transform.Translate(Vector3.left * camSpeed * Mathf.Abs(angle + angleOffset) * Time.deltaTime);
                }
            }
            else if (this.transform.rotation.z < 0)
            {
                if (mainCamera.transform.position.x < camMax)
                {
                    mainCamera.transform.Translate(Vector3.right * camSpeed * Mathf.Abs(angle + angleOffset) * Time.deltaTime);
                }
            }

            // The flag makes sound and particles start once when the camera crosses -55 and stop
            // once when it comes back. At exactly -55, neither branch fires.
            if (!playingParticleGrassL && mainCamera.transform.position.x < -55)
            {
                SteerwheelAudioManager.carAudioManager.PlayGrassSound();
                playingParticleGrassL = true;
                grassParticleL.Play();
            }
            else if (playingParticleGrassL && mainCamera.transform.position.x > -55)
            {
                SteerwheelAudioManager.carAudioManager.StopGrassSound();
                playingParticleGrassL = false;
                grassParticleL.Stop();
            }

            // Same start/stop pairing for the right edge at 32.
            if (!playingParticleGrassR && mainCamera.transform.position.x > 32)
            {
                SteerwheelAudioManager.carAudioManager.PlayGrassSound();
                playingParticleGrassR = true;
                grassParticleR.Play();
            }
            else if (playingParticleGrassR && mainCamera.transform.position.x < 32)
            {
                SteerwheelAudioManager.carAudioManager.StopGrassSound();
                playingParticleGrassR = false;
                grassParticleR.Stop();
            }
        }
        // This sits outside the turnOn check, so a release always recentres the wheel and ends
        // steering.
        if (Input.GetMouseButtonUp(0))
        {
            isRotating = false;
            this.transform.DORotate(Vector3.zero, 0.5f);
            leftWheel.transform.DORotate(Vector3.zero, 0.5f);
            rightWheel.transform.DORotate(Vector3.zero, 0.5f);
        }
    }

    private void OnMouseDown()
    {
        prevAgle = Input.mousePosition;
      
        // Steering in Update waits on this flag, which only a press on this object's collider can
        // set.
        isRotating = true;

    }

    /// <summary>
    /// Lower speedSpriteChange means a faster sprite cycle. The on and off cases set it to 0, which
    /// ends the ChangeSprite loop.
    /// </summary>
    public void AjustVelocity(CarManager.Speed currentVelocity)
    {
        switch (currentVelocity)
        {
            case CarManager.Speed.on:
            case CarManager.Speed.off:
                camSpeed = 0;
                speedSpriteChange = 0f;
                break;
            case CarManager.Speed.min:
                camSpeed = .5f;
                speedSpriteChange = .1f;
                break;
            case CarManager.Speed.medium:
                camSpeed = 1;
                speedSpriteChange = .05f;
                break;
            case CarManager.Speed.max:
                camSpeed = 1.6f;
                speedSpriteChange = .02f;
                break;
            case CarManager.Speed.turbo:
                camSpeed = 3f;
                speedSpriteChange = .01f;
                break;
        }
    }

    IEnumerator ChangeSprite()
    {
        // Each pass shows three frames, each held for speedSpriteChange seconds; at turbo (.01),
        // one pass takes .03 s. The loop ends when the game is turned off or the speed is off, and
        // only StartWheels starts it again.
        while (CarManager.gameManager.turnOn && speedSpriteChange > 0)
        {
            leftWheelImg.sprite = wheel1;
            rightWheelImg.sprite = wheel1;
            yield return new WaitForSeconds(speedSpriteChange);
            leftWheelImg.sprite = wheel2;
            rightWheelImg.sprite = wheel2;
            yield return new WaitForSeconds(speedSpriteChange);
            leftWheelImg.sprite = wheel3;
            rightWheelImg.sprite = wheel3;
            yield return new WaitForSeconds(speedSpriteChange);
        }
    }

    public void StartWheels()
    {
        if (wheelCor != null)
            wheelCor = null;

        // A fresh enumerator is created on each call, because a finished one can't be run again.
        wheelCor = ChangeSprite();
        StartCoroutine(wheelCor);
    }
}
