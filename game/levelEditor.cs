using UnityEngine;
using System.Collections;
using System.Xml;
using UnityScript.Lang;

[System.Serializable]
public class levelEditor : MonoBehaviour
{

	public levelParser levelParserScr; /// reference to the level parser script
	
	public int minDistance2Close = 10;
	
	///mesh vars
	public bool showOverlay = true; //should we show the bike helper overlay?
	public Texture2D completeShape; //icon shown at the mouse when the current shape can be closed
	
	public GameObject drawLine; //points containing the lines of the shape. this is the prefab
	public GameObject activeLineContainer; //container for the currently being built shape. Used so you can toggle them in the editor
	public GameObject lineContainer; //prefab instantiated as activeLineContainer
	public LineRenderer nextLine;
	public LineRenderer lastLine;
	
	public Camera editorCam;
	public Camera playCam;
	
	public GameObject spawnPoint; //place the spawn point
	public GameObject finishPoint; //place the finish template to indicate the end of the level
	public GameObject ziplockBag; //partical ziplock bag (random location maker)

	private bool creatingShape = false; //when we're building the shape?
	private bool canCloseShape; //can we close the current shape?
	/// <summary>
	/// (1337, 1337) is the "no shape started" sentinel. Update and endShape compare against this
	/// exact value, so a real first click at that point would be treated as no shape.
	/// </summary>
	private Vector2 activeFirstNode = new Vector2(1337, 1337); //first node of current shape
	
	private Array linePoints2Build = new Array();
	private int index;
	private Vector2[] linePoints; //resulting array of lines
	
	private bool canClick = true; //can we click?
	private Vector2 mousePosition = new Vector2(0,0);
	
	private bool placingFinish = false; //are we pointing at a wall to make the finish?
	private bool placingSpawn = false; //are we pointing at a wall to make the spawn
	private bool placingZiplock = false; //are we pointing at a wall to make the ziplock

	public bool namingLevel = true; //asking to name a new level
	public bool namingAuthor = true; //asking for author name
	public string tempNameString = "CustomLevel"; //the temp string we build for a name
	public string tempAuthorString = "Sam Taylor"; //temp string we build for the author name
	public string editorLevelName = "CustomLevel";
	public string editorLevelAuthor = "Sam Taylor";
	public string existingMesh = ""; //all the existing mesh definition appended to this string
	public Array newVertices = new Array();
	public Array newVertices2D = new Array();
	public int meshCount = 0;
	
	public GameObject selectedMesh;
	public GameObject selectedZiplock;
	public bool deleteVerts = false;
	public bool isTesting = false;
	

	public void Awake(){
		/// build links to scripts
		levelParserScr = GameObject.Find("levelNode").GetComponent(typeof(levelParser)) as levelParser;
	}
	
	///call to empty the level and re-read the file
	public void refreshLevel(){
		print("refreshing level");
		clearLevel();
		levelParser.levelName = editorLevelName;
		StartCoroutine(levelParserScr.readFile());
	}
	
	///empty all the game objects with the exception of the levelnode
	public void clearLevel(){
		//clear out all the game objects to make room for the new mfn elements
		Transform[] dynamicList = levelParserScr.gameObject.GetComponentsInChildren<Transform>();
				
		if(dynamicList == null){
			print("we have no level parts to delete..");
		}else{
			foreach(Transform i in dynamicList){
				// The loop keeps the root node by name, so only its children are destroyed.
				if(i.gameObject.name == "levelNode"){ continue; }
				Destroy(i.gameObject);
			}
		}	
	}
	
	public void Start () {
		SetLine();
		nextLine = GameObject.Find("nextLine").GetComponent(typeof(LineRenderer)) as LineRenderer;
		lastLine = GameObject.Find("lastLine").GetComponent(typeof(LineRenderer)) as LineRenderer;
	}
	
	public void SetLine () {
	    // Fixed at 500 slots. Update writes linePoints[index] every frame, so a shape with 500
	    // clicked points overflows.
	    linePoints = new Vector2[500];
	    linePoints2Build.Clear();
	 	index=0;
	}

