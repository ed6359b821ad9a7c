/// <summary>
/// Whether the mouse is over an editor panel, set by the editor camera.
/// </summary>
public class MainEditor {
	
	public static bool hoverGUI ;
}
