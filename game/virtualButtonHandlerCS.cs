using UnityEngine;

/// <summary>
/// On-screen touch controls: each touch's share of the screen width picks its button, from the
/// left brake, rotate left, rotate right and accelerate.
/// </summary>
[System.Serializable]
public class virtualButtonHandlerCS : MonoBehaviour {
	
	public static bool isAccelerating ;
	public static bool isBraking ;
	public static bool isRotatingLeft ;
	public static bool isRotatingRight ;
	
	bool wasTouching ;
	
	public void resetBools () {
		isAccelerating = false ;
		isBraking = false ;
		isRotatingLeft = false ;
		isRotatingRight = false ;
	}
	
	public void Update () {
		// With no finger down the flags are left to the controller.
		if (Input.touchCount == 0) {
			if (wasTouching) {
				resetBools () ;
				wasTouching = false ;
			}
			return;
		}
		wasTouching = true ;
		resetBools () ;
		foreach (Touch touch in Input.touches) {
			var share = touch.position.x / Screen.width ;
			if (share < 0.25f) {
				isBraking = true ;
			} else if (share < 0.5f) {
				isRotatingLeft = true ;
			} else if (share < 0.75f) {
				isRotatingRight = true ;
			} else {
				isAccelerating = true ;
			}
		}
	}
	
	public void FixedUpdate () {
		if (Input.touchCount == 0) {
			return;
		}
		var bike = GameObject.Find ("FishBike(Clone)");
		if (!bike) {
			return;
		}
		foreach (rubberWheel wheel in bike.GetComponentsInChildren<rubberWheel>()) {
			if (isAccelerating) {
				wheel.motorInput = 1 ;
				wheel.virtualAccel () ;
			}
			if (isBraking) {
				wheel.virtualBrake () ;
				wheel.brake () ;
			}
		}
	}
}
