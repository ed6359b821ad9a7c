using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// Reads a level file into children of levelNode and restarts runs on it: respawn, next level and
/// skip level.
/// </summary>
[System.Serializable]
public class levelParser : MonoBehaviour {
	
	public static string levelName = "1" ;
	
	public GameObject meshNode ; // LOLmeshNode prefab, one per shape
	public GameObject spawnPoint ;
	public GameObject finishPoint ;
	public GameObject ziplockBag ;
	public GameObject bike ; // FishBike prefab
	
	public Transform spawnTransform ;
	
	public void Start () {
		var manager = GameObject.Find ("_manager").GetComponent (typeof(gameplayManager)) as gameplayManager;
		if (manager.inEditor) {
			return;
		}
		respawn () ;
	}
	
	/// <summary>
	/// Builds the level named by levelName; a point (xloc, yloc) of the file stands at world
	/// (0, yloc, xloc). Everything is built before the first yield.
	/// </summary>
	public IEnumerator readFile () {
		var path = Application.dataPath + "/Levels/" + levelName + ".xml";
		if (!System.IO.File.Exists(path)) {
			print ("no level file " + path);
			yield break;
		}
		var xmlDoc = new XmlDocument();
		xmlDoc.Load(path);
		var ziplockCount = 0;
		foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes) {
			if (node.Name == "mesh" && node["meshID"] != null) {
				buildMesh (node) ;
			} else if (node.Name == "spawn") {
				spawnTransform = place (spawnPoint, node) ;
			} else if (node.Name == "finish") {
				place (finishPoint, node) ;
			} else if (node.Name == "ziplock") {
				var bag = place (ziplockBag, node) ;
				if (node.Attributes["gravityDir"] != null) {
					(bag.GetComponent (typeof(ziplock)) as ziplock).gravityDir = node.Attributes["gravityDir"].Value ;
				}
				ziplockCount++ ;
			}
		}
		var managerObject = GameObject.Find ("_manager");
		var manager = managerObject.GetComponent (typeof(gameplayManager)) as gameplayManager;
		manager.ziplockLeft = ziplockCount ;
		manager.lvlNumberDisplayFail.Text = manager.lvlNumberDisplayPause.Text = levelName ;
		manager.updateCreditText () ;
		managerObject.SendMessage ("SetCurrentLevel", levelName);
		yield return null;
	}
	
	Vector3 point (XmlNode node) {
		return new Vector3 (0, float.Parse(node.Attributes["yloc"].Value, CultureInfo.InvariantCulture), float.Parse(node.Attributes["xloc"].Value, CultureInfo.InvariantCulture));
	}
	
	Transform place (GameObject prefab, XmlNode node) {
		var newObject = Instantiate (prefab, point (node), Quaternion.identity) as GameObject;
		newObject.transform.parent = transform ;
		return newObject.transform ;
	}
	
	void buildMesh (XmlNode node) {
		var outline = new List<Vector3>();
		foreach (XmlNode vert in node.SelectNodes("vert")) {
			outline.Add (point (vert));
		}
		var mesh = new Mesh();
		mesh.vertices = outline.ToArray ();
		mesh.triangles = triangulate (outline) ;
		var newNode = Instantiate (meshNode, Vector3.zero, Quaternion.identity) as GameObject;
		newNode.transform.parent = transform ;
		(newNode.GetComponent (typeof(meshNodeScript)) as meshNodeScript).meshID = int.Parse(node["meshID"].InnerText);
		(newNode.GetComponent (typeof(MeshFilter)) as MeshFilter).mesh = mesh ;
		(newNode.GetComponent (typeof(MeshCollider)) as MeshCollider).sharedMesh = mesh ;
	}
	
	/// <summary>
	/// Ear clipping on the outline in the z/y plane, for either winding.
	/// </summary>
	int[] triangulate (List<Vector3> outline) {
		var left = new List<int>();
		float area = 0 ;
		for (var i = 0; i < outline.Count; i++) {
			left.Add (i);
			var next = outline[(i + 1) % outline.Count];
			area += outline[i].z * next.y - next.z * outline[i].y ;
		}
		var triangles = new List<int>();
		var guard = 0 ;
		while (left.Count > 2 && guard++ < 10000) {
			for (var i = 0; i < left.Count; i++) {
				int a = left[(i + left.Count - 1) % left.Count], b = left[i], c = left[(i + 1) % left.Count];
				if (cross (outline[a], outline[b], outline[c]) * area <= 0) {
					continue;
				}
				var isEar = true ;
				foreach (var p in left) {
					if (p != a && p != b && p != c && inside (outline[p], outline[a], outline[b], outline[c])) {
						isEar = false ;
					}
				}
				if (isEar || left.Count == 3) {
					triangles.AddRange (new int[] { a, b, c });
					left.RemoveAt (i);
					break;
				}
			}
		}
		return triangles.ToArray ();
	}
	
	float cross (Vector3 a, Vector3 b, Vector3 c) {
		return (b.z - a.z) * (c.y - a.y) - (b.y - a.y) * (c.z - a.z);
	}
	
	bool inside (Vector3 p, Vector3 a, Vector3 b, Vector3 c) {
		float d1 = cross (a, b, p), d2 = cross (b, c, p), d3 = cross (c, a, p);
		return !((d1 < 0 || d2 < 0 || d3 < 0) && (d1 > 0 || d2 > 0 || d3 > 0));
	}
	
	void clearLevel () {
		foreach (Transform child in GetComponentsInChildren<Transform>()) {
			if (child != transform) {
				Destroy (child.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Restarts the run: the old bike and debris go, the level is read again so the pickups come
	/// back, and a new bike stands at the spawn.
	/// </summary>
	public void respawn () {
		foreach (var bikeName in new string[] { "FishBike(Clone)", "crashedBike" }) {
			var oldBike = GameObject.Find (bikeName);
			if (oldBike) {
				oldBike.name = "oldBike" ;
				Destroy (oldBike);
			}
		}
		foreach (GameObject debris in GameObject.FindGameObjectsWithTag ("dynamicObject")) {
			Destroy (debris);
		}
		clearLevel () ;
		spawnTransform = null ;
		StartCoroutine (readFile ());
		if (!spawnTransform) {
			return;
		}
		var newBike = Instantiate (bike, spawnTransform.position, Quaternion.identity) as GameObject;
		var cam = GameObject.Find ("gameCam").GetComponent (typeof(gameCamScript)) as gameCamScript;
		cam.camTarget = newBike.transform ;
		StartCoroutine (cam.reset ());
		(GameObject.Find ("_manager").GetComponent (typeof(gameplayManager)) as gameplayManager).resetTimer ();
		var panelObject = GameObject.Find ("panelManger");
		if (panelObject) {
			(panelObject.GetComponent (typeof(UIPanelManager)) as UIPanelManager).BringIn ("playingPanel");
		}
	}
	
	/// <summary>
	/// Loads the scene anew on the next level; past the last level, or past level 10 without the
	/// main unlock, the run ends at the menu.
	/// </summary>
	public void nextLevel () {
		var next = UnityBuiltins.parseInt (levelName) + 1 ;
		if (next > globalManager.lvlCount || (next > 10 && PlayerPrefs.GetInt ("HasMainUnlock") == 0)) {
			(GameObject.Find ("_manager").GetComponent (typeof(gameplayManager)) as gameplayManager).loadMenu ();
			return;
		}
		levelName = "" + next ;
		Application.LoadLevel (Application.loadedLevel) ;
	}
	
	/// <summary>
	/// Costs 100 credits, taken only when nextLevel really moves on.
	/// </summary>
	public void skipLevel () {
		var current = levelName ;
		if (PlayerPrefs.GetInt ("currency") < 100) {
			return;
		}
		nextLevel () ;
		if (levelName == current) {
			return;
		}
		PlayerPrefs.SetInt ("currency", PlayerPrefs.GetInt ("currency") - 100);
		var next = UnityBuiltins.parseInt (levelName) ;
		if (PlayerPrefs.GetInt ("levelUnlocked") < next) {
			PlayerPrefs.SetInt ("levelUnlocked", next);
		}
	}
}
