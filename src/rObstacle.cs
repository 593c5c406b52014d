/*
 * Resets an obstacle group for reuse and shows its layout in the editor. Prepare reactivates each
 * child of explodables_root and the repair powerup if they are set, then calls Ready on every gas
 * pump in explosives.
 */
using UnityEngine;

public class rObstacle : MonoBehaviour {

	private const float line_wight=3.4f;

	public bool tramplin_big;

	public Obstacle_gasPump[] explosives;
	public Transform explodables_root;
	public Transform p0;
	public Transform p1;
	public GameObject powerup_repair;

	public float safe_zone_wight=20;

	public void Prepare(){
		if(explodables_root!=null){
			foreach(Transform explodable in this.explodables_root){
				explodable.gameObject.SetActive(true);
			}
		}

		if(powerup_repair!=null){
			powerup_repair.SetActive(true);
		}

		// explosives is indexed without a null check, so the array must be assigned, even if it is
		// empty.
		for(int i=0;i<explosives.Length;i++){
			explosives[i].Ready();
		}
	}
	
	void OnDrawGizmosSelected() {
        if (p0 == null || p1 == null) {
            return;
        }
		

		Vector3 gizmo_size=new Vector3(line_wight,2,0);
		Vector3 line_1_center;

		Color c1=Color.yellow; c1.a=0.5f;
		Color c2=Color.red; c2.a=0.5f;

		Gizmos.color=c1;
		// The yellow box is a strip safe_zone_wight long that ends at p0. The red box spans from
		// p0 to p1. Both are line_wight wide and 2 high.
		line_1_center=p0.position-Vector3.forward*safe_zone_wight/2;
		gizmo_size.z=safe_zone_wight;
		Gizmos.DrawCube(line_1_center , gizmo_size);

		Gizmos.color=c2;
		gizmo_size.z=p1.position.z-p0.position.z;
		line_1_center=p0.position;
		line_1_center.z+=(gizmo_size.z/2);

		Gizmos.DrawCube(line_1_center , gizmo_size);
	}
}
