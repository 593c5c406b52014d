/*
 * Drives a single endless-road run. Awake spawns the chosen player car and wires it to the camera,
 * gear effects and graphics; Start empties the obstacle pool, readies the first road zone and
 * pushes the car forward. Each frame Update measures forward travel along z, feeds distance and
 * flow counters, alternates map-based and module-based traffic, runs a timed police attack after
 * enough wrecks, scores air time and moves the busted meter. Obstacles move between obstacle_pool
 * and obstacle_road on each zone switch.
 */
using UnityEngine;

public class PlayManager : MonoBehaviour
{
	public GameObject road_root;

	public Light global_SUN;

	public Color[] global_color_preset;

	public RoadZone road_zone_initial;

	public RoadZone road_zone_current;

	public GameObject obstacle_root;

	public rObstacle[] obstacle_pool;

	public ParticleEmitter fx_obstacle_explodeSmoke;

	public int carId;

	public GameObject[] carPlayer_prfb;

	public CarPlayer palyer_car;

	public Transform trfficRoot;

	public GameObject pfb_triggerOvertake;

	public button_state button_brake;

	public button_state button_accel;

	public button_state button_nos;

	public CarCamera carCamera;

	public CopcarsManager copcarManager;

	public GfxManager gfxManager;

	public CarGearFx gearFx;

	public RoadManager roadManager;

	public TrafficMap trafficMap;

	public TrafficModule trafficModule;

	public bool suv_attackMode;

	private float suv_startTime;

	public float suv_timePeriod = 25f;

	private bool suv_strted;

	private int suv_Wanted;

	public int suv_crach_limit = 10;

	public float playercar_intial_offset = 25f;

	public float overtake_distance = 1f;

	public float global_color_fadeDistance = 5f;

	public rObstacle[] obstacle_road = new rObstacle[10];

	public float ai_roadobstacle_safezone = 20f;

	public int trafficCurrentMode = -1;

	public float busted_gravity;

	public float busted_value;

	private float busted_lowspeedtime;

	public float busted_minSpeed = 40f;

	public float busted_factor = 1f;

	public float stats_distance;

	public int stats_overtake_count;

	public float stats_airTime;

	public float stats_airTime_single;

	public int stats_destructions;

	private int module_limit;

	private int module_passed;

	public int module_max = 2;

	public int module_min = 1;

	private float flow_limit;

	private float flow_passed;

	public float flow_max = 500f;

	public float flow_min = 200f;

	private float distance_at_switch;

	private float last_player_pos;

	private float distance_switch_relay = 10f;

	public float road_tramplinBig_distance;

	public bool paused;

	public bool intro_mode = true;

	public float st_leveltime;

	private void Awake()
	{
		if (SessionManager.instance != null)
		{
			carId = SessionManager.instance.playerCar_id;
		}
		// carId indexes carPlayer_prfb directly; the inspector value is used when no
		// SessionManager exists.
		GameObject car_obj = Object.Instantiate(carPlayer_prfb[carId], Vector3.zero, Quaternion.identity) as GameObject;
		palyer_car = car_obj.GetComponent<CarPlayer>();
		palyer_car.transform.parent = trfficRoot;
		carCamera.target = palyer_car.transform;
		carCamera.car_player = palyer_car;
		palyer_car.car_cam = carCamera;
		palyer_car.playManager = this;
		gearFx.car_control = palyer_car;
		gearFx.carSound = palyer_car.GetComponent<CarSound>();
		gfxManager.fx_stoplightProjector = palyer_car.fx_stoplightProjector.transform;
	}

	private void Start()
	{
		paused = false;
		Time.timeScale = 1f;
		// Read before the forward offset below, so the first Update sees a jump of
		// playercar_intial_offset, 25 by default.
		last_player_pos = palyer_car.transform.position.z;
		module_limit = Random.Range(module_min, module_max + 1);
		flow_limit = Random.Range(flow_min, flow_max);
		obstacle_pool = new rObstacle[obstacle_root.transform.childCount];
		obstacle_pool = obstacle_root.GetComponentsInChildren<rObstacle>();
		foreach (rObstacle obstacle in obstacle_pool)
		{
			obstacle.gameObject.SetActive(false);
		}
		// Needs the pool filled above and the car's camera wired in Awake, since the switch uses
		// both.
		OnRoadZoneSwitch(road_zone_initial);
		Vector3 localPosition = palyer_car.transform.localPosition;
		localPosition.z += playercar_intial_offset;
		palyer_car.transform.localPosition = localPosition;
		if (SessionManager.instance != null)
		{
			SessionManager.instance.OnRaceRestarted();
		}
	}

