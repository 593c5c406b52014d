/*
 * Picks the next road zone each time a trigger fires, and shifts traffic, skid marks and
 * registered particles along z so they line up with that zone's start section. GetNextZone moves
 * between two areas, index 0 and 1 into every zone array. After a run of zone_lenght zones it
 * usually switches area, passing first through the current area's exit zone. Inside an area it
 * prefers the candidate that has gone unused longest past 30 seconds, and otherwise picks at
 * random. Each chosen zone gets zone_last_time stamped with the current time.
 */
using UnityEngine;

public class ZoneActivator : MonoBehaviour {

	public PlayManager palyManager;

	public GameObject traffic_root;

	public Skidmarks skidmarks;

	public RoadZone zone_desert_in;
	public RoadZone zone_desert_out;

	public int zone_lenght=3;
	public int zone_trg_area;
	public int zone_current_area;
	public int zone_continuity;
	public RoadZone[] zone_out;
	public RoadZone[] zone_tonnel;
	public RoadZone[] zone_waterbridge;
	public RoadZone[] zone_stright;
	public RoadZone[] zone_station;

	/// <summary>
	/// Ring buffer of ten emitter slots; AddParticleEmitter wraps last_id back to 0, so an eleventh
	/// registration overwrites the first slot.
	/// </summary>
	public ParticleSystem[] emitter=new ParticleSystem[10];
	private int last_id;

	void Start () {
		ZoneInit();
	}

	public void AddParticleEmitter(ParticleSystem _psys){
		emitter[last_id]=_psys;
		last_id++;
		if(last_id==emitter.Length){
			last_id=0;
		}
	}

	void ZoneInit(){
		// Marking the first straight zone as just used keeps the 30-second rule from picking it
		// during the first 30 seconds.
		zone_stright[0].zone_last_time=Time.time;
	}

	RoadZone GetNextZone(){
		RoadZone next_zone=null;

		// Example: with zone_lenght 3, the fourth call sees continuity 3. It draws a new length of
		// 2 or 3, because Range's integer upper bound is exclusive, and with 80% chance flips the
		// target area.
		if(zone_continuity>=zone_lenght){
			zone_lenght=Random.Range(2,4);
			if(Random.Range(0,100)<80){
			Debug.Log("switch");
				if(zone_trg_area==0){
					zone_trg_area=1;
				}else{
					zone_trg_area=0;
				}
				zone_continuity=0;
			}else{
				zone_continuity++;
			}
		}else{
			zone_continuity++;
		}

		if(zone_trg_area!=zone_current_area){
			// A switch returns the old area's exit zone for this one call; later calls search the
			// new area.
			next_zone=zone_out[zone_current_area];

			zone_current_area=zone_trg_area;
		}else{
			Debug.Log("search");
			RoadZone[] zone_candidates=new RoadZone[4];
			zone_candidates[0]=zone_stright[zone_current_area];
			zone_candidates[1]=zone_waterbridge[zone_current_area];
			zone_candidates[2]=zone_tonnel[zone_current_area];
			zone_candidates[3]=zone_station[zone_current_area];

			if(Random.Range(0,100)<70){
				// Among candidates unused for more than 30 seconds, keeps the one with the oldest
				// zone_last_time.
				for(int i=0;i<zone_candidates.Length;i++){
					if(zone_candidates[i]!=null){
						if(Time.time-zone_candidates[i].zone_last_time>30){
							Debug.Log("TIMED");
							if(next_zone!=null){
								if(next_zone.zone_last_time>zone_candidates[i].zone_last_time){
									next_zone=zone_candidates[i];
								}
							}else{
								next_zone=zone_candidates[i];
							}
						}
					}
				}
			}

			if(next_zone==null){
				Debug.Log("zone_new");
				// Random fallback, drawn again once if it was used within 15 seconds; a null slot
				// falls through to the straight zone below.
				next_zone=zone_candidates[Random.Range(0,4)];
				if(next_zone!=null){
					if(Time.time-next_zone.zone_last_time<15){
						next_zone=zone_candidates[Random.Range(0,4)];
					}
				}
			}
		}

		if(next_zone==null){
			next_zone=zone_stright[zone_current_area];
		}

		Debug.Log("GetNextZone "+(Time.time-next_zone.zone_last_time)+" "+next_zone.transform.name);
		next_zone.zone_last_time=Time.time;

		return(next_zone);
	}

	public void ZoneActivate (GameObject _current_section) {
		RoadZone next_zone=GetNextZone();
		Vector3 pos_1=_current_section.transform.position;
		Vector3 pos_2=next_zone.section_begin.transform.position;

		// Only the z gap between the triggering section and the new zone's start is used, and the
		// same offset moves traffic, skid marks and particles.
		float _offcet	=	(next_zone.section_begin.transform.position.z)-
							(_current_section.transform.position.z);

		Vector3 _trafficRootPos	=	traffic_root.transform.position+Vector3.forward*_offcet;

		traffic_root.transform.position	=	_trafficRootPos;

		skidmarks.OffsetSkidMark(_offcet);

		RelocatePatricles(_offcet);

		palyManager.OnRoadZoneSwitch(next_zone);
	}

	void RelocatePatricles(float _offcet){
		for(int i=0;i<emitter.Length;i++){
			if(emitter[i]!=null){
				ParticleSystem.Particle[] _particles;
				// The particles are copied out, shifted along z and written back, because a
				// particle position can only be changed through this copy.
				_particles=new ParticleSystem.Particle[emitter[i].particleCount];
				emitter[i].GetParticles(_particles);
				for(int p=0;p<emitter[i].particleCount;p++){
					_particles[p].position=_particles[p].position+(Vector3.forward*_offcet);
				}
				emitter[i].SetParticles(_particles,emitter[i].particleCount);
			}
		}
	}
}
