/*
 * Moves the object in local space from start_pos toward start_pos plus pos_delta at dump units per
 * second. On arrival it stops and enables the optional collider.
 */
using UnityEngine;

public class anim_pos : MonoBehaviour {

	public Vector3 start_pos;
    public Vector3 pos_delta;
    private Vector3 initial_pos;

    public float dump=1;
    public float delay;

	public Collider coll;

    private bool animate = true;

	void Start () {
        transform.localPosition=start_pos;
		// initial_pos is read back after start_pos is applied, so the target is always start_pos
		// plus pos_delta.
		initial_pos=transform.localPosition;
	}
	
	void Update () {
        if (!animate) {
            return;
        }

        transform.localPosition=Vector3.MoveTowards(transform.localPosition,
                                                    initial_pos + pos_delta,
                                                    Time.deltaTime*dump);

        if(transform.localPosition==initial_pos+pos_delta){
            OnAnimFinished();
        }
	}

    void OnAnimFinished(){
        animate=false;
		if(coll!=null){
			coll.enabled=true;
		}
    }
}
