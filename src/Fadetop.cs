/*
 * Holds the colour index that CarPlayer passes to the graphics manager on entering a fadetop
 * trigger.
 */
using UnityEngine;

public class Fadetop : MonoBehaviour {

    public int target_color = 0;

}
