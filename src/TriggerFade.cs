/*
 * Stores a fade direction flag and a color preset index.
 */
using UnityEngine;

public class TriggerFade : MonoBehaviour {
    public bool direction_out = true;
    public int  color_preset=0;
}