	public void startShape(){
		creatingShape = true;
		SetLine();
	}
	
	public IEnumerator endShape(){
		//destroy the current container
		if(activeLineContainer){
			Destroy(activeLineContainer);
		}else{
			print ("wtf we dont' have active line contrainer!");
		}
		
		// Waits one frame after Destroy, since the container only goes away at the end of the
		// frame.
		yield return null;
		activeFirstNode = new Vector2(1337, 1337);
		creatingShape = false;
		
		//build our 2D array of verts for the polygon creation
		Array tempArray = new Array();
		// The Array holds Vector2 values but is converted as Vector3, so z is 0. Only x and y are
		// read back.
		Vector3[] tempVect3Array = makeBuiltInArray();
		for(int i=0;i<linePoints2Build.length;i++){
			tempArray[i] = new Vector2(tempVect3Array[i].x, tempVect3Array[i].y);
		}
		
		newVertices2D = tempArray;
		// newVertices shares the same Array object as linePoints2Build, and the SetLine call below
		// clears that object.
		newVertices = linePoints2Build;
		///write the mesh to the file
		writeMesh(Application.dataPath + "/Levels/" + editorLevelName + ".xml", editorLevelName, editorLevelAuthor);
		///wipeout the editor
		SetLine();
	}
	
	public void selectMesh(GameObject theMesh){ selectedMesh = theMesh; }
	public void selectZiplock(GameObject theZiplock){ selectedZiplock = theZiplock; }
	
