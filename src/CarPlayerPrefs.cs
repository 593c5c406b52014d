/*
 * Holds inspector-set float arrays for engine, nitro, center-of-mass, brake and suspension tuning.
 */
using UnityEngine;

public class CarPlayerPrefs : MonoBehaviour {

    public float[] engine_perf;
    public float[] engine_nos;
    public float[] engine_com;

    public float[] brakes_perf;

    public float[] suspension_max;
    public float[] suspension_min;

}
