/*
 * Registers this object's ParticleSystem so zone switches shift its particles along z.
 */
using UnityEngine;

public class fx_SmokeSystem : MonoBehaviour {

	public ZoneActivator zone_activator;

	void Start () {
		zone_activator.AddParticleEmitter(transform.GetComponent<ParticleSystem>());	
	}
}