	public void Update () {
		if(isTesting){ return ; } //don't allow draw if we are testing
		Vector3 tempMousePos = Input.mousePosition;

		//ray cast for mesh clicking
		Ray ray = Camera.main.ScreenPointToRay(tempMousePos);
		RaycastHit hit;
		// While naming, clicks are blocked here, but OnGUI sets canClick again each GUI pass from
		// the panel rectangle alone.
		if(namingAuthor || namingLevel){ canClick = false; }
		if(showOverlay){ GameObject.Find("cardboardBike").renderer.enabled = true; }
		else{ GameObject.Find("cardboardBike").renderer.enabled = false; }

		
		if(Physics.Raycast(ray, out hit)){
			Debug.DrawLine(Camera.main.transform.position, hit.point, Color.red);
			// Hit z becomes x and y stays y. Drawing reverses this, as Vector3(0, y, x), so the
			// editor plane is the world YZ plane.
			tempMousePos = new Vector2(hit.point.z, hit.point.y);
			// Clicking an existing mesh or ziplock only selects it, and the early return stops the
			// same click from starting or extending a shape.
			if(hit.transform.gameObject.name == "LOLmeshNode(Clone)" && Input.GetMouseButtonDown(0) && canClick){
				selectMesh(hit.transform.gameObject);
				return;
			}else if(hit.transform.gameObject.name == "ziplock(Clone)" && Input.GetMouseButtonDown(0) && canClick){
				selectZiplock(hit.transform.gameObject);
				return;
			}
		}
		
		
		mousePosition = tempMousePos; //shown in the gui
		
		
		/// CLICKED IN WICKED
		if(Input.GetMouseButtonDown(0) && canClick && !creatingShape && !placingSpawn && !placingFinish && !placingZiplock){ startShape(); }
		if(Input.GetMouseButtonDown(0) && canClick && creatingShape){
			//close shape
			if(Vector2.Distance(tempMousePos, activeFirstNode) < minDistance2Close && linePoints2Build.length > 2){
				print("close enough to close shape");
				StartCoroutine(endShape());
				return;
			}
			
			linePoints2Build[index] = tempMousePos;
			linePoints[index++] = tempMousePos;
			
			// The first vertex creates the container that all drawn segments are parented under,
			// and endShape destroys it.
			if(activeFirstNode == new Vector2(1337, 1337)){
				print("first vert of new shape");
				activeFirstNode = tempMousePos;
				activeLineContainer = Instantiate(lineContainer, transform.position, transform.rotation) as GameObject;
			}
			
			///make the lines
			if(linePoints2Build.length > 1){ //if we have more than 1 point, we can draw a line
				Vector3[] tempVect3Array = makeBuiltInArray();
				var lineTemp = Instantiate(drawLine, transform.position, transform.rotation) as GameObject;
				var tempLine = lineTemp.GetComponentInChildren(typeof(LineRenderer)) as LineRenderer;
				// The previous point is at length-2 because the current click has already been
				// appended.
				tempLine.SetPosition(0, new Vector3(0, tempVect3Array[linePoints2Build.length -2].y, tempVect3Array[linePoints2Build.length -2].x));
				tempLine.SetPosition(1, new Vector3(0, tempMousePos.y, tempMousePos.x));
				
				lineTemp.transform.parent = activeLineContainer.transform; //give the line container paraentage
			}
			
		}
		
		//spawn point
		if(Input.GetMouseButtonDown(0) && canClick && !creatingShape && placingSpawn && !placingFinish){
			var tempSpawnObj = Instantiate(spawnPoint, new Vector3(0, tempMousePos.y, tempMousePos.x), Quaternion.identity) as GameObject;
			tempSpawnObj.transform.Rotate(90,90,0);
			placingSpawn = false;
			writeSpawn(tempMousePos, Application.dataPath + "/Levels/" + editorLevelName + ".xml", editorLevelName, editorLevelAuthor);
		}
		
		//finish point
		if(Input.GetMouseButtonDown(0) && canClick && !creatingShape && !placingSpawn && placingFinish){
			placingFinish = false;
			writeFinish(tempMousePos, Application.dataPath + "/Levels/" + editorLevelName + ".xml", editorLevelName, editorLevelAuthor);
		}
		
		//ziplock choose random area
		if(Input.GetMouseButtonDown(0) && canClick && !creatingShape && !placingSpawn && !placingFinish && placingZiplock){
			placingZiplock = false;
			writeZiplock(tempMousePos, Application.dataPath + "/Levels/" + editorLevelName + ".xml", editorLevelName, editorLevelAuthor);
		}


		//make the line from the last point to the mouse
		linePoints[index] = tempMousePos;
		if(activeFirstNode != new Vector2(1337, 1337)){
			
			if(linePoints2Build.length > 0){
				//make the line from last vert to mouse
				var tempLastVert = makeBuiltInArray();
				nextLine.SetPosition(0, new Vector3(0, tempLastVert[linePoints2Build.length-1].y, tempLastVert[linePoints2Build.length-1].x));
				nextLine.SetPosition(1, new Vector3(0, tempMousePos.y, tempMousePos.x));
			}

			//make the line from last to first
			if(linePoints2Build.length > 2){
				lastLine.SetPosition(0, new Vector3(0, activeFirstNode.y, activeFirstNode.x));
				lastLine.SetPosition(1, new Vector3(0, tempMousePos.y, tempMousePos.x));
			}
		}else{
			//clear the lines if they exist
			nextLine.SetPosition(0, Vector3.zero);
			nextLine.SetPosition(1, Vector3.zero);
			lastLine.SetPosition(0, Vector3.zero);
			lastLine.SetPosition(1, Vector3.zero);
		}
		
		//do we show the go circle?
		if(Vector2.Distance(tempMousePos, activeFirstNode) < minDistance2Close && linePoints2Build.length > 2 && creatingShape){ canCloseShape = true; }
		else{ canCloseShape = false; }
		
	}
	
	/// will look for a file in levels that matches the supplied name
	public bool checkForLevel(string lvlName){
		bool exists = false;
		// Read the list of files from a directory relative to the project's root
		string dir = Application.dataPath + "/Levels/"; 
		string[] files = System.IO.Directory.GetFiles(dir);
		
		//truncate to filename
		for(int i=0;i<files.Length;i++){files[i] = System.IO.Path.GetFileNameWithoutExtension(files[i]);}
		
		for(int j=0;j<files.Length;j++){
			if(files[j] == lvlName){
				exists = true;
				print("found it");
			}
		}
		
		//return if we found it or not
		return exists;
	}
	
