/*
 * Drives an orthographic editor camera from the keyboard and reports when the mouse is over a
 * fixed GUI rectangle. Update applies the stored size to the main camera before reading keys, so a
 * zoom change shows on the next frame. OnGUI sets shared hover and cursor flags that other code
 * reads.
 */
using UnityEngine;

#pragma warning disable 219
#pragma warning disable 168

[System.Serializable]
public class editorCamera : MonoBehaviour
{
    
    public int orthoSize = 30;
    public int panSpeed = 20;
    public int zoomSpeed = 2;
    public int zoomMax = 300;
    public int zoomMin = 5;
    
    public void Update()
    {
        Camera.main.orthographicSize = orthoSize;
        
        if (Input.GetKey(KeyCode.RightShift))
            orthoSize += zoomSpeed;
        if (Input.GetKey(KeyCode.Slash))
            orthoSize -= zoomSpeed;
        
        
        // Clamping keeps the size within zoomMin..zoomMax: at 298 with zoomSpeed 2, holding
        // RightShift gives 300, then 302, which is cut back to 300.
        if (orthoSize > zoomMax)
            orthoSize = zoomMax;
        if (orthoSize < zoomMin)
            orthoSize = zoomMin;
        
        
        // Scaling by deltaTime makes panSpeed a rate in units per second, moved along the camera's
        // own axes.
        if (Input.GetKey(KeyCode.LeftArrow))
            transform.Translate(new Vector3(-panSpeed,0,0) * Time.deltaTime);
        if (Input.GetKey(KeyCode.RightArrow))
            transform.Translate(new Vector3(panSpeed,0,0) * Time.deltaTime);
        if (Input.GetKey(KeyCode.UpArrow))
            transform.Translate(new Vector3(0,panSpeed,0) * Time.deltaTime);
        if (Input.GetKey(KeyCode.DownArrow))
            transform.Translate(new Vector3(0,-panSpeed,0) * Time.deltaTime);
    }
    
    public void OnGUI()
    {
        Rect area = new Rect(400, 20, 150, 280);
        GUI.contentColor = Color.white;
        
        // Event mousePosition is in GUI space (top-left origin), matching the area rectangle until
        // BeginArea, after which it counts from the area's corner.
        if (area.Contains(Event.current.mousePosition))
        {
            EditorCursors.shouldChangeCursor = false;
            MainEditor.hoverGUI = true;
        }
        else
        {
            EditorCursors.shouldChangeCursor = true;
            MainEditor.hoverGUI = false;
        }
        GUILayout.BeginArea(area);
        
        GUILayout.EndArea();
    }
}
