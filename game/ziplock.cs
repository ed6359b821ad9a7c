/*
 * A collectible that spins its glow; while its gravityDir differs from the manager's current
 * direction, it shows the matching indicator instead. When the bike's root object enters its
 * trigger, it adds one capped credit and lowers the manager's ziplockLeft. It then switches
 * gravity if needed, spawns text with the elapsed time, and destroys itself.
 */
using UnityEngine;

[System.Serializable]
public class ziplock : MonoBehaviour
{
	
	public bool inEditor;
	
	public string gravityDir = "down";
	public gameplayManager gameManagerScript;
	
	public bool isCollected;
	public GameObject checkpointText;
	
	public Transform glow;
	public GameObject glowGO;
	
	public GameObject geUp;
	public GameObject geDn;
	public GameObject geRt;
	public GameObject geLt;
	
	public AudioClip woohoo1;
	public AudioClip woohoo2;
	
	public void Awake ()
	{
		gameManagerScript = GameObject.Find ("_manager").GetComponent (typeof(gameplayManager)) as gameplayManager;
		
		geUp.active = false;
		geDn.active = false;
		geRt.active = false;
		geLt.active = false;
	}
	
	public void Update ()
	{
		// Spins 200 degrees a second about the up axis.
		glow.Rotate (Vector3.up * Time.deltaTime * 200);
		
		if (gameManagerScript.currentGravityDirection != gravityDir) {
			if (gravityDir == "up") {
				geUp.active = true;
			}
			if (gravityDir == "down") {
				geDn.active = true;
			}
			if (gravityDir == "right") {
				geRt.active = true;
			}
			if (gravityDir == "left") {
				geLt.active = true;
			}

			glowGO.active = false;
		} else {

			geUp.active = false;
			geDn.active = false;
			geRt.active = false;
			geLt.active = false;

			glowGO.active = true;
		}
	}
	
	public void OnTriggerEnter (Collider other)
	{
		if (other.transform.root.gameObject.name == "FishBike(Clone)") {
			collected ();
		}
	}
	
	public void collected ()
	{
		// Destroy takes effect only after the frame, so this flag keeps a second trigger contact
		// from counting twice.
		if (isCollected)
			return;

		isCollected = true;
		
		gameManagerScript.woohoo ();
		
		// A missing currency key reads as 0, so the first pickup stores 1.
		if (PlayerPrefs.GetInt ("currency") < 1000) {
			PlayerPrefs.SetInt ("currency", PlayerPrefs.GetInt ("currency") + 1);
		} else {
			print ("at max currency");
			PlayerPrefs.SetInt ("currency", 1000);
		}
		gameManagerScript.ziplockLeft = gameManagerScript.ziplockLeft - 1;
		if (gameManagerScript.currentGravityDirection != gravityDir) {
			gameManagerScript.changeGravity (gravityDir);
		}

        GameObject textObj = Instantiate(checkpointText, transform.position, Quaternion.Euler(0,270,0)) as GameObject;
		SpriteText textObjSprite = textObj.GetComponent(typeof(SpriteText)) as SpriteText;
		textObjSprite.Text = gameManagerScript.getTime () ; 
		
		Destroy (gameObject);
	}
}
