/*
 * Keeps traffic and police cars in fixed pools and moves them onto and off a four-lane road. Each
 * frame it works out horizons from the camera and returns to the pool any car that passes them. It
 * also probes the lanes ahead with downward rays, so that a stopped car, or a full row with no
 * free lane, is removed. Spawn requests from outside are checked against a list of obstacle spans
 * per lane and against the gap to the nearest car in that lane. A car is always in exactly one
 * array, either its pool or its road array, and a null entry marks a free slot.
 */
using UnityEngine;

public class RoadManager : MonoBehaviour {

	/// <summary>
	/// One blocked span of a lane: obstacles_p0 is where the obstacle starts, obstacles_p1 is that
	/// start moved back by the safe zone, and obstacles_p2 is where it ends.
	/// </summary>
	public class RoadObstace {

		public float obstacles_p1;

		public float obstacles_p0;

		public float obstacles_p2;

		public int obstacle_line;
	}

  public PlayManager playManeger;
  //ALL cars in scene pool
  public tCar[] trafficPool;
  public Transform trafficPoolRoot;
  public CopCarAI[] copcarPool;
  public Transform copcarPoolRoot;
  
  //Road cars 
  public float[] road_lines = new float[4];
  public float[] road_linesNearestCar = new float[4];
	public float nearest_car = 999f;
  /// <summary>
  /// Cars now on the road; null marks a free slot, so at most 30 traffic cars and 10 police cars
  /// can be active at once.
  /// </summary>
  public tCar[] trafficRoad = new tCar[30];
  public CopCarAI[] copcarRoad = new CopCarAI[10];
	/// <summary>
	/// Filled from index 0 by RoadObstaclesAdd and emptied by RoadObstaclesClear.
	/// </summary>
	RoadObstace[] road_obstacles = new RoadObstace[10];
	int road_obstacles_id = 0;

	public bool traffic_road_empty = true;

  public float view_hor;
  public float avtivation_hor;
  public float avtivation_hor_offcet;

  public float traffic_hor_up;
  public float traffic_hor_up_offcet;

  public float traffic_hor_down;
  public float traffic_hor_down_offcet;

  private CarPlayer car_player;

  void Start () {
    car_player = playManeger.palyer_car;
		trafficPool = new tCar[trafficPoolRoot.childCount];
    // GetComponentsInChildren without includeInactive only finds children that are active at this
    // point; each one is then turned off until it is spawned.
    trafficPool = trafficPoolRoot.GetComponentsInChildren<tCar>();
    foreach (tCar carScript in trafficPool)
      carScript.gameObject.SetActive(false);

    copcarPool = new CopCarAI[copcarPoolRoot.childCount];
    copcarPool = copcarPoolRoot.GetComponentsInChildren<CopCarAI>();
    foreach (CopCarAI copScript in copcarPool)
      copScript.gameObject.SetActive(false);
	}


  void Update () {
		// Becomes false as soon as any road slot holds a car.
		traffic_road_empty = true;
		for (int i = 0; i < trafficRoad.Length; i++) {
			if (trafficRoad[i] != null) {
				traffic_road_empty = false;
				break;
			}
		}
    HorisonsUpd();


		bool tile_solid = false;
		tCar[] road_debug = new tCar[4];

		for (int i = 0; i < 4; i++) {
			RaycastHit hit;
			// Probes start 30 units behind the activation horizon, 10 units up, and reach 9 units
			// down.
			Vector3 ray_origin = new Vector3 (road_lines [i], 10f, avtivation_hor - 30f);
            // Maps the player's forward speed from 20..60 onto a probe spacing factor of 1..2,
            // clamped; at 40 it gives 1.5, so the four probes sit at offsets 0, 6, 12 and 18.
            float lenght_corrector = Remap(playManeger.palyer_car.rigidbody.velocity.z, 20f, 60f, 1f, 2f, true);

            Physics.Raycast(ray_origin, Vector3.down , out hit, 9f);
			Debug.DrawRay(ray_origin, Vector3.down * 9f, Color.red);

			for (int x = 0; x < 4; x++) {
                Vector3 ray_offcet = new Vector3(0, 0, x * 4 * lenght_corrector);
                Physics.Raycast(ray_origin + ray_offcet, Vector3.down , out hit, 9f);
				Debug.DrawRay(ray_origin + ray_offcet, Vector3.down * 9f, Color.red);

				if (hit.transform != null ) {
					tCar temp_car = hit.transform.GetComponent<tCar> ();
					// A car under a probe whose emergency_stop is set goes back to the pool at
					// once.
					if (hit.transform.tag == "car" && temp_car.emergency_stop) {
						for (int k = 0; k < trafficRoad.Length; k++) {
							if (trafficRoad [k] == temp_car) {
								Traffic_to_Pool (k);
								break;
							}
						}
					}
				}


				// Each probe marks its lane occupied by a car, or a solid tile.
				if (hit.transform != null) {
					if (hit.transform.tag == "car") {
						// If several probes in one lane hit cars, the last car hit is the one kept
						// for that lane.
						road_debug [i] = hit.transform.GetComponent<tCar> ();
					} else {
						if (hit.transform.tag == "obstacle_solid") {
							tile_solid = true;
						}
					}
				}
			}

		}
        int vacantlines = 4;
		// A solid tile anywhere in the probed area, or a bridge zone, counts as one lane lost,
		// whichever lane it is in.
		if (tile_solid || playManeger.road_zone_current.brige_zone) {
			vacantlines--;
		}

		for (int i = 0; i < road_debug.Length; i++) {
			if (road_debug [i] != null) {
				vacantlines--;
			}
		}

		// If no lane is free, one lane is picked at random and its car goes back to the pool. If
		// that lane holds no car, nothing happens and the check runs again next frame.
		if (vacantlines == 0) {
			tCar testcar = road_debug [Random.Range (0, road_debug.Length)];
			if (testcar != null) {
				for (int i = 0; i < trafficRoad.Length; i++) {
					if (trafficRoad [i] == testcar) {
						Debug.DrawRay (testcar.transform.position, Vector3.up * 9f, Color.white);
						Debug.Log ("DETECTED");
						Traffic_to_Pool (i);
						break;
					}
				}
			}
		}
    }
        
