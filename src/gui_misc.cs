/*
 * Draws a Reload button that loads scene index 0 when pressed.
 */
using UnityEngine;

public class gui_misc : MonoBehaviour {
		void OnGUI () {
				if(GUI.Button(new Rect(10, 10, 60, 30), "Reload"))
						Application.LoadLevel(0);
		}
}
