/*
 * Runs one wheel of a bike. Torque goes to the cached rigidbody, and a power light and an engine
 * speaker follow the throttle. Update reads the static accelerating and braking flags of
 * virtualButtonHandlerCS each frame and sets light colour, brightness and engine volume. It also
 * ties engine pitch to wheel spin. Collision callbacks play impact and brake sounds on the wheel's
 * own audio source. Braking starts slowMotor, which winds the engine pitch down.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class rubberWheel : MonoBehaviour
{
    public float motorInput;
    public bool isRear;
    public int motorVal;
    public Light powerLight;
    public AudioSource bikeSpeaker;
    public Rigidbody thisRigidbody;
    public AudioClip brakeClip;
    public bool isLeftWheel;
    private int controlMethod;
    public bool usingVirtualButtons;
    public bool isBraking;
    private float volumeEaseRate;
    private float motorSlowRate;
    public bool slowing;
    public float lightChangeRate;
    public int accelbar;
    public Color goColor;
    private Color idleColor;
    private Color brakeColor;
    [NonSerialized]
    public static bool brakePlaying;
    public AudioClip impactFX;
    static rubberWheel()
    {
        brakePlaying = false;
    }

    public rubberWheel()
    {
        isRear = true;
        motorVal = 100;
        usingVirtualButtons = true;
        volumeEaseRate = 0.5f;
        motorSlowRate = 0.005f;
        lightChangeRate = 0.05f;
        // Channel values are divided by 255 to turn 0–255 into Color's 0–1 range.
        goColor = new Color(6 / 255f, 203 / 255f, 255 / 255f);
        idleColor = Color.white;
        brakeColor = Color.yellow;
    }

    public virtual void Awake()
    {
        thisRigidbody = this.transform.rigidbody;
    }

    public virtual void accelPress()
    {
    }

    public virtual void accelRelease()
    {
    }

    public virtual void Start()
    {
    }

    public virtual void virtualAccel()
    {
        isBraking = false;
        if (isRear)
        {
            // Only rear wheels are driven, but light and sound respond to positive input on every
            // wheel.
            this.thisRigidbody.AddRelativeTorque(Vector3.up * motorInput * motorVal * Time.deltaTime);
        }
        if (motorInput > 0)
        {
            moreLight();
            if (this.bikeSpeaker && !this.bikeSpeaker.isPlaying && globalManager.muteInt < 2)
            {
                this.bikeSpeaker.Play();
            }
        }
    }

    public virtual void virtualBrake()
    {
        isBraking = true;
        lessLight();
        // The slowing flag keeps a second slowMotor from starting and makes Update stop setting
        // the pitch.
        if (this.bikeSpeaker && !slowing)
        {
            slowing = true;
            StartCoroutine(slowMotor());
        }
    }

    public virtual void easeOutVolume()
    {
        if (!this.bikeSpeaker)
        {
            return;
        }
        if (bikeSpeaker.volume > 0)
        {
            // With volumeEaseRate 0.5 the fade is 0.125 per second, so a full fade from 1 takes 8
            // seconds.
            this.bikeSpeaker.volume = bikeSpeaker.volume - volumeEaseRate / 4 * Time.deltaTime;
        }
    }

    public virtual void easeInVolume()
    {
        if (!this.bikeSpeaker)
        {
            return;
        }
        // This rise is 1 per second; accelerateSound only calls it while volume is below 1.
        this.bikeSpeaker.volume = bikeSpeaker.volume + volumeEaseRate * 2 * Time.deltaTime;
    }

    public virtual void moreLight()
    {
        if (this.powerLight)
        {
            // The check comes before the 0.05 step, so intensity can reach 2.05; lessLight
            // likewise can end near 0.45. Both are per call, not scaled by time.
            if (powerLight.intensity <= 2)
            {
                this.powerLight.intensity = powerLight.intensity + lightChangeRate;
            }
        }
        else
        {
            UnityEngine.Debug.Log("Dont have powerlight ref");
        }
    }

    public virtual void lessLight()
    {
        if (this.powerLight)
        {
            if (powerLight.intensity >= 0.5f)
            {
                this.powerLight.intensity = powerLight.intensity - lightChangeRate;
            }
        }
    }

    public virtual void accelerate()
    {
        if (isRear)
        {
            // Unlike virtualAccel, this torque is not scaled by deltaTime.
            this.thisRigidbody.AddRelativeTorque(Vector3.up * motorVal);
        }
    }

    public virtual void accelerateJoy()
    {
    }

    public virtual void accelerateSound()
    {
        moreLight();
        if (this.bikeSpeaker)
        {
            if (!this.bikeSpeaker.isPlaying && globalManager.muteInt < 2)
            {
                this.bikeSpeaker.Play();
            }
            if (bikeSpeaker.volume < 1)
            {
                easeInVolume();
            }
        }
    }

    public virtual void decelerate()
    {
        lessLight();
        if (this.bikeSpeaker && bikeSpeaker.isPlaying)
        {
            easeOutVolume();
        }
    }

    public virtual void brake()
    {
        // Zeroing angular velocity stops the spin at once; FixedUpdate does this every physics
        // step while Down Arrow is held.
        this.thisRigidbody.angularVelocity = new Vector3(0, 0, 0);
    }

    public virtual void accel2(int dir)
    {
        // dir 0 drives only the left wheel and dir 1 only the right; any other value drives both.
        if (isLeftWheel && dir == 1)
        {
            return;
        }
        if (!isLeftWheel && dir == 0)
        {
            return;
        }
        this.thisRigidbody.AddRelativeTorque(Vector3.up * motorVal);
    }

    public virtual void FixedUpdate()
    {
        if (Input.GetKey(KeyCode.DownArrow))
        {
            brake();
            powerLight.color = brakeColor;
        }
    }

    public virtual void playBrakeSound()
    {
    }

    public virtual void OnCollisionStay(Collision collisionInfo)
    {
        // Below speed 3 the brake sound is cut; above it, the sound plays only while
        // virtualButtonHandlerCS.isBraking holds.
        if (this.rigidbody.velocity.magnitude < 3)
        {
            if (this.audio.isPlaying)
            {
                this.audio.Stop();
                brakePlaying = false;
            }
        }
        else
        {
            if (virtualButtonHandlerCS.isBraking)
            {
                if (!brakePlaying && !this.audio.isPlaying)
                {
                    this.audio.Play();
                    brakePlaying = true;
                }
            }
            else
            {
                this.audio.Stop();
                brakePlaying = false;
            }
        }
    }

    public virtual void OnCollisionExit()
    {
        this.audio.Stop();
        brakePlaying = false;
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        if (globalManager.muteInt == 2)
        {
            return;
        }
        float theImpact = collision.relativeVelocity.magnitude;
        float theVolume;
        // Impacts of 15 or less are silent; 15 to 30 give 0.5 and above 30 give 1, then it is
        // divided by 3, so an impact of 40 plays at about 0.33.
        if (theImpact > 15)
        {
            theVolume = 0.5f;
            if (theImpact > 30)
            {
                theVolume = 1;
            }
            if (theImpact < 30 && theImpact > 10)
            {
                theVolume = 0.5f;
            }
            this.audio.PlayOneShot(impactFX, theVolume / 3);
        }
    }

    public virtual void Update()
    {
        if (globalManager.muteInt == 2)
        {
            this.audio.volume = 0;
        }
        // Accelerating is checked first, so it wins if both flags are set.
        if (virtualButtonHandlerCS.isAccelerating)
        {
            accelerateSound();
            powerLight.color = goColor;
        }
        else
        {
            if (virtualButtonHandlerCS.isBraking)
            {
                powerLight.color = brakeColor;
                lessLight();
                easeOutVolume();
                playBrakeSound();
            }
            else
            {
                decelerate();
                powerLight.color = goColor;
            }
        }
        if (isRear && !slowing)
        {
            if (!this.bikeSpeaker)
            {
                return;
            }
            // Pitch is spin divided by 20: 20 rad/s gives pitch 1.
            this.bikeSpeaker.pitch = this.thisRigidbody.angularVelocity.magnitude * 2 / 40;
        }
    }

    public virtual IEnumerator slowMotor()
    {
        while (slowing)
        {
            // The drop is per frame, so from pitch 1 it takes 200 frames.
            this.bikeSpeaker.pitch = bikeSpeaker.pitch - motorSlowRate;
            // Once the pitch falls to 0 the engine stops and the wind-down ends, so each brake
            // press leads to a full stop.
            if (bikeSpeaker.pitch <= 0)
            {
                this.bikeSpeaker.Stop();
                slowing = false;
            }
            yield return null;
        }
    }
}
