/*
 * Scales the object uniformly from scale_start toward scale_trg times pingpong_factor at
 * scale_dump per second, once delay seconds have passed since Start. Without pingpong it stops at
 * the target; with pingpong it swaps the target and the starting value on arrival and heads back.
 */
using UnityEngine;

public class anim_scale : MonoBehaviour {

    public float scale_start = 1;
    public float scale_trg = 1;
    public float scale_dump = 1;

    public float delay;

    public bool pingpong;
	public float pingpong_factor=1;

    private float scale_initial;

    private bool animate = true;

    private float start_time;

    void Start () {
        transform.localScale = Vector3.one * scale_start;
        scale_initial = transform.localScale.x;

        start_time = Time.time;
    }

    void Update() {
        if (!animate) {
            return; 
        }

        if (Time.time - start_time > delay) {
            float _curScale = Mathf.MoveTowards(transform.localScale.x,scale_trg*pingpong_factor,
                                              Time.deltaTime*scale_dump);

            transform.localScale = Vector3.one * _curScale;

            // Only x is compared, since all three axes are always set to the same value.
            if (transform.localScale.x == scale_trg*pingpong_factor)
            {
                if (!pingpong) {
                    animate = false;
                } else {
                    // Example: start 1, target 2, factor 1. On reaching 2 the target becomes 1 and
                    // the stored start becomes 2, so the next leg shrinks back.
                    float ScaleTemp = scale_trg;
                    scale_trg = scale_initial;
                    scale_initial = ScaleTemp;
                }
            }
        }
    }
}
