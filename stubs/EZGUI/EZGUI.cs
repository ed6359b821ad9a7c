// Replacement for the EZGUI library's controls that the game calls: text sprites, buttons with a
// control state, toggle buttons and the panel manager. They keep state; nothing is drawn.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string Text = "";
}

public class UIButton : MonoBehaviour
{
	public enum CONTROL_STATE { NORMAL, DISABLED }
	public object Data;
	public CONTROL_STATE controlState;
	public void SetControlState (CONTROL_STATE state) { controlState = state; }
}

public class UIStateToggleBtn : MonoBehaviour
{
	public string state = "";
	public void SetToggleState (string stateName) { state = stateName; }
}

/// <summary>Brings in one child panel by name and hides the one before.</summary>
public class UIPanelManager : MonoBehaviour
{
	public string current = "";

	public void BringIn (string panelName)
	{
		Transform panel = transform.Find (panelName);
		if (panel == null) {
			Debug.LogError ("No panel " + panelName);
			return;
		}
		Transform before = transform.Find (current);
		if (before != null && before != panel) before.gameObject.active = false;
		panel.gameObject.active = true;
		current = panelName;
	}
}