	////gui to build level
	public void OnGUI(){
		if(isTesting){
			if(GUILayout.Button("OK!", GUILayout.Width(150))){ backToEditor(); }
		}else{
			var cameraRectangle = new Rect(20, 20, 150, 400);
			// Clicks inside the 150x400 panel at (20,20) don't reach the scene. GUI coordinates
			// have their origin at the top, the same as this rectangle.
			if(cameraRectangle.Contains(Event.current.mousePosition)){canClick = false;}else{canClick = true;}
			GUILayout.BeginArea(cameraRectangle);
			GUI.contentColor = Color.white;
			GUILayout.Label("MousePos: " + mousePosition);
		
			if(namingLevel){ //should we ask for name for level?
				tempNameString = GUILayout.TextField(tempNameString, 25);
				if(GUILayout.Button("OK!", GUILayout.Width(150))){
					var checkLvl = checkForLevel(tempNameString); //should return false if new level
					editorLevelName = tempNameString; //set the level name
					// Only an existing level file is loaded into existingMesh. A new name keeps
					// whatever existingMesh already held.
					if(checkLvl){
						makeTextMeshString();
						refreshLevel();
					}
					namingLevel = false;
				}
			}else{ //show the level name and provide a way to change it
				GUILayout.Label("Level: " + editorLevelName);
				if(GUILayout.Button("Rename level", GUILayout.Width(150))){ namingLevel = true; }
			}
			if(namingAuthor){ //should we ask for the authors name?
				tempAuthorString = GUILayout.TextField(tempAuthorString, 25);
				if(GUILayout.Button("OK!", GUILayout.Width(150))){
					editorLevelAuthor = tempAuthorString;
					namingAuthor = false;
				}
			}else{ //show the author name and provide a way to change it
				GUILayout.Label("Author: " + editorLevelAuthor);
				if(GUILayout.Button("Rename author", GUILayout.Width(150))){ namingAuthor = true; }
			}
			

			//the toolbox options
			GUILayout.Space(30);
			if(!namingLevel && !namingAuthor){ //if we haven't named the level or the author, don't let them do this shit!

				//ok we have names, show the editor components
				if(!creatingShape){
					if(GUILayout.Button("Start Shape", GUILayout.Width(150))){ startShape(); }
				}
				if(creatingShape){ GUILayout.Label("Creating shape!"); }
				if(creatingShape){
					if(GUILayout.Button("End Shape", GUILayout.Width(150))){ StartCoroutine(endShape()); }
				}
				
				GUILayout.Space(30);
				/// SPAWN POINT
				if(GUILayout.Button("Place Spawn", GUILayout.Width(150))){ 
					var spawnObj = GameObject.Find("spawnPoint(Clone)");
					if(spawnObj){
						print("already placed spawn");
						GUILayout.EndArea();
						return;
					}
					placingSpawn = true;
				}
				/// FINISH POINT
				if(GUILayout.Button("Place Finish", GUILayout.Width(150))){ 
					var finishObj = GameObject.Find("finishPoint(Clone)");
					if(finishObj){
						print("already placed finish");
						GUILayout.EndArea();
						return;
					}
					placingFinish = true;
				}
				/// ZIPLOCK
				if(GUILayout.Button("Place Ziplock", GUILayout.Width(150))){ 
					placingZiplock = true;
				}
				
				/// DEL SELECTED MESH
				if(selectedMesh){
					var selectedMeshScr = selectedMesh.GetComponent(typeof(meshNodeScript)) as meshNodeScript;
					var meshID = selectedMeshScr.meshID;
					if(GUILayout.Button("Del Selected Mesh "+meshID, GUILayout.Width(150))){
						unwriteMesh(meshID);
						Destroy(selectedMesh);
					}
				}
				
				showOverlay = GUILayout.Toggle(showOverlay, "Show bike overlay");
			}
			
			
			/// TEST THE LEVEL ALWAYS BUTTON
			if(GUILayout.Button("Test Level", GUILayout.Width(150))){
				testLevel();
			}

			GUILayout.EndArea();

			//show the close icon in the correct location
			if(canCloseShape){ GUI.Label(new Rect(Input.mousePosition.x - 10, Screen.height - Input.mousePosition.y - 10, 50, 50), completeShape); }
		}
	}
	