		/// <summary>
		/// Returns true if the span p1..p2 overlaps any stored obstacle span in the lane; the test
		/// is strict. For example, an obstacle from 40 to 60 blocks 55..70 because 40 &lt; 70 and
		/// 60 &gt; 55, but it does not block 60..70. Lane 3 always counts as blocked in a bridge
		/// zone.
		/// </summary>
		public bool RoadObstacleCheck(float p1, float p2, int _line)
		{
			bool isNear = false;

		if (playManeger.road_zone_current.brige_zone && _line == 3) {
			return true;
		}

			for (int i = 0; i < road_obstacles.Length; i++) {
				if (road_obstacles[i] != null && _line == road_obstacles [i].obstacle_line) {
					float p1_current = road_obstacles [i].obstacles_p1;
					float p2_current = road_obstacles [i].obstacles_p2;
					if (p1_current < p2 && p2_current > p1) {
						isNear = true;
					break;
					}
				}
			}

			return isNear;
		}

	/// <summary>
	/// Returns the distance from pos forward to the nearest obstacle start (p0) in the lane that is
	/// still ahead of pos, or 999 if there is none.
	/// </summary>
	public float RoadObstacleDistance(int _line, float pos)
	{
		float minOffcet = 999f;
		
		for (int i = 0; i < road_obstacles.Length; i++) {
			if (road_obstacles[i] != null && _line == road_obstacles [i].obstacle_line && pos < road_obstacles [i].obstacles_p0) {
				float distBuf = road_obstacles [i].obstacles_p0 - pos;
				if (minOffcet > distBuf) {
					minOffcet = distBuf;
				}
			}

		}
		
		return minOffcet;
	}

		public void RoadObstaclesClear() {
			for (int i = 0; i < road_obstacles.Length; i++) {
				road_obstacles [i] = null;
			}
		road_obstacles_id = 0;
	}

		/// <summary>
		/// Adds one span per call at the next index; callers must clear the list before more than
		/// ten are added. With p0 = 100 and safe_zone = 10, the span used by RoadObstacleCheck runs
		/// from 90 to p2.
		/// </summary>
		public void RoadObstaclesAdd(float p0, float p2, float safe_zone, int line) {
			road_obstacles [road_obstacles_id] = new RoadObstace ();
			road_obstacles [road_obstacles_id].obstacles_p1 = p0 - safe_zone;
			road_obstacles [road_obstacles_id].obstacles_p0 = p0;
			road_obstacles [road_obstacles_id].obstacles_p2 = p2;
			road_obstacles [road_obstacles_id].obstacle_line = line;
			road_obstacles_id++;
		}

