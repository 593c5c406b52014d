using UnityEngine;

public class tBox : MonoBehaviour {


	public bool long_vechicle; //boxes set in use with long cars
	public float lenght_add; //length increase below

	public bool reloc_halt;
	public float speed_add; //speed increase in the zone
	public int reloc_line; //reloc_line index - displacement curve applied with the box 
	public float reloc_triggerDistance;
	
	/// <summary>
	/// Hides Behaviour.enabled, so setting it leaves Unity's component state unchanged.
	/// </summary>
	public bool enabled = true;
		
}