	/// <summary>
	/// Rebuilds existingMesh from the saved file: everything between the level header and the
	/// placeholder mesh ID 0. Each write method appends to this string and rewrites the whole file,
	/// so it must be current before any write.
	/// </summary>
	public void makeTextMeshString(){
		if (System.IO.File.Exists(Application.dataPath + "/Levels/" + editorLevelName + ".xml"))
		{		
			//read the existing mesh..
			var sr = System.IO.File.OpenText(Application.dataPath + "/Levels/" + editorLevelName + ".xml");
			string finalString = "";
			var line = sr.ReadLine();
			bool pastFooter = false;
			while(line != null){
				// Matches only the literal line for mesh ID 0 indented by two spaces or one tab;
				// once seen, every later line is dropped, so the footer mesh and anything after it
				// never enter existingMesh.
				if(line == "  <mesh ID=\"0\">" || line == "\t<mesh ID=\"0\">"){ 
					//this allows us to stop at the mesh id0
					print("bamwam"); pastFooter = true;
				}
				if(!pastFooter){
					// Every level header is dropped, whatever names it carries; shape IDs go on
					// from the highest already in the level.
					if(line.Trim().StartsWith("<meshID>")){ meshCount = Mathf.Max(meshCount, UnityBuiltins.parseInt(line.Trim().Substring(8))); }
					if(line.StartsWith("<level ")){
						print("bamwam2"); //this is for the header that we remove
					}else{
						// Lines are rejoined with a bare carriage return, the same separator the
						// write methods use inside finalStream.
						finalString += line + "\r";
					}
				}
				line = sr.ReadLine();
			}
			sr.Close();
			
			existingMesh = finalString;
		}else{
			print("dont have file");
		}
	}
	
	public Vector3[] makeBuiltInArray(){
		//build the array of 3d points for the mesh outline
		Vector3[] tempVect3Array = linePoints2Build.ToBuiltin(typeof(Vector3)) as Vector3[];
		return tempVect3Array;
	}
	
	public void unwriteMesh(int deleteMeshID){
		//unwrite the mesh!
		var xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
        xmlDoc.Load("file://" + Application.dataPath + "/Levels/" + editorLevelName + ".xml");        
 		var nodeToDel = xmlDoc.DocumentElement;
 
        // Looks for a mesh whose meshID child equals the ID, e.g. mesh[meshID="3"]. If nothing
        // matches, fileChange is null and RemoveChild throws before the save.
        var fileChange = nodeToDel.SelectSingleNode("/level/mesh[meshID=\"" + deleteMeshID + "\"]");
        nodeToDel.RemoveChild(fileChange);
        
        print(Application.dataPath);
        	          
        xmlDoc.Save(Application.dataPath + "/Levels/" + editorLevelName + ".xml");
	
		print(existingMesh);
		////////
		makeTextMeshString();
		print(existingMesh);
		refreshLevel();
	}
	
	public void testLevel(){
		isTesting = true;
		// Reloads from the file before switching cameras, so the test runs what was saved, not the
		// in-memory shape.
		refreshLevel();
		editorCam.gameObject.active = false;
		playCam.gameObject.active = true;
		levelParserScr.respawn(); // via level parser
	}
	
	public void backToEditor(){
		isTesting = false;
		editorCam.gameObject.active = true;
		playCam.gameObject.active = false;
		///kill the players
		var foundPlayers = GameObject.FindGameObjectsWithTag("dynamicObject");
		foreach(GameObject i in foundPlayers){ Destroy(i); }
		if(GameObject.Find("FishBike(Clone)")){
			Destroy(GameObject.Find("FishBike(Clone)")); //destroy the active bike
		}
		if(GameObject.Find("crashedBike")){
			Destroy(GameObject.Find("crashedBike")); //destroy the active bike
		}
		// Reloading after a test puts back anything the play session changed.
		refreshLevel();
	}	
	
