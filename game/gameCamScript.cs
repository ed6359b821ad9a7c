/*
 * Makes a camera follow a target. Each physics step it eases orthographic size toward a
 * speed-based zoom, copies the target position to camPointer, and sets local z to plus or minus
 * horiOffset for the facing side. It also holds world y at the target's height plus vertOffset.
 * lookingRight and upsideDown choose the side, and while transitioning is set, one of the two flip
 * coroutines moves local z instead, clearing the flag within 0.1 of its goal.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Collections;

[System.Serializable]
public class gameCamScript : MonoBehaviour {
	
	public Transform camTarget ;
	
	public int vertOffset = 15 ;
	public float horiOffset = 8 ;
	
	/// <summary>
	/// Local z is +horiOffset exactly when lookingRight differs from upsideDown; FixedUpdate
	/// applies this whenever no transition is running.
	/// </summary>
	public bool lookingRight = true ;
	public bool upsideDown = false ;
	/// <summary>
	/// While true, FixedUpdate leaves local z alone so a flip coroutine can move it.
	/// </summary>
	public bool transitioning = false ;
	
	public Transform camPointer ;
	
	public float bikeVelocity ;
	public float bikeSpeed ;
	public float targetZoom ;
	public int zoomSmooth = 2 ;
	public float minZoom = 14 ;
	public float maxZoom = 45 ;
	
	public Camera thisCamera ;
	public Transform thisTransform ;
	
	public float smooth = 5f;
	
	/// <summary>
	/// A missing orthoCamera key reads as 0 through GetInt, so the camera defaults to perspective.
	/// </summary>
	public void Start () {

		if (PlayerPrefs.GetInt ("orthoCamera") == 1) {
			camera.orthographic = true;
		} else {
			camera.orthographic = false;
		}


	}
	
	/// <summary>
	/// Facing and orientation change at once; transitioning is cleared only on the next frame,
	/// after the yield.
	/// </summary>
	public IEnumerator reset () {
		lookingRight = true ;
		upsideDown = false ;
		yield return null;
		transitioning = false ;
	}
	
	/// <summary>
	/// Holding C or V shifts minZoom by 0.1 every rendered frame, so the rate depends on frame
	/// rate; no bound is applied here.
	/// </summary>
	public void Update () {
		if (Input.GetKey (KeyCode.C)) {
			minZoom += 0.1f;
		}
		
		if (Input.GetKey (KeyCode.V)) {
			minZoom -= 0.1f;
		}
	}
	
	/// <summary>
	/// Speed is capped at 40 and scaled into the zoom: velocity 60 gives 40 / 45 * 10 + 14 ≈ 22.9,
	/// velocity 0 gives minZoom. Called from FixedUpdate, each call closes deltaTime * zoomSmooth
	/// of the gap, e.g. 0.04 at a 0.02 s step.
	/// </summary>
	public void dynamicZoom () {
		if (bikeVelocity > 40) {
			bikeSpeed = 40;
		} else {
			bikeSpeed = bikeVelocity;
		}
		targetZoom = bikeSpeed / maxZoom * 10 + minZoom;
		camera.orthographicSize = Mathf.Lerp (thisCamera.orthographicSize, targetZoom, Time.deltaTime * zoomSmooth);
	}
	
	public bool breakTransition = false ;
	
	public void Awake () {
		thisTransform = transform;
		thisCamera = camera;
	}
	
	public void FixedUpdate () {
		// Zoom runs before the target check, so it keeps easing even with no target.
		dynamicZoom ();
		if (!camTarget) {
			return;
		}
		camPointer.position = camTarget.position;
		Vector3 newPosition;
		if (!transitioning) {
			if (!upsideDown) {
				if (lookingRight) {
					newPosition = thisTransform.localPosition;
					newPosition.z = horiOffset;
					thisTransform.localPosition = newPosition;
				} else {
					newPosition = thisTransform.localPosition;
					newPosition.z = -horiOffset;
					thisTransform.localPosition = newPosition;
				}
			} else {
				if (!lookingRight) {
					newPosition = thisTransform.localPosition;
					newPosition.z = horiOffset;
					thisTransform.localPosition = newPosition;
				} else {
					newPosition = thisTransform.localPosition;
					newPosition.z = -horiOffset;
					thisTransform.localPosition = newPosition;
				}
			}
		}
		// Height is set in world space after z is set in local space; with vertOffset 15, a target
		// at y 3 puts the camera at y 18.
		var tempPos = camTarget.position.y + vertOffset;
		newPosition = thisTransform.position;
		newPosition.y = tempPos;
		thisTransform.position = newPosition;

	}
	
	/// <summary>
	/// Flips lookingRight, then each frame eases z toward the new side, yields, and stops within
	/// 0.1 of it. With smooth 5 at 60 frames per second each step closes about 8% of the gap, so a
	/// swing from 8 to -8 takes about a second. A later call that flips lookingRight back ends this
	/// loop at its check.
	/// </summary>
	public IEnumerator flipTransition () {
		float tempPos;
		Vector3 newPosition;
		if (!upsideDown) {
			if (lookingRight) {
				transitioning = true;
				lookingRight = false;
				while (transitioning) {
					if (lookingRight) {
						break;
					}
					tempPos = Mathf.Lerp (transform.localPosition.z, -horiOffset, Time.deltaTime * smooth);
					newPosition = transform.localPosition;
					newPosition.z = tempPos;
					transform.localPosition = newPosition;
					
					
					yield return null;
					if (transform.localPosition.z < -horiOffset + 0.1f) {
						transitioning = false;
					}					
				}
			} else {
				transitioning = true;
				lookingRight = true;
				while (transitioning) {
					if (!lookingRight) {
						break;
					}
					tempPos = Mathf.Lerp (transform.localPosition.z, horiOffset, Time.deltaTime * smooth);
					newPosition = transform.localPosition;
					newPosition.z = tempPos;
					transform.localPosition = newPosition;
					
					
					yield return null;
					if (transform.localPosition.z > horiOffset - 0.1f) {
						transitioning = false;
					}					
				}				
			}
		} else {
			if (lookingRight) {
				transitioning = true;
				lookingRight = false;
				while (transitioning) {
					if (lookingRight) {
						break;
					}
					tempPos = Mathf.Lerp (transform.localPosition.z, horiOffset, Time.deltaTime * smooth);
					newPosition = transform.localPosition;
					newPosition.z = tempPos;
					transform.localPosition = newPosition;
					
					yield return null;
					if (transform.localPosition.z > horiOffset - 0.1f) {
						transitioning = false;
					}					
				}	
			} else {
				transitioning = true;
				lookingRight = true;
				while (transitioning) {
					if (!lookingRight) {
						break;
					}
					tempPos = Mathf.Lerp (transform.localPosition.z, -horiOffset, Time.deltaTime * smooth);
					newPosition = transform.localPosition;
					newPosition.z = tempPos;
					transform.localPosition = newPosition;
					
					
					yield return null;
					if (transform.localPosition.z < -horiOffset + 0.1f) {
						transitioning = false;
					}					
				}
			}		
		}
	}
	
	/// <summary>
	/// Keeps lookingRight and eases z to the side for the opposite upsideDown. changeGravity starts
	/// it before writing upsideDown, and StartCoroutine runs it to the first yield at once, so the
	/// branch uses the old value. Going upright to upside down while facing right moves z toward
	/// -horiOffset, where FixedUpdate then holds it.
	/// </summary>
	public IEnumerator flipTransitionGravity () {
		float tempPos;
		Vector3 newPosition;
		if (!upsideDown) {
			if (lookingRight) {
				transitioning = true;
				while (transitioning) {
					if (!lookingRight) {
						break;
					}
					tempPos = Mathf.Lerp (transform.localPosition.z, -horiOffset, Time.deltaTime * smooth);
					newPosition = transform.localPosition;
					newPosition.z = tempPos;
					transform.localPosition = newPosition;
					
					
					yield return null;
					if (transform.localPosition.z < -horiOffset + 0.1f) {
						transitioning = false;
					}					
				}
			} else {
				transitioning = true;
				while (transitioning) {
					if (lookingRight) {
						break;
					}
					tempPos = Mathf.Lerp (transform.localPosition.z, horiOffset, Time.deltaTime * smooth);
					newPosition = transform.localPosition;
					newPosition.z = tempPos;
					transform.localPosition = newPosition;
					
					
					yield return null;
					if (transform.localPosition.z > horiOffset - 0.1f) {
						transitioning = false;
					}					
				}				
			}
		} else {
			if (lookingRight) {
				transitioning = true;
				while (transitioning) {
					if (!lookingRight) {
						break;
					}
					tempPos = Mathf.Lerp (transform.localPosition.z, horiOffset, Time.deltaTime * smooth);
					newPosition = transform.localPosition;
					newPosition.z = tempPos;
					transform.localPosition = newPosition;
					
					yield return null;
					if (transform.localPosition.z > horiOffset - 0.1f) {
						transitioning = false;
					}					
				}	
			} else {
				transitioning = true;
				while (transitioning) {
					if (lookingRight) {
						break;
					}
					tempPos = Mathf.Lerp (transform.localPosition.z, -horiOffset, Time.deltaTime * smooth);
					newPosition = transform.localPosition;
					newPosition.z = tempPos;
					transform.localPosition = newPosition;
					
					
					yield return null;
					if (transform.localPosition.z < -horiOffset + 0.1f) {
						transitioning = false;
					}					
				}
			}
		}
	}
}
