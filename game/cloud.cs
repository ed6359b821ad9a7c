/*
 * Moves a cloud along its local z axis while its renderer is visible, at a random speed and in a
 * random direction picked in Awake. When its world z passes maxX it wraps to minX, and past minX
 * it wraps to maxX, so the clouds cycle across a fixed band.
 */
using System;

using UnityEngine;



[Serializable]
public class cloud : MonoBehaviour
{
    public int direction;
    private int speed;
    public int maxSpeed;
    public Transform thisTransform;
    public float minX;
    public float maxX;
    public bool isActive;

    public cloud()
    {
        // Awake overwrites this starting speed with a random one.
        this.speed = 10;
        this.maxSpeed = 20;
    }

    public virtual void Awake()
    {
        // The integer Range excludes its upper bound, so direction is 0 (toward +z) or 1 (toward
        // -z), and speed runs from 0 to maxSpeed-1. A speed of 0 leaves the cloud standing still.
        this.direction = UnityEngine.Random.Range(0, 2);
        this.speed = UnityEngine.Random.Range(0, this.maxSpeed);
        this.thisTransform = transform;
    }

    public virtual void OnBecameVisible()
    {
        this.isActive = true;
    }

    public virtual void Update()
    {
        if (renderer.isVisible) {
            this.move();
        }
    }

    public virtual void move()
    {
        if (this.direction == 0) {
            // Translation is in local space, while the wrap checks below compare world z. The two
            // only agree when the cloud's z axis lines up with the world's.
            this.thisTransform.Translate(new Vector3(0, 0, this.speed) * Time.deltaTime, Space.Self);
        } else {
            this.thisTransform.Translate(new Vector3(0, 0, -this.speed) * Time.deltaTime, Space.Self);
        }

        if (this.thisTransform.position.z > this.maxX) {
            Vector3 wrappedToMin = this.thisTransform.position;
            wrappedToMin.z = this.minX;
            this.thisTransform.position = wrappedToMin;
        }
        if (this.thisTransform.position.z < this.minX) {
            Vector3 wrappedToMax = this.thisTransform.position;
            wrappedToMax.z = this.maxX;
            this.thisTransform.position = wrappedToMax;
        }
    }

}
