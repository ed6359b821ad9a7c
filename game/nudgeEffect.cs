/*
 * Pulses the object's x and z scale back and forth between 0.2 and 0.6, leaving y alone, so the
 * marker throbs.
 */
using System;
using UnityEngine;

[Serializable]
public class nudgeEffect : MonoBehaviour
{
    public bool isLeft;
    private float maxScale;
    private float minScale;
    private float spd;
    private bool growing;
    public nudgeEffect()
    {
        isLeft = true;
        maxScale = 0.6f;
        minScale = 0.2f;
        spd = 5f;
        growing = true;
    }

    public virtual void Update()
    {
        // The step is per second: at 60 fps it is about 0.083, so one sweep from 0.2 to 0.6 takes
        // about five frames.
        float deltaScale = spd * Time.deltaTime;
        if (growing)
        {
            this.transform.localScale = transform.localScale + new Vector3(deltaScale, 0, deltaScale);
        }
        else
        {
            this.transform.localScale = transform.localScale - new Vector3(deltaScale, 0, deltaScale);
        }
        // The scale can overshoot a limit by one step before it turns.
        if (this.transform.localScale.x > maxScale)
        {
            growing = false;
        }
        if (this.transform.localScale.x < minScale)
        {
            growing = true;
        }
    }
}