  private void HorisonsUpd() {
		// Every horizon is an offset from the camera's z plus its view offset, so the horizons
		// follow the camera.
		view_hor = car_player.car_cam.transform.position.z + car_player.car_cam.hor_viewOffcet;
    avtivation_hor = view_hor + avtivation_hor_offcet;

		traffic_hor_up = view_hor + traffic_hor_up_offcet;
    traffic_hor_down = view_hor + traffic_hor_down_offcet;
		nearest_car = 999f;
    for (int i = 0; i < trafficRoad.Length; i++) {
      if (trafficRoad[i] != null) {
				// A car beyond the upper or lower horizon goes back to the pool, unless the player
				// is wrecked, in which case it stays.
				if (trafficRoad [i].transform.position.z > traffic_hor_up ||
					trafficRoad [i].transform.position.z < traffic_hor_down) {
					if (!playManeger.palyer_car.wrecked) {//fall through workaround
						Traffic_to_Pool (i);
						continue;
					}
				  }

				// nearest_car ends as the smallest (activation horizon − z) over the cars that
				// remain, or 999 if there are none.
				if (avtivation_hor - trafficRoad [i].transform.position.z < nearest_car) {
					nearest_car = avtivation_hor - trafficRoad [i].transform.position.z;
				}
      }
    }

		for (int i = 0; i < copcarRoad.Length; i++) {
			if (copcarRoad[i] != null) {
				if (copcarRoad[i].transform.position.z > traffic_hor_up ||
					copcarRoad[i].transform.position.z < traffic_hor_down - 10f) {
					if (!playManeger.palyer_car.wrecked) {//fall through workaround
						Copcar_to_Pool (i);
						continue;
					}
				}

				if (avtivation_hor - copcarRoad [i].transform.position.z < nearest_car) {
					nearest_car = avtivation_hor - copcarRoad [i].transform.position.z;
				}
			}
		}

    Vector3 rectStart = new Vector3(-8f, 0, avtivation_hor);
    Debug.DrawRay (rectStart, Vector3.right * 16f, Color.green);
  }

  public void OnPoliceMode() {
    //Return cars from behind
    for (int i = 0; i < trafficRoad.Length; i++) {
      if (trafficRoad[i] != null) {
        // A car is returned when its rear end, z minus half its length, lies more than 40 units
        // before the activation horizon.
        if (trafficRoad[i].transform.position.z - trafficRoad[i].car_lenght/2f > avtivation_hor - 40f) {
          Traffic_to_Pool(i);
        }
      }
    }
  }

  public void AllCars_to_Pool() {
    for (int i = 0; i < trafficRoad.Length; i++) {
      if (trafficRoad[i] != null) {
        Traffic_to_Pool(i);
      }
    }
  }

  private void Traffic_to_Pool(int road_car_id) {
    // The car is returned into the first empty pool slot; if the pool has no empty slot, the car
    // stays on the road.
    for (int i = 0; i < trafficPool.Length; i++) {
      if (trafficPool[i] == null) {
        trafficPool[i] = trafficRoad[road_car_id];
        trafficRoad[road_car_id].gameObject.SetActive(false);
        trafficRoad[road_car_id] = null;
        break;
      }
    }
  }

	private void Copcar_to_Pool(int road_car_id) {
		for (int i = 0; i < copcarPool.Length; i++) {
			if (copcarPool [i] == null) {
				copcarPool [i] = copcarRoad[road_car_id];
				copcarRoad[road_car_id].gameObject.SetActive(false);
				copcarRoad[road_car_id] = null;
				break;
			}
		}
	}

	public bool Copcar_to_Road (int _line, float _speed_target)
	{
		if (playManeger.road_zone_current.brige_zone && _line == 3) {
			return false;
		}
		bool success = false;
		// The search starts at a random pool index and wraps around. With 5 entries and start 3 it
		// checks 3, 4, then start becomes −2 so it goes on with 0, 1, 2.
		int start = Random.Range (0, copcarPool.Length);
		CopCarAI copCarScript = null;
		int id = -1;
		for (int x = 0; x < copcarPool.Length; x++) {
			if (start + x == copcarPool.Length) {
				start = -x;
			}
		
			if (copcarPool [start + x] != null) {
				id = start + x;	
				copCarScript = copcarPool [id];
				break;
			}
		}

		if (copCarScript != null) {

			// The lane must be free of obstacles within ±10 of the activation horizon, and the
			// nearest police car and traffic car in the lane must both be more than 3 plus this
			// car's length away.
			if (!RoadObstacleCheck (avtivation_hor - 10f, avtivation_hor + 10f, _line)) {
				if (DetectNearestCopcar (_line) > 3f + copCarScript.car_lenght && DetectNearestTraffic (_line) > 3f + copCarScript.car_lenght) {
					copcarPool [id] = null;
					for (int i = 0; i < copcarRoad.Length; i++) {
						if (copcarRoad [i] == null) {
							// The car is placed so that its far end touches the activation
							// horizon. It faces −z and gets a velocity of _speed_target along −z.
							Vector3 start_pos = new Vector3 (road_lines [_line], 0, avtivation_hor - copCarScript.car_lenght / 2f);
							copCarScript.transform.position = start_pos;
							copCarScript.transform.rotation = Quaternion.LookRotation (Vector3.back, Vector3.up);

							copCarScript.Ready ();
							copCarScript.gameObject.SetActive (true);
							copCarScript.rigidbody.velocity = Vector3.back * _speed_target;
							copCarScript.rigidbody.angularVelocity = Vector3.zero;

							copcarRoad [i] = copCarScript;
							success = true;
							break;
						}
					}
				}
			}
		}
				
		return success;
	}

