/*
 * Makes a fish flop about on its own. Start plays one of two yelp clips, waits a frame and starts
 * flop. Each flop swaps two sprite objects, pushes and spins the rigidbody, plays sounds, waits,
 * then starts the next flop through flopCall, so the cycle keeps repeating. The grounded flag, set
 * by the collision callbacks, decides whether the fish jumps and how long it waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class floppyFish : MonoBehaviour
{
    public float flopFreq;
    public float flopFreqVariance;
    public int flopWait;
    public int jumpForce;
    private int spriteIndex;
    public bool grounded;
    public GameObject flopSprite1;
    public GameObject flopSprite2;
    public AudioClip smallSplash;
    public AudioClip yelp1;
    public AudioClip yelp2;
    public AudioClip flopFX;
    private int splashCount;
    public GameObject waterSplash;
    public floppyFish()
    {
        flopFreq = 0.3f;
        flopFreqVariance = 0.8f;
        flopWait = 1;
        jumpForce = 1000;
        splashCount = 20;
    }

    public virtual void Awake()
    {
        // Destroying the audio source here is why the later audio calls first check this.audio.
        if (globalManager.muteInt == 2)
        {
            UnityEngine.Object.Destroy(this.audio);
        }
    }

    public virtual IEnumerator Start()
    {
        // Range(0, 10) returns 0 to 9, so 6 to 9 picks yelp1 (4 in 10) and 0 to 5 picks yelp2 (6
        // in 10).
        int diceRoll = UnityEngine.Random.Range(0, 10);
        if (diceRoll > 5 && this.audio)
        {
            this.audio.PlayOneShot(this.yelp1);
        }
        else if (this.audio)
        {
            this.audio.PlayOneShot(this.yelp2);
        }
        print(diceRoll);
        yield return null;
        StartCoroutine(flop());
    }

    public virtual IEnumerator flop()
    {
        // splashCount starts at 20, so only the first 20 flops spawn a splash.
        if (splashCount > 0)
        {
            UnityEngine.Object.Instantiate(waterSplash, transform.position, Quaternion.identity);
            if (globalManager.muteInt != 2 && !this.audio.isPlaying)
            {
                this.audio.clip = smallSplash;
                this.audio.Play();
            }
            this.splashCount--;
        }
        // If neither sprite is active, the else branch shows flopSprite1.
        if (flopSprite1.active)
        {
            flopSprite1.active = false;
            flopSprite2.active = true;
        }
        else
        {
            flopSprite2.active = false;
            flopSprite1.active = true;
        }
        if (grounded)
        {
            // With jumpForce 1000 the upward push is 100 to 999 and the sideways push on z is -500
            // to 499.
            this.rigidbody.AddForce(0, UnityEngine.Random.Range(100, jumpForce), UnityEngine.Random.Range(-500, 500));
        }
        if (this.audio)
        {
            this.audio.PlayOneShot(flopFX);
        }
        this.rigidbody.AddTorque(UnityEngine.Random.Range(-100, 100), 0, 0);
        if (grounded)
        {
            // Grounded waits are 0.3 ± 0.8, a range of -0.5 to 1.1 seconds; airborne flops come
            // every 0.05 to 0.2 seconds.
            yield return new WaitForSeconds(flopFreq + UnityEngine.Random.Range(-flopFreqVariance, flopFreqVariance));
        }
        else
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.2f));
        }
        flopCall();
    }

    public virtual void flopCall()
    {
        StartCoroutine(flop());
    }

    public virtual void FixedUpdate()
    {
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        // Each collision event overwrites the flag, so the last enter or exit decides it.
        grounded = true;
    }

    public virtual void OnCollisionExit(Collision collision)
    {
        grounded = false;
    }
}
