/*
 * A floating checkpoint label that rises by rise units, fading out as it goes, and then destroys
 * its own GameObject. Start runs the overridable getText hook first, then starts the movement
 * coroutine.
 */
using System;

using UnityEngine;


using System.Collections.Generic;

[Serializable]
public class checkpointText : MonoBehaviour
{
    public int spd;
    public int rise;
    public checkpointText()
    {
        this.spd = 1;
        this.rise = 5;
    }

    public virtual void Start()
    {
        this.getText();
        this.StartCoroutine(this.deploySelf());
    }

    public virtual void getText()
    {
    }

    /// <summary>
    /// Each frame the y value moves a fraction deltaTime*spd of the remaining gap, so it only nears
    /// the target. The loop therefore ends once the gap is under 0.1. With rise 5 and spd 1 at 60
    /// fps, about 1.7% of the gap is covered per frame. If rise is zero or negative, the object is
    /// destroyed at once.
    /// </summary>
    public virtual System.Collections.IEnumerator deploySelf()
    {
        Vector3 targetPos = transform.position + new Vector3(0, this.rise, 0);
        for (; transform.position.y < targetPos.y; ) {
            transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, targetPos.y, (Time.deltaTime * this.spd)), transform.position.z);
            Color color = renderer.material.color;
            // The alpha fades toward zero at its own rate, independent of spd.
            color.a = Mathf.Lerp(color.a, 0f, Time.deltaTime);
            renderer.material.color = color;
            if (targetPos.y - transform.position.y < 0.1f) {
                break;
            }
            yield return null;
        }
        UnityEngine.Object.Destroy(gameObject);
    }

    public virtual void Update()
    {
    }

}