	public void writeSpawn(Vector2 loc, string file, string levelName, string levelAuthor){
		System.IO.StreamWriter sr = System.IO.File.CreateText(file);
		string finalStream = "";
		
		finalStream += existingMesh;
		finalStream += "\t<spawn xloc=\"" + loc.x + "\" yloc=\"" + loc.y + "\"/>";
		finalStream += "\r";
		
		existingMesh = finalStream;
		sr.WriteLine("<level name=\"" + System.Security.SecurityElement.Escape(levelName) + "\" author=\"" + System.Security.SecurityElement.Escape(levelAuthor) + "\">");
		sr.WriteLine(finalStream);
		addFooter(sr);
	}
	
	public void addFooter(System.IO.StreamWriter sr){
		// Every save ends with an empty mesh ID 0. makeTextMeshString relies on this line as its
		// stop marker when the file is read back.
		sr.WriteLine("\t<mesh ID=\"0\">\r" + "\t</mesh>");
		sr.WriteLine("</level>");
		sr.Close();
		// Closing before refreshLevel matters: the parser re-reads the file just written.
		refreshLevel();
	}
	
	public void writeFinish(Vector2 loc, string file, string levelName, string levelAuthor){
		System.IO.StreamWriter sr = System.IO.File.CreateText(file);
		string finalStream = "";
		
		finalStream += existingMesh;
		finalStream += "\t<finish xloc=\"" + loc.x + "\" yloc=\"" + loc.y + "\"/>";
		finalStream += "\r";
		
		existingMesh = finalStream;
		sr.WriteLine("<level name=\"" + System.Security.SecurityElement.Escape(levelName) + "\" author=\"" + System.Security.SecurityElement.Escape(levelAuthor) + "\">");
		sr.WriteLine(finalStream);		
		addFooter(sr);
	}
	
	public void writeZiplock(Vector2 loc, string file, string levelName, string levelAuthor){
		System.IO.StreamWriter sr = System.IO.File.CreateText(file);
		string finalStream = "";
		
		finalStream += existingMesh;
		finalStream += "\t<ziplock xloc=\"" + loc.x + "\" yloc=\"" + loc.y + "\"/>";
		finalStream += "\r";
		
		existingMesh = finalStream;
		sr.WriteLine("<level name=\"" + System.Security.SecurityElement.Escape(levelName) + "\" author=\"" + System.Security.SecurityElement.Escape(levelAuthor) + "\">");
		sr.WriteLine(finalStream);		
		addFooter(sr);
	}

	public void writeMesh(string file, string levelName, string levelAuthor){
		//we have all he data we need to build the xml
		System.IO.StreamWriter sr = System.IO.File.CreateText(file);
		string finalStream = "";
		
		meshCount++; //have to increment mesh id
		
		finalStream += existingMesh;
		finalStream += "\t<mesh ID=\"" + meshCount + "\">";
		// The meshID child repeats the ID attribute; unwriteMesh selects on this child element,
		// not on the attribute.
		finalStream += "\r\t\t<meshID>" + meshCount + "</meshID>";
		
		//build new xml string from array
		Vector2[] tempVect2Array = newVertices2D.ToBuiltin(typeof(Vector2)) as Vector2[];

		for(int i=0;i<newVertices2D.length;i++){
			finalStream += "\r\t\t<vert xloc=\"" + tempVect2Array[i].x + "\" yloc=\"" + tempVect2Array[i].y + "\"/>";
		}
		
		finalStream += "\r\t</mesh>\r";
		
		existingMesh = finalStream;
		sr.WriteLine("<level name=\"" + System.Security.SecurityElement.Escape(levelName) + "\" author=\"" + System.Security.SecurityElement.Escape(levelAuthor) + "\">");
		sr.WriteLine(finalStream);
		addFooter(sr);
	}
}