  public bool Car_to_Road(bool long_vechicle, int _line, float z_pos_offcet, float _speed_target, int _reloc_line, float reloc_halt) {
		// Because of operator precedence this reads as (bridge zone and lane 3) or the zone's
		// reserved lane.
		if (playManeger.road_zone_current.brige_zone && _line == 3 || playManeger.road_zone_current.reserved_line == _line) {
			return false;
		}
    int id_car = -1;
    int start = Random.Range(0, trafficPool.Length);
    for (int i = 0; i < trafficPool.Length; i++ ) {
      if (start + i == trafficPool.Length) {
        start = -i;
      }

			if (trafficPool [start + i] != null) {
				// Cars longer than 6 are only picked when long_vechicle is true.
				if (trafficPool [start + i].car_lenght <= 6f || long_vechicle) {
					id_car = start + i;
					break;
				}
      }
    }

    if (id_car != -1) {

      tCar script = trafficPool[id_car].GetComponent<tCar>();
			if (!RoadObstacleCheck (avtivation_hor + z_pos_offcet - script.car_lenght, avtivation_hor + z_pos_offcet, _line)) {
				// The gap needed is 1.2 times the car's length minus z_pos_offcet. With a length
				// of 5 and an offset of 2, the nearest car must be more than 4 away.
				if (DetectNearestTraffic (_line) > script.car_lenght + script.car_lenght * 0.2f - z_pos_offcet) {
		      trafficPool[id_car] = null;
		      for (int i = 0; i < trafficRoad.Length; i++) {
		        if (trafficRoad[i] == null) {
		          trafficRoad[i] = script.GetComponent<tCar>();
		          break;
		        }
		      }
		      script.gameObject.SetActive(true);
		      // The car's front end lands at the activation horizon plus z_pos_offcet. Fields are
		      // set before ReadyCar is called.
		      Vector3 start_pos = new Vector3(road_lines[_line], 0, avtivation_hor - script.car_lenght/2f + z_pos_offcet);
		      script.transform.position = start_pos;
		      script.transform.rotation = Quaternion.identity;

		      script.reloc_halt = reloc_halt;
		      script.speed_forward_trg = _speed_target;
		      script.reloc_line = _reloc_line;
		      script.current_line = _line;
		      script.ReadyCar();
		      return true;
				} else {
					return false;
				}
			}

			return false;
    }
    return false;
  }

  public float DetectNearestTraffic(int _line) {
		if (playManeger.road_zone_current.brige_zone && _line == 3) {
			// Returning 0 makes every clearance test against lane 3 fail while in a bridge zone.
			return 0f;
		}
    float minimal = 999f;
    for (int i = 0; i < trafficRoad.Length; i++) {
      if (trafficRoad[i] != null) {
        float delta_x = Mathf.Abs(trafficRoad[i].transform.position.x - road_lines[_line]);
        // A car counts as in the lane when its x is within 1.5 of the lane centre. The distance is
        // measured from the activation horizon to the car's front end, and it is negative if the
        // car crosses the horizon.
        if (delta_x < 1.5f) {
          float smallestDist = avtivation_hor - trafficRoad[i].transform.position.z - trafficRoad[i].transform.GetComponent<tCar>().car_lenght/2f;
          if (smallestDist < minimal)
            minimal = smallestDist;
        }
      }
    }
    return minimal;
  }

	public float DetectNearestCopcar(int _line) {
		float minimal = 999f;
		for (int i = 0; i < copcarRoad.Length; i++) {
			if (copcarRoad[i] != null) {
				float delta_x = Mathf.Abs(copcarRoad[i].transform.position.x - road_lines[_line]);
				if (delta_x < 1.5f) {
					float smallestDist = avtivation_hor - copcarRoad[i].transform.position.z - copcarRoad[i].transform.GetComponent<CopCarAI>().car_lenght/2f;
					if (smallestDist < minimal)
						minimal = smallestDist;
				}
			}
		}
		return minimal;
	}

  /// <summary>
  /// Linear map of value from from1..to1 onto from2..to2, optionally clamped. For example,
  /// Remap(50, 20, 60, 1, 2, true) gives 0.75 × 1 + 1 = 1.75.
  /// </summary>
  public static float Remap(float value, float from1, float to1, float from2, float to2, bool calmp) {
    float result = ((value - from1) / (to1 - from1)) * (to2 - from2) + from2;
    if (calmp)
      result = Mathf.Clamp(result, from2, to2);

    return result;
  }
}
