/*
 * Passes the player's entry into this trigger to the zone activator, with the parent object as the
 * current section, unless the player's car is wrecked. In the editor it draws the collider bounds
 * as a yellow wire box.
 */
using UnityEngine;

public class ZoneTrigger : MonoBehaviour {

	public ZoneActivator zone_activator;

	private PlayManager playManager;

	void Start () {
		playManager=GameObject.Find("_System").GetComponent<PlayManager>();
	}

	void OnTriggerEnter(Collider collider){
		if(collider.tag!="Player"){return;}

		if(playManager.palyer_car.wrecked)
		{
			return;
		}

		zone_activator.ZoneActivate(transform.parent.gameObject);
	}

	void OnDrawGizmos() {
		Gizmos.color=Color.yellow;
		Gizmos.DrawWireCube(this.transform.position,this.transform.collider.bounds.size);
	}
}
