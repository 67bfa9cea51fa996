/*
 * Runs a dashboard-style car game from one MonoBehaviour that holds the engine state (turnOn), a
 * Speed indicator and a fuel level kept in the fill amount of gasImg. Each button handler (key,
 * accelerate, brake, turbo, signals, water, color, lever) changes that state and then sends it to
 * WheelControl, StreetAnimation, the velocimeter image and the shared SteerwheelAudioManager.
 * Coroutines drain fuel and blink the velocimeter, signal buttons and lamps, and swing the wipers;
 * apart from the turbo one, each keeps looping only while turnOn is true, so turning the key off
 * ends them at their next check. Update watches the gauge and forces a drop to min speed once fuel
 * runs low. Key must turn the engine on before most handlers do anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class CarManager : MonoBehaviour {
    /// <summary>
    /// Set by the first instance whose Start runs; any later instance destroys its own component
    /// instead.
    /// </summary>
    public static CarManager gameManager;

    #region controllers

    /// <summary>
    /// Engine state checked by most handlers and by every looping coroutine except TurnOnTurbo; Key
    /// is the only method that sets it.
    /// </summary>
    [HideInInspector] public bool turnOn;
    [HideInInspector] public bool walking;
    [SerializeField] GameObject leftLight;
    [SerializeField] GameObject rightLight;
    [SerializeField] GameObject rearViewLeft1;
    [SerializeField] GameObject rearViewLeft2;
    [SerializeField] GameObject rearViewRight1;
    [SerializeField] GameObject rearViewRight2;
    [SerializeField] GameObject rightWiper;
    [SerializeField] GameObject leftWiper;
    [SerializeField] StreetAnimation _streetScript;
    [SerializeField] WheelControl wheelControlScript;
    [SerializeField] ParticleSystem waterParticle;
    [SerializeField] ParticleSystem waterParticle2;
    [SerializeField] ParticleSystem gasFeedBackParticle;
    [SerializeField] Image arrowBrake;
    [SerializeField] Image arrowAccelerate;
    [SerializeField] Image arrowSteringWheel;
    [SerializeField] Image leftDoorImg;
    [SerializeField] Image rightDoorImg;
    [SerializeField] Image keyImg;
    [SerializeField] Image turnLeftImg;
    [SerializeField] Image turnRightImg;
    [SerializeField] Image alertImg;
    [SerializeField] Image splashImg;
    [SerializeField] Image carPanelImg;
    [SerializeField] Image carWindowShieldImg;
    [SerializeField] Image carHoodImg;
    [SerializeField] Image wheelImg;
    [SerializeField] Image hornImg;
    [SerializeField] Image colorBtnImg;
    [SerializeField] Image gasImg;
    [SerializeField] Image acceleratorImg;
    [SerializeField] Image brakeImg;
    [SerializeField] Image waterImg;
    [SerializeField] Image musicImg;
    [SerializeField] Image leverSwitchImg;
    [SerializeField] Image velocimeterImg;
    [SerializeField] Image gasFBImg;
    [SerializeField] Sprite lever1Sprite;
    [SerializeField] Sprite lever2Sprite;
    [SerializeField] Sprite lever3Sprite;
    [SerializeField] Sprite keyOnSprite;
    [SerializeField] Sprite keyOffSprite;
    [SerializeField] Sprite alertOnSprite;
    [SerializeField] Sprite alertOffSprite;
    [SerializeField] Sprite turnSignalOnSprite;
    [SerializeField] Sprite turnSignalOffSprite;
    [SerializeField] Sprite waterOnSprite;
    [SerializeField] Sprite waterOffSprite;
    [SerializeField] Transform carTransform;
    /// <summary>
    /// Found in Start among the children of the rear-view objects, and tinted by ChangeColor
    /// together with the body images.
    /// </summary>
    Image rearViewLeftImg1;
    Image rearViewLeftImg2;
    Image rearViewRightImg1;
    Image rearViewRightImg2;

    /// <summary>
    /// Controls tinted gray while the engine is off and faded to white by Key when it starts.
    /// </summary>
    List<Image> imagesComps;
    List<Button> buttons;

    Button acceleratorBtn;
    Button brakeBtn;

    Color carColor;
    Transform arrowSteringWheelTransf;

    bool _firstRun;
    /// <summary>
    /// True means the next WaterSplash call starts the water and wipers; each call flips it.
    /// </summary>
    bool _splashWater = true;
    /// <summary>
    /// Shared by every BlinkButton coroutine, so a new signal carries on the phase where the last
    /// one stopped.
    /// </summary>
    bool _blink;
    /// <summary>
    /// These flags work in reverse: true means the next press starts that signal, false means it is
    /// blinking and the next press stops it.
    /// </summary>
    bool turnLeftOn = false;
    bool turnRightOn = false;
    bool alertOn = false;
    /// <summary>
    /// Stops a second TurnOnTurbo from starting while one runs; cleared when the turbo ends or by
    /// Shake.
    /// </summary>
    bool onTurbo = false;

    int flSwapBlinking = 0;
    /// <summary>
    /// Lever position from 1 to 3 used by SwitchLever; 0 until the first tap.
    /// </summary>
    int tapSwitcher = 0;
    /// <summary>
    /// Index into ChangeColor's six colors; starts at 0, so the first tap picks color 1.
    /// </summary>
    int tapNumColor = 0;

    /// <summary>
    /// Handles to running coroutines, kept so StopCoroutine can end them later.
    /// </summary>
    IEnumerator turnSingnalCor;
    IEnumerator alertCor;
    IEnumerator lightsCor;
    IEnumerator velocimeter;
    IEnumerator gasCor;
    IEnumerator turboCor;

    #endregion

    #region Gameplay Settings

    int _velocityLimit = 60;
    /// <summary>
    /// Velocimeter needle fill for each speed; BlinkVelocimeter adds 0.08 on alternate
    /// half-seconds, so max moves between 0.73 and 0.81.
    /// </summary>
    float minVelocimeterFill = 0.22f;
    float mediumVelocimeterFill = 0.40f;
    float maxVelocimeterFill = 0.73f;
    float turboVelocimeterFill = 0.93f;
    /// <summary>
    /// Fuel level saved when the engine stops and restored by the next Key press; the gauge itself
    /// only shows fuel while running.
    /// </summary>
    float currentFillGas = 1;

    /// <summary>
    /// Declaration order is compared in Update (indicator &gt; Speed.min), so only medium, max and
    /// turbo count as faster than min.
    /// </summary>
    public enum Speed {
        on, off, min, medium, max, turbo
    }

    public Speed indicator;
    /// <summary>
    /// Latch for Update's low-fuel slowdown; AddGas clears it.
    /// </summary>
    bool slowDown;

    #endregion

    private void Start () {

        if (gameManager == null) {
            gameManager = this;
        } else {
            Destroy (this);
        }

        #region Find objects

        rearViewLeftImg1 = rearViewLeft1.GetComponentInChildren<Image> ();
        rearViewLeftImg2 = rearViewLeft2.GetComponentInChildren<Image> ();

        rearViewRightImg1 = rearViewRight1.GetComponentInChildren<Image> ();
        rearViewRightImg2 = rearViewRight2.GetComponentInChildren<Image> ();

        imagesComps = new List<Image> ();

        imagesComps.Add (acceleratorImg);
        imagesComps.Add (brakeImg);
        imagesComps.Add (alertImg);
        imagesComps.Add (turnLeftImg);
        imagesComps.Add (turnRightImg);
        imagesComps.Add (carPanelImg);
        imagesComps.Add (wheelImg);
        imagesComps.Add (hornImg);
        imagesComps.Add (musicImg);
        imagesComps.Add (splashImg);
        imagesComps.Add (colorBtnImg);
        imagesComps.Add (waterImg);
        imagesComps.Add (leverSwitchImg);

        acceleratorBtn = acceleratorImg.gameObject.GetComponent<Button> ();
        brakeBtn = brakeImg.gameObject.GetComponent<Button> ();

        // GetComponentInParent starts its search at the object itself, so this is the arrow's own
        // Transform.
        arrowSteringWheelTransf = arrowSteringWheel.GetComponentInParent<Transform> ();
        #endregion

        // Arms all three signal flags so the first press of each one turns it on.
        ResetSettings ();
        imagesComps.ForEach (img => {
            img.color = Color.gray;
        });
        // The car starts switched off, so the gauge empties visually while currentFillGas still
        // holds 1.
        gasImg.DOFillAmount (0, 0.5f);

        // Created but not started; Key builds a fresh one and starts it when the engine turns on.
        gasCor = LoseGas ();

    }

    private void Update () {
        // Once the gauge falls under 0.3 while driving above min, speed is forced to min a single
        // time; slowDown stays set until AddGas clears it, so this does not refire every frame.
        if (turnOn && slowDown == false && indicator > Speed.min && gasImg.fillAmount < 0.3f) {
            slowDown = true;
            indicator = Speed.min;
            wheelControlScript.AjustVelocity (indicator);
            _streetScript.AjustVelocity (indicator);
            SetVelocimeterSpeed ();
            SteerwheelAudioManager.carAudioManager.PlayEngineSound ();
        }
    }
    public bool SplashWater {
        get {
            return _splashWater;
        }
        set {
            _splashWater = value;
        }
    }

    void ResetSettings () {
        _firstRun = true;
        turnRightOn = true;
        turnLeftOn = true;
        alertOn = true;
    }

    /// <summary>
    /// Toggles the engine: on restores the gauge and starts fuel drain, off saves fuel, darkens the
    /// controls and stops lamps, water and motion.
    /// </summary>
    public void Key () {
        if (turnOn == false) {
            turnOn = true;
            keyImg.sprite = keyOnSprite;
            imagesComps.ForEach (img => {
                img.DOColor (Color.white, 0.5f);
            });

            SteerwheelAudioManager.carAudioManager.PlayStartSound ();
            // Gauge animates back to the level saved at the last shutdown, 1 on the first start.
            gasImg.DOFillAmount (currentFillGas, 0.5f);
            indicator = Speed.on;
            wheelControlScript.AjustVelocity (Speed.on);
            if (gasCor != null) {
                gasCor = null;
            }
            // A new LoseGas each time, because the previous one ends once turnOn is false.
            gasCor = LoseGas ();
            StartCoroutine (gasCor);
            SetVelocimeterSpeed ();
        } else {
            turnOn = false;
            keyImg.sprite = keyOffSprite;
            SteerwheelAudioManager.carAudioManager.PlayStopSound ();
            SteerwheelAudioManager.carAudioManager.StopMusic ();
            SteerwheelAudioManager.carAudioManager.PlayBirds (true);
            imagesComps.ForEach (img => {
                img.DOColor (Color.gray, 0.5f);
            });
            // While off, the gauge shows a sliver (0.05) instead of the real level kept in
            // currentFillGas.
            gasImg.DOFillAmount (0.05f, 0.5f);
            _streetScript.TurnOn = false;
            currentFillGas = gasImg.fillAmount;
            // Blink coroutines are not stopped here; they end on their own because turnOn is
            // false, so the lamps and sprites are reset directly.
            leftLight.SetActive (false);
            rightLight.SetActive (false);
            alertImg.sprite = alertOnSprite;
            turnLeftImg.sprite = turnSignalOnSprite;
            turnRightImg.sprite = turnSignalOnSprite;
            ResetSettings ();
            indicator = Speed.off;
            wheelControlScript.AjustVelocity (Speed.off);
            SetVelocimeterSpeed ();
            WaterSplash ();
        }

    }

    /// <summary>
    /// Steps speed up one level: idle goes to min whatever the fuel, min to medium and medium to
    /// max only above half a tank (0.55 moves up, 0.45 shows the out-of-gas warning), and at max
    /// the lever shakes as a hint to use turbo.
    /// </summary>
    public void Acelerate () {
        if (turnOn == true) {
            if (indicator == Speed.on || indicator == Speed.off) {
                indicator = Speed.min;
                SteerwheelAudioManager.carAudioManager.PlayBirds (false);
            } else if (gasImg.fillAmount > 0.5f) {
                if (indicator == Speed.min) {
                    indicator = Speed.medium;
                } else if (indicator == Speed.medium) {
                    indicator = Speed.max;
                } else if (indicator == Speed.max) {
                    ShakeTurbo ();
                    return;
                }
            } else {
                PlayOutOfGasFeedBack ();
                return;
            }

            SetVelocimeterSpeed ();
            wheelControlScript.AjustVelocity (indicator);
            wheelControlScript.StartWheels ();
            _streetScript.AjustVelocity (indicator);
            _streetScript.TurnOn = true;
            SteerwheelAudioManager.carAudioManager.PlayEngineSound ();
        }

    }

    /// <summary>
    /// Steps speed down one level: max to medium, medium or turbo to min, min to off; a press while
    /// idle or with the engine off does nothing.
    /// </summary>
    public void Break () {

        if (turnOn == true && indicator != Speed.off && indicator != Speed.on) {
            if (indicator == Speed.max) {
                indicator = Speed.medium;
            } else if (indicator == Speed.medium || indicator == Speed.turbo) {
                indicator = Speed.min;
            } else if (indicator == Speed.min) {
                // Reaching off stops the street scrolling and brings back the birds sound that
                // Acelerate muted.
                _streetScript.TurnOn = false;
                indicator = Speed.off;
                SteerwheelAudioManager.carAudioManager.StopStoppedIdle ();
                SteerwheelAudioManager.carAudioManager.PlayBirds (true);
            }
            SetVelocimeterSpeed ();
            wheelControlScript.AjustVelocity (indicator);
            _streetScript.AjustVelocity (indicator);
            wheelControlScript.StartWheels ();
            SteerwheelAudioManager.carAudioManager.PlayBreakSound ();
        }

    }

    /// <summary>
    /// Starts turbo only when moving, above 0.7 fuel and not already in turbo; with less fuel it
    /// shows the out-of-gas warning, and with the car idle at 0.7 or more it shakes the accelerator
    /// to prompt driving first.
    /// </summary>
    public void Turbo () {

        if (indicator != Speed.on && indicator != Speed.off && gasImg.fillAmount > 0.7f && onTurbo == false) {
            onTurbo = true;

            if (turboCor != null) {
                turboCor = null;
            }
            turboCor = TurnOnTurbo ();
            StartCoroutine (turboCor);

        } else if (gasImg.fillAmount < 0.7f && onTurbo == false) {

            PlayOutOfGasFeedBack ();
        } else if (indicator == Speed.on || indicator == Speed.off) {
            ShakeAccelerator ();
        }
    }

    IEnumerator TurnOnTurbo () {
        // Steps the lever through its middle sprite to the top one over 0.1 s before switching
        // speed.
        leverSwitchImg.sprite = lever2Sprite;
        yield return new WaitForSeconds (0.1f);
        leverSwitchImg.sprite = lever3Sprite;
        indicator = Speed.turbo;
        SetVelocimeterSpeed ();
        wheelControlScript.AjustVelocity (indicator);
        _streetScript.AjustVelocity (indicator);

        _streetScript.TurnOn = true;
        SteerwheelAudioManager.carAudioManager.PlayEngineSound ();
        SteerwheelAudioManager.carAudioManager.PlayTurbo ();

        // Turbo holds until gas drops to 0.2 or until Break, Shake or another caller changes the
        // indicator, then falls back to min speed, unless the key has turned the engine off.
        while (gasImg.fillAmount > 0.2f && indicator == Speed.turbo) {
            yield return new WaitForSeconds (0.2f);
        }
        // Lever animates back down through the middle sprite to rest.
        leverSwitchImg.sprite = lever2Sprite;
        yield return new WaitForSeconds (0.05f);
        onTurbo = false;
        leverSwitchImg.sprite = lever1Sprite;
        if (turnOn == true) {
            indicator = Speed.min;
            SetVelocimeterSpeed ();
            wheelControlScript.AjustVelocity (indicator);
            _streetScript.AjustVelocity (indicator);
            SteerwheelAudioManager.carAudioManager.PlayEngineSound ();
        }
    }

    /// <summary>
    /// Every 0.2 s subtracts fuel by speed, including 0.001 while idle with the engine on. For
    /// example, turbo drains 0.03 a tick, so from a full tank it reaches TurnOnTurbo's 0.2 cutoff
    /// in about 27 ticks, roughly 5.4 s.
    /// </summary>
    IEnumerator LoseGas () {
        while (turnOn == true) {

            float gasLoss = 0.001f;
            if (indicator == Speed.min) {
                gasLoss = 0.001f;
            } else if (indicator == Speed.medium) {
                gasLoss = 0.005f;
            } else if (indicator == Speed.max) {
                gasLoss = 0.008f;
            } else if (indicator == Speed.turbo) {
                gasLoss = 0.03f;
            }
            // Written straight to fillAmount rather than tweened, so the gauge creeps down in
            // small steps.
            gasImg.fillAmount -= gasLoss;
            yield return new WaitForSeconds (0.2f);
        }
    }

    /// <summary>
    /// Adds fuel even with the engine off, tweening to the current level plus value, for example
    /// 0.25 to 0.35.
    /// </summary>
    public void AddGas (float value = 0.1f) {
        // Re-arms Update so the low-fuel slowdown can fire again when the gauge next drops under
        // 0.3.
        slowDown = false;
        float currentAmount = gasImg.fillAmount + value;
        gasImg.DOFillAmount (currentAmount, 0.5f);
        gasFeedBackParticle.Play ();
        SteerwheelAudioManager.carAudioManager.PlayGasFeedBack ();
    }

    /// <summary>
    /// Moves the velocimeter to match indicator, stopping any running blink first so two blink
    /// loops never fight over the needle.
    /// </summary>
    void SetVelocimeterSpeed () {

        if (velocimeter != null) {
            StopCoroutine (velocimeter);
        }

        switch (indicator) {
            case Speed.on:
                velocimeter = BlinkVelocimeter (0.01f);
                // On start the needle sweeps to full and back to zero, and no blink loop is
                // started.
                velocimeterImg.DOFillAmount (1.0f, 0.5f).OnComplete (() => {
                    velocimeterImg.DOFillAmount (0, 0.5f);
                });
                break;

            case Speed.off:
                velocimeterImg.DOFillAmount (0, 0.5f);
                break;

            case Speed.min:
                velocimeter = BlinkVelocimeter (minVelocimeterFill);
                // The blink loop starts only once the needle has reached the new value, so it does
                // not jump the tween.
                velocimeterImg.DOFillAmount (minVelocimeterFill, 0.5f).OnComplete (() => {
                    StartCoroutine (velocimeter);
                });
                break;

            case Speed.medium:
                velocimeter = BlinkVelocimeter (mediumVelocimeterFill);
                velocimeterImg.DOFillAmount (mediumVelocimeterFill, 0.5f).OnComplete (() => {
                    StartCoroutine (velocimeter);
                });
                break;

            case Speed.max:
                velocimeter = BlinkVelocimeter (maxVelocimeterFill);
                velocimeterImg.DOFillAmount (maxVelocimeterFill, 0.5f).OnComplete (() => {
                    StartCoroutine (velocimeter);
                });
                break;

            case Speed.turbo:
                velocimeter = BlinkVelocimeter (turboVelocimeterFill);
                velocimeterImg.DOFillAmount (turboVelocimeterFill, 0.5f).OnComplete (() => {
                    StartCoroutine (velocimeter);
                });
                break;
        }
    }

    /// <summary>
    /// Alternates the needle between currentVel and currentVel + 0.08 each half-second, e.g. 0.22
    /// and 0.30 at min, until the engine stops.
    /// </summary>
    IEnumerator BlinkVelocimeter (float currentVel) {
        while (turnOn == true) {
            velocimeterImg.fillAmount = currentVel;
            yield return new WaitForSeconds (0.5f);
            velocimeterImg.fillAmount = currentVel + 0.08f;
            yield return new WaitForSeconds (0.5f);
        }
    }

    #region  water e wipers controllers

    public void WaterSplash () {
        // Each call alternates between starting and stopping the wipers and water; Key calls
        // this on shutdown, which stops them.
        if (turnOn == true && SplashWater) {
            // A new wiper coroutine on every start, because the previous one ended when playwipers
            // was cleared.
            wipers = PlayWipers ();
            playwipers = true;
            StartCoroutine (wipers);
            waterImg.sprite = waterOffSprite;
            waterParticle.Play ();
            waterParticle2.Play ();
            SteerwheelAudioManager.carAudioManager.PlayWaterSound (true);
            SplashWater = false;

        } else {
            playwipers = false;
            waterImg.sprite = waterOnSprite;
            SteerwheelAudioManager.carAudioManager.PlayWaterSound (false);
            waterParticle.Stop ();
            waterParticle2.Stop ();
            SplashWater = true;

        }
    }

    IEnumerator wipers;
    bool playwipers = false;

    /// <summary>
    /// Each second swings both wipers to -20 degrees and then to 40 degrees on z, 0.5 s each; it
    /// ends at the next check once playwipers is cleared or the engine stops.
    /// </summary>
    IEnumerator PlayWipers () {
        playwipers = true;
        while (turnOn == true && playwipers) {
            leftWiper.transform.DORotate (new Vector3 (0, 0, -20), 0.5f).OnComplete (() => {
                leftWiper.transform.DORotate (new Vector3 (0, 0, 40), 0.5f);
            });

            rightWiper.transform.DORotate (new Vector3 (0, 0, -20), 0.5f).OnComplete (() => {
                rightWiper.transform.DORotate (new Vector3 (0, 0, 40), 0.5f);
            });

            yield return new WaitForSeconds (1);
        }
    }

    #endregion

    #region Signal Lights

    /// <summary>
    /// The first press, with the engine on, stops any other signal and blinks the left button and
    /// lamp; the next press stops it. Pressing while the engine is off only resets.
    /// </summary>
    public void TurnLeftSignal () {
        if (turnLeftOn == true && turnOn == true) {
            // Resetting first keeps only one of left, right and alert blinking at a time; it
            // re-arms every flag, and this one is then set to blinking.
            ResetBlinkButons ();
            SteerwheelAudioManager.carAudioManager.PlayBlinkSound (true);
            turnLeftOn = false;
            turnSingnalCor = BlinkButton (turnLeftImg, turnSignalOffSprite, turnSignalOnSprite);
            StartCoroutine (turnSingnalCor);

            // Arguments are (right, left), so this blinks only the left lamp.
            lightsCor = BlinkLights (false, true);
            StartCoroutine (lightsCor);

        } else {
            turnLeftOn = true;
            ResetBlinkButons ();

        }

    }

    public void TurnRightSignal () {
        if (turnRightOn == true && turnOn == true) {
            ResetBlinkButons ();
            SteerwheelAudioManager.carAudioManager.PlayBlinkSound (true);
            turnSingnalCor = BlinkButton (turnRightImg, turnSignalOffSprite, turnSignalOnSprite);
            StartCoroutine (turnSingnalCor);

            turnRightOn = false;

            // Right lamp only.
            lightsCor = BlinkLights (true, false);
            StartCoroutine (lightsCor);

        } else {
            turnRightOn = true;
            ResetBlinkButons ();
        }
    }

    public void AlertSignal () {
        if (alertOn == true && turnOn == true) {
            ResetBlinkButons ();
            SteerwheelAudioManager.carAudioManager.PlayBlinkSound (true);
            alertOn = false;

            alertCor = BlinkButton (alertImg, alertOffSprite, alertOnSprite);
            StartCoroutine (alertCor);

            // Hazard: both lamps blink together.
            lightsCor = BlinkLights (true, true);
            StartCoroutine (lightsCor);

        } else {
            ResetBlinkButons ();
            alertOn = true;
        }
    }

    /// <summary>
    /// Waits 0.4 s, then swaps the button between its two sprites every 0.4 s while the engine
    /// runs.
    /// </summary>
    IEnumerator BlinkButton (Image imageComponent, Sprite TargetSprite, Sprite _initSprite) {
        yield return new WaitForSeconds (0.4f);

        while (turnOn == true) {

            if (_blink == true) {
                imageComponent.sprite = TargetSprite;
                _blink = false;

            } else {
                imageComponent.sprite = _initSprite;
                _blink = true;
            }

            yield return new WaitForSeconds (0.4f);
        }

    }

    /// <summary>
    /// Toggles the chosen lamps every 0.4 s; the lines after the loop turn both lamps off only when
    /// the engine stops, not when StopCoroutine ends it.
    /// </summary>
    IEnumerator BlinkLights (bool right = true, bool left = true) {
        bool lightsOn = false;

        while (turnOn == true) {
            yield return new WaitForSeconds (0.4f);
            if (lightsOn == false) {
                lightsOn = true;
                if (right) {
                    rightLight.SetActive (right);
                }
                if (left) {
                    leftLight.SetActive (left);
                }
            } else {
                lightsOn = false;
                if (right) {
                    rightLight.SetActive (false);
                }
                if (left) {
                    leftLight.SetActive (false);
                }
            }
        }
        rightLight.SetActive (false);
        leftLight.SetActive (false);
    }

    /// <summary>
    /// Turns lamps off, stops all blink coroutines, puts every signal button back to its idle
    /// sprite and lets the next press of any signal turn it on.
    /// </summary>
    public void ResetBlinkButons () {
        // Done here because a stopped BlinkLights never reaches its own lamp-off lines.
        leftLight.SetActive (false);
        rightLight.SetActive (false);
        if (lightsCor != null) {
            StopCoroutine (lightsCor);
        }
        if (turnSingnalCor != null) {
            StopCoroutine (turnSingnalCor);
        }
        if (alertCor != null) {
            StopCoroutine (alertCor);
        }
        alertImg.sprite = alertOnSprite;
        turnRightImg.sprite = turnSignalOnSprite;
        turnLeftImg.sprite = turnSignalOnSprite;
        ResetSettings ();
        SteerwheelAudioManager.carAudioManager.PlayBlinkSound (false);
    }

    #endregion
    /// <summary>
    /// Each tap with the engine on moves to the next of six colors, going back to 1 after 6, and
    /// tints the body panels and mirrors.
    /// </summary>
    public void ChangeColor () {
        if (turnOn == true) {
            tapNumColor++;
            if (tapNumColor > 6) {
                tapNumColor = 1;
            }
            switch (tapNumColor) {
                case 1:
                    carColor = new Color (0.7f, 0.29f, 0.86f); //Purple
                    break;
                case 2:
                    carColor = new Color (1, 0.57f, 0.98f); //Pink
                    break;
                case 3:
                    carColor = new Color (1, 0.6f, 0); //Orange
                    break;
                case 4:
                    carColor = new Color (0, 0.549f, 1);
                    break;
                case 5:
                    carColor = new Color (1, 0.99f, 0.4f); //yellow
                    break;
                case 6:
                    carColor = new Color (0.35f, 0.9f, 0.4f); //Green
                    break;
            }

            carHoodImg.DOColor (carColor, 0.5f);
            carWindowShieldImg.DOColor (carColor, 0.5f);
            rearViewLeftImg1.DOColor (carColor, 0.5f);
            rearViewLeftImg2.DOColor (carColor, 0.5f);
            rearViewRightImg1.DOColor (carColor, 0.5f);
            rearViewRightImg2.DOColor (carColor, 0.5f);
            leftDoorImg.DOColor (carColor, 0.5f);
            rightDoorImg.DOColor (carColor, 0.5f);

            SteerwheelAudioManager.carAudioManager.PlayRepairSound ();
        }
    }

    #region feedbacks

    /// <summary>
    /// Guards the warning flash so repeated presses during it do not stack fade tweens.
    /// </summary>
    bool playingOutGas = false;
    void PlayOutOfGasFeedBack () {
        if (playingOutGas == false) {
            playingOutGas = true;
            // Fades in three times, then fades out and re-arms the guard.
            gasFBImg.DOFade (1, 0.5f).SetLoops (3).OnComplete (() => {
                gasFBImg.DOFade (0, 0.5f);
                playingOutGas = false;
            });
        }
    }

    void PlayAccelerateFeedBack () {
        arrowAccelerate.DOFade (1, 0.5f).SetLoops (3).OnComplete (() => {
            arrowAccelerate.DOFade (0, 0.5f);
        });

    }

    void PlayBrakeFeedBack () {
        arrowBrake.DOFade (1, 0.5f).SetLoops (3).OnComplete (() => {
            arrowBrake.DOFade (0, 0.5f);
        });

    }

    void PlaySterringWheelFeedBack () {
        arrowSteringWheel.DOFade (1, 1f).OnComplete (() => {
            arrowSteringWheel.DOFade (0, 0.5f);
        });
        arrowSteringWheelTransf.DORotate (Vector3.left, 0.5f).OnComplete (() => {
            arrowSteringWheelTransf.DORotate (Vector3.right, 0.5f);
        });
    }

    public bool onJump = false;
    float jumpPower = 0;
    float jumpDur = 0;
    /// <summary>
    /// Bounces the camera once, higher the faster the car goes: 10 at min up to 40 at turbo, and 10
    /// over a shorter 2 s when idle.
    /// </summary>
    public void Jump () {
        onJump = true;
        if (indicator == Speed.min) {
            jumpDur = 3;
            jumpPower = 10;
        } else if (indicator == Speed.medium) {
            jumpDur = 3;
            jumpPower = 20;
        } else if (indicator == Speed.max) {
            jumpDur = 3;
            jumpPower = 30;
        }
        else if (indicator == Speed.turbo) {
            jumpDur = 3;
            jumpPower = 40;
        }
        else if (indicator == Speed.on || indicator == Speed.off) {
            jumpDur = 2;
            jumpPower = 10;
        }
        Camera.main.transform.DOLocalJump (Camera.main.transform.position, jumpPower, 1, jumpDur)
            .SetEase (Ease.OutBounce, 20, 1);
        SteerwheelAudioManager.carAudioManager.PlayRampFeedBack ();
    }

    /// <summary>
    /// Jolts the car and forces min speed without checking the engine; clearing onTurbo and the
    /// indicator also makes a running TurnOnTurbo exit and send min again.
    /// </summary>
    public void Shake () {
            carTransform.DOShakeRotation (1, new Vector3 (0,0,4), 10, 90f, true);
            onTurbo = false;
            leverSwitchImg.sprite = lever1Sprite;
            indicator = Speed.min;
            SetVelocimeterSpeed ();
            wheelControlScript.AjustVelocity (indicator);
            _streetScript.AjustVelocity (indicator);
            SteerwheelAudioManager.carAudioManager.PlayRoadStudsFeedBack ();
    }

    /// <summary>
    /// Shakes the lever image to point the player at turbo when already at max.
    /// </summary>
    void ShakeTurbo () {
        leverSwitchImg.rectTransform.DOShakeAnchorPos (0.5f, 5f);
    }

    /// <summary>
    /// Shakes the accelerator to prompt driving before turbo.
    /// </summary>
    void ShakeAccelerator () {
        acceleratorImg.rectTransform.DOShakeAnchorPos (0.5f, 5f);
    }

    #endregion

    #region player input lever stearing wheel

    bool going = true;
    /// <summary>
    /// Lever ping-pongs between positions: taps from 0 give 1, 2, 3, 2, 1, 2, 3. It turns back down
    /// after reaching 3 and back up after reaching 1.
    /// </summary>
    public void SwitchLever () {

        if (tapSwitcher < 3 && going == true) {
            tapSwitcher++;
        } else {
            going = false;
            tapSwitcher--;

            // Reaching 1 on the way down sets the direction to up again for the next tap.
            if (tapSwitcher == 1) {
                going = true;
            }
        }

        if (tapSwitcher == 1) {
            leverSwitchImg.sprite = lever1Sprite;
        } else
        if (tapSwitcher == 2) {
            leverSwitchImg.sprite = lever2Sprite;
        } else
        if (tapSwitcher == 3) {
            leverSwitchImg.sprite = lever3Sprite;
        }
    }

    #endregion

}
