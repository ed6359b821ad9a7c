/*
 * Holds an integer meshID per object; the constructor and Update do nothing.
 */
using UnityEngine;

[System.Serializable]
public class meshNodeScript : MonoBehaviour
{
	
	public int meshID = 0;
	
	public meshNodeScript ()
	{
		
	}
	
	public void Update ()
	{
		
	}
}
