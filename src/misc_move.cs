/*
 * Pushes the rigidbody along +z each physics step. When its spin about y exceeds 0.1, it applies a
 * large torque opposing that spin.
 */
using UnityEngine;

public class misc_move : MonoBehaviour {

	public float force;

	void Start () {
	}
	
	void FixedUpdate () {
		rigidbody.AddForce(new Vector3(0,0,1)*force,ForceMode.Force);


		float _angular_velocity	=	this.rigidbody.angularVelocity.y;

		if(Mathf.Abs(_angular_velocity)>0.1f){
			Vector3 _counter_torque	=	new Vector3(0,-_angular_velocity,0)*1000000;

			this.rigidbody.AddTorque(_counter_torque);
		}
	}
}
