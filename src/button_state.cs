/*
 * Keeps is_pressed equal to the last state passed to OnPress.
 */
using UnityEngine;

public class button_state : MonoBehaviour {

	public bool is_pressed;

	public void OnPress (bool pressed) {
		is_pressed=pressed;
	}
}
