/// <summary>
/// Whether the editor cursor may change; the editor camera clears it while the mouse is over its
/// panel.
/// </summary>
public class EditorCursors {
	
	public static bool shouldChangeCursor ;
}