	private void Update()
	{
		float moved = palyer_car.transform.position.z - last_player_pos;
		if (!palyer_car.wrecked && !intro_mode)
		{
			st_leveltime += Time.deltaTime;
		}
		road_tramplinBig_distance += moved;
		// Jumps over 10 units still reach road_tramplinBig_distance above but are dropped from
		// stats and flow.
		if (Mathf.Abs(moved) > 10f)
		{
			moved = 0f;
		}
		if (!intro_mode)
		{
			stats_distance += moved;
		}
		flow_passed += moved;
		last_player_pos = palyer_car.transform.position.z;
		if (!palyer_car.wrecked)
		{
			if (!suv_attackMode)
			{
				suv_strted = false;
				// Map traffic until flow_limit, then module_limit patterns; a switch waits distance_switch_relay.
				if (!intro_mode && (trafficCurrentMode < 0 || stats_distance - distance_at_switch > distance_switch_relay))
				{
					// Mode -1 also takes this branch, so the relay wait is skipped until the first
					// switch to modules.
					if (trafficCurrentMode != 1)
					{
						trafficMap.TryGenTraffic();
						if (flow_passed > flow_limit)
						{
							trafficCurrentMode = 1;
							distance_at_switch = stats_distance;
						}
					}
					else if (trafficModule.TryGenTraffic() && ++module_passed >= module_limit)
					{
						trafficCurrentMode = 0;
						module_passed = 0;
						flow_passed = 0f;
						module_limit = Random.Range(module_min, module_max + 1);
						flow_limit = Random.Range(flow_min, flow_max);
						distance_at_switch = stats_distance;
					}
				}
			}
			else
			{
				// The attack's start time is taken on its first frame and it ends suv_timePeriod
				// seconds later; normal traffic generation pauses meanwhile.
				if (!suv_strted)
				{
					suv_strted = true;
					suv_startTime = Time.time;
				}
				if (roadManager.traffic_road_empty)
				{
					copcarManager.TryAddCop();
				}
				if (Time.time - suv_startTime > suv_timePeriod)
				{
					suv_attackMode = false;
					suv_strted = false;
				}
			}
			// Needs one more wreck than the limit: 11 with the default of 10.
			if (suv_Wanted > suv_crach_limit)
			{
				suv_Wanted = 0;
				suv_attackMode = true;
				roadManager.OnPoliceMode();
			}
		}
		if (!palyer_car.wrecked)
		{
			if (palyer_car.in_air)
			{
				stats_airTime_single += Time.deltaTime;
				// The bonus is hundredths of a second of the current jump, so 0.5 s airborne shows
				// +50$; NOS fills by 0.3 per airborne second.
				int bonus = Mathf.FloorToInt(stats_airTime_single * 100f);
				palyer_car.NosFill(Time.deltaTime * 0.3f);
				gfxManager.AddHudLable(2, 0, "+" + bonus + "$");
			}
			else if (stats_airTime_single > 0f)
			{
				stats_airTime += stats_airTime_single;
				stats_airTime_single = 0f;
			}
		}
		if (palyer_car.rigidbody.velocity.z < busted_minSpeed)
		{
			busted_lowspeedtime += Time.deltaTime;
			// Gravity updates only after half a second below the minimum, keeping its last
			// non-positive value until then. With busted_minSpeed 40, z speed 20 remaps to 0.5 and
			// (1.5^1.3) - 1 gives about 0.69 per second.
			if (busted_lowspeedtime > 0.5f)
			{
				busted_gravity = Remap(palyer_car.rigidbody.velocity.z, busted_minSpeed, 0f, 0f, 1f, true);
				busted_gravity = Mathf.Pow(busted_gravity + 1f, 1.3f) - 1f;
			}
		}
		else
		{
			busted_lowspeedtime = 0f;
			// Above the minimum the meter drains: z speed 55 remaps to about -0.35 per second, and
			// 70 or more gives the full -0.7.
			busted_gravity = Remap(palyer_car.rigidbody.velocity.z, 70f, busted_minSpeed, -0.7f, 0f, true);
		}
		busted_value += Time.deltaTime * busted_gravity * busted_factor;
		busted_value = Mathf.Clamp01(busted_value);
		if (busted_value == 1f)
		{
			palyer_car.OnBusted();
		}
	}

