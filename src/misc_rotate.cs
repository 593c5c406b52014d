/*
 * Spins the object by x, y and z degrees per second. It adds to its own stored angle instead of
 * reading the transform back each frame.
 */
using UnityEngine;

public class misc_rotate : MonoBehaviour {

    public float x;
    public float y;
    public float z;

    private Vector3 _angle;

	void Start () {       
        _angle = transform.localEulerAngles;
	}

	void Update () {
        _angle.x += Time.deltaTime * x;
        _angle.y += Time.deltaTime * y;
        _angle.z += Time.deltaTime * z;

        transform.localEulerAngles = _angle;
	}
}