	public void OnIntroDone()
	{
		intro_mode = false;
	}

	public void OnTrafficCarWrecked()
	{
		suv_Wanted++;
	}

	public void OnOvertake(float speed, int side, string tag)
	{
		if (!palyer_car.wrecked && !(speed < 20f))
		{
			stats_overtake_count++;
			gfxManager.AddHudLable(1, side, "+15$");
			palyer_car.NosFill(0.05f);
		}
	}

	public void OnDemolition(int side)
	{
		if (!palyer_car.wrecked)
		{
			palyer_car.NosFill(0.3f);
			stats_destructions++;
			gfxManager.AddHudLable(1, side, "+50$");
		}
	}

	public void OnRoadZoneSwitch(RoadZone new_roadzone)
	{
		new_roadzone.Ready();
		palyer_car.car_cam.CamFollow();
		road_zone_current = new_roadzone;
		ClearObstacles();
		// No obstacles are placed during a police attack or within the first 80 units of distance.
		if (!suv_attackMode && stats_distance > 80f)
		{
			PlaceObstacles();
		}
	}

	private void ClearObstacles()
	{
		// Each held obstacle is deactivated and returned to the first empty pool slot, then the
		// road manager's obstacle records are cleared.
		for (int i = 0; i < obstacle_road.Length; i++)
		{
			if (obstacle_road[i] != null)
			{
				obstacle_road[i].gameObject.SetActive(false);
				for (int j = 0; j < obstacle_pool.Length; j++)
				{
					if (obstacle_pool[j] == null)
					{
						obstacle_pool[j] = obstacle_road[i];
						obstacle_road[i] = null;
						break;
					}
				}
			}
		}
		roadManager.RoadObstaclesClear();
	}

	private void PlaceObstacles()
	{
		float end_z = road_zone_current.section_end.position.z;
		float begin_z = road_zone_current.section_begin.position.z;
		// Obstacles start after one road section; budget is the free length times density, and
		// each obstacle, placed or skipped, spends its own length.
		float free_length = end_z - (begin_z + RoadZone.road_section_lenght);
		float obstacles_density = road_zone_current.obstacles_density;
		float budget = free_length * obstacles_density;
		float last_length = 0f;
		float last_start = begin_z + RoadZone.road_section_lenght;
		float spacing = 0f;
		int last_line = 0;
		int placed = 0;
		bool done = false;
		while (budget > 0f && !done)
		{
			// The obstacle is recorded in obstacle_road even if it ends up unplaced, so the next
			// ClearObstacles still returns it to the pool.
			rObstacle obstacle = Obstacle_from_pool(false);
			if (obstacle != null)
			{
				for (int i = 0; i < obstacle_road.Length; i++)
				{
					if (obstacle_road[i] == null)
					{
						obstacle_road[i] = obstacle;
						break;
					}
				}
				// The first obstacle starts 60 units past the section start; later ones follow the
				// previous obstacle's end by 30 to 50.
				if (placed == 0)
				{
					spacing = 60f;
				}
				else
				{
					spacing = Random.Range(30f, 50f);
				}
				float start = last_start + last_length + spacing;
				float length = obstacle.p1.position.z - obstacle.p0.position.z;
				bool free = true;
				for (int j = 0; j < road_zone_current.noObstacle_p0.Length; j++)
				{
					float span_begin = road_zone_current.noObstacle_p0[j].position.z;
					float span_end = road_zone_current.noObstacle_p1[j].position.z;
					// On overlap with a no-obstacle span the obstacle stays inactive but its spot
					// in the sequence is used, and last_line 3 makes the next pick avoid lane 3.
					if (span_begin < start + length && span_end > start)
					{
						last_line = 3;
						last_length = length;
						last_start = start;
						placed++;
						budget -= length;
						free = false;
						break;
					}
				}
				if (free)
				{
					// Placement stops at the first obstacle that would pass the section end.
					if (start + length < end_z)
					{
						int line = 0;
						// Up to ten draws of lane 0 to 3 try to avoid the previous lane and the
						// zone's reserved lane; if all fail, the tenth draw is kept.
						for (int k = 0; k < 10; k++)
						{
							line = Random.Range(0, 4);
							if (line != last_line && line != road_zone_current.reserved_line)
							{
								break;
							}
						}
						last_line = line;
						last_length = length;
						last_start = start;
						placed++;
						budget -= length;
						Vector3 position = new Vector3(roadManager.road_lines[line], 0f, start);
						obstacle.transform.position = position;
						obstacle.Prepare();
						obstacle.gameObject.SetActive(true);
						roadManager.RoadObstaclesAdd(obstacle.p0.position.z, obstacle.p1.position.z, obstacle.safe_zone_wight, line);
					}
					else
					{
						done = true;
					}
				}
			}
			else
			{
				done = true;
			}
		}
	}

	private rObstacle Obstacle_from_pool(bool tramplin_big)
	{
		// Searches from a random index and wraps, so with 10 entries and start 7 it checks 7, 8,
		// 9, then 0 through 6.
		int start = Random.Range(0, obstacle_pool.Length);
		rObstacle obstacle = null;
		for (int i = 0; i < obstacle_pool.Length; i++)
		{
			// Resets the base so start + i wraps to index 0.
			if (start + i == obstacle_pool.Length)
			{
				start = -i;
			}
			// Big-ramp obstacles are skipped when the zone sets tramplin_limit; otherwise a
			// big-ramp request accepts only big-ramp obstacles. The chosen slot is nulled so it is
			// not handed out twice.
			if (obstacle_pool[start + i] != null && (!obstacle_pool[start + i].tramplin_big || !road_zone_current.tramplin_limit) && ((tramplin_big && obstacle_pool[start + i].tramplin_big) || !tramplin_big || road_zone_current.tramplin_limit))
			{
				int index = start + i;
				obstacle = obstacle_pool[index];
				obstacle_pool[index] = null;
				break;
			}
		}
		return obstacle;
	}

	public void OnButtonPause()
	{
		paused = true;
		// Resume, retry, exit and home restore timeScale to 1.
		Time.timeScale = 0f;
		gfxManager.OnGamePause(true);
	}

	public void OnButtonResume()
	{
		paused = false;
		SessionManager.instance.AdsHideAll();
		Time.timeScale = 1f;
		gfxManager.OnGamePause(false);
	}

	public void OnButtonRetry()
	{
		SessionManager.instance.AdsHideAll();
		Time.timeScale = 1f;
		gfxManager.ScreenRetryStart();
	}

	public void OnButtonExit()
	{
		SessionManager.instance.AdsHideAll();
		Time.timeScale = 1f;
		gfxManager.ScreenHomeStart();
	}

	public void OnHomeScreen()
	{
		SessionManager.instance.AdsHideAll();
		SessionManager.instance.AdsTryShow(false, true);
		Time.timeScale = 1f;
		Application.LoadLevel(1);
	}

	public void OnRetryScreen()
	{
		SessionManager.instance.AdsHideAll();
		Application.LoadLevel(2);
	}

	public static float Remap(float value, float from1, float to1, float from2, float to2, bool calmp)
	{
		// Linear map of value from [from1, to1] onto [from2, to2]; clamping uses from2 as minimum
		// and to2 as maximum.
		float result = (value - from1) / (to1 - from1) * (to2 - from2) + from2;
		if (calmp)
		{
			result = Mathf.Clamp(result, from2, to2);
		}
		return result;
	}
}
