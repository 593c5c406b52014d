/*
 * Drives one AI traffic car: it holds a target forward speed, brakes for what is ahead, changes
 * lanes when asked or when a road obstacle is near, and runs its turn and brake lights. Update
 * does the sensing each frame with lane thresholds, forward and side raycasts and the road
 * obstacle distance, and sets flags. FixedUpdate turns those flags into forces. ReadyCar resets
 * the car before each reuse. Emergency_stop halts sensing and driving, and after two seconds of
 * contact with the player the car blinks out and deactivates.
 */
using UnityEngine;

public class tCar : MonoBehaviour {

	public PlayManager playManager;

	public Material[] body_mat;
	public Transform body_mesh;
	public Collider[] colliders;
	/// <summary>
	/// Index into body_mat: it starts random in Awake and advances by one on each ReadyCar,
	/// wrapping to 0.
	/// </summary>
	private int body_mat_last;

	public tCar_Damage tcarDamage;

	public RoadManager road_manager;
	public CarPlayer car_master;

	public int current_line;

	public float reloc_speed=1;
	/// <summary>
	/// Countdown before lateral force starts. It decreases only on frames where the lane change is
	/// clear, and force applies once it is zero or less.
	/// </summary>
	public float reloc_halt;

	/// <summary>
	/// Number of lanes to shift. A nonzero value at ReadyCar starts a lane change; Update sets it
	/// to +1 or -1 for obstacle avoidance.
	/// </summary>
	public int reloc_line ;

	public float signal_side_fade=0.1f;
	/// <summary>
	/// 0 is off, 1 is the turn signal on signal_current_side, and 2 is both lights blinking after a
	/// collision.
	/// </summary>
	public int   signal_current_mode=0;

	private int	 signal_current_side=1;
	/// <summary>
	/// Flips between 1 and -1 every half second; Clamp01 turns it into a target alpha of 1 or 0.
	/// </summary>
	private int  signal_side_state=1;
	private float signal_side_lastSwitch;

	public GameObject signal_side_L;
	public GameObject signal_side_R;
	public Material signal_side_mat;
	private Material signal_side_matInstance;
	private bool signal_active;

	public Material signal_stop_matInstance;
	public GameObject signal_stopBack;
	private bool signal_stop;
	private int  signal_stop_state=1;

	public float speed_forward_trg;
	public float speed_forward_penalty;
	public float speed_forward;
	private float speed_sideways;
	public float speed_delta;

	public float car_lenght;
	public float car_wight;

	public AudioSource fx_sound_engine;

	public float next_car_offcet;
	public float force_forward;
	public float force_reloc;
	private float last_pos_x;
	private float speed_last;

	public bool relocating;
	/// <summary>
	/// +1 moves toward larger x and -1 toward smaller x; it also sets the side that
	/// DetectRelocConditions probes.
	/// </summary>
	public int reloc_dir;
	public int reloc_trg_line ;
	private float speed_sideways_trg=1;
	private bool reloc_slow_down;

	private float reloc_wait_time;
	private float reloc_wait_time_max=2;

	public bool overtaked;
	private float min_distance=5;
	public bool wrecked_by_player;

	public float drag=1;

	public bool emergency_stop;

	private bool crashed;
	/// <summary>
	/// Seconds of accumulated contact with the player; above 2 the car disables its colliders and
	/// dissolves.
	/// </summary>
	private float crashed_contact_time;

	private float disolve_time;
	private float disolve_state_time;

	public bool avoidance_aware;
	public bool relocate_now;

	public float distance_to_obstacle;

	public float obstacle_distance;

	private bool reloc_clear;
	private bool obstacle_ahead;
	private GameObject triggerOvertake;

	void Awake(){
		body_mat_last=Random.Range(0,body_mat.Length);

		// Each car gets its own copy of the signal material, shared by its two side lights, so one
		// car's blinking does not change other cars.
		signal_side_matInstance=new Material(signal_side_mat);

		signal_side_L.renderer.sharedMaterial=signal_side_matInstance;
		signal_side_R.renderer.sharedMaterial=signal_side_matInstance;

		signal_stopBack.renderer.sharedMaterial=signal_stop_matInstance;

		if(fx_sound_engine!=null){
			fx_sound_engine.pitch=Random.Range(0.7f,1);
			fx_sound_engine.volume=Random.Range(fx_sound_engine.volume*0.7f,fx_sound_engine.volume);
		}

		// The overtake trigger is as long as the car, wider by overtake_distance on each side, and
		// centred on the car.
		triggerOvertake=Instantiate(playManager.pfb_triggerOvertake,Vector3.zero,Quaternion.identity) as GameObject;
		triggerOvertake.transform.parent=this.transform;
		triggerOvertake.GetComponent<BoxCollider>().size=new Vector3(car_wight+playManager.overtake_distance*2f,2,car_lenght);
		triggerOvertake.transform.localPosition=Vector3.zero;
		triggerOvertake.transform.localEulerAngles=Vector3.zero;
	}

	public void ReadyCar(){
		// Stepping through body_mat in order gives each reuse the next material in the list.
		body_mat_last++;
		if(body_mat_last>body_mat.Length-1){
			body_mat_last=0;
		}
		body_mesh.renderer.material=body_mat[body_mat_last];

		rigidbody.velocity=Vector3.forward*speed_forward_trg;
		rigidbody.angularVelocity=Vector3.zero;

		transform.rotation=Quaternion.identity;

		last_pos_x=transform.localPosition.x;
		speed_last=rigidbody.velocity.z;

		signal_current_mode=0;

		relocate_now=false;
		relocating=false;

		reloc_wait_time=0;

		emergency_stop=false;
		speed_forward_penalty=0;

		avoidance_aware=false;

		this.signal_stopBack.SetActive(true);

		gameObject.SetActive(true);

		if(reloc_line!=0){
			relocating=true;
		
			reloc_dir=1;
			// Checked in order, so the last threshold passed wins. Example: x at road_lines[1]+2
			// passes the first two checks, giving lane 2.
			if(this.transform.position.x>road_manager.road_lines[0]+1.75f){current_line=1;}
			if(this.transform.position.x>road_manager.road_lines[1]+1.75f){current_line=2;}
			if(this.transform.position.x>road_manager.road_lines[2]+1.75f){current_line=3;}

			// The direction follows which side of the car the target lane's x lies on.
			// reloc_trg_line must stay a valid road_lines index.
			reloc_trg_line=current_line+reloc_line;

			if(road_manager.road_lines[reloc_trg_line]<this.transform.position.x){
				reloc_dir=-1;
			}
		}

		overtaked=false;
		triggerOvertake.SetActive(true);

		wrecked_by_player=false;

		crashed_contact_time=0;
		disolve_time=0;

		foreach(Collider col in colliders){
			col.enabled=true;
		}

		body_mesh.gameObject.SetActive(true);

		tcarDamage.Restore();
	}

	void Update(){
		if(!emergency_stop){
			// Lane is recomputed every frame from x, with lane n starting 1.75 past
			// road_lines[n-1].
			current_line=0;
			if(transform.position.x>road_manager.road_lines[0]+1.75f){current_line=1;}
			if(transform.position.x>road_manager.road_lines[1]+1.75f){current_line=2;}
			if(transform.position.x>road_manager.road_lines[2]+1.75f){current_line=3;}

			reloc_clear=DetectRelocConditions();
			obstacle_ahead=false;

			float lookAheadDist=10;
			obstacle_distance=999;
			// Three forward rays, 10 long, at height 0.5 from the front bumper: one at the centre
			// and one just outside each side.
			Vector3[] detectors	=	new Vector3[3];
			detectors[1]		=	new Vector3(transform.position.x-((car_wight/2)+0.1f),0.5f,transform.position.z+(car_lenght/2));
			detectors[0]		=	new Vector3(transform.position.x,0.5f,transform.position.z+(car_lenght/2));
			detectors[2]		=	new Vector3(transform.position.x+((car_wight/2)+0.1f),0.5f,transform.position.z+(car_lenght/2));

			bool emergency_trigger=false;
			for(int d=0;d<detectors.Length;d++){
				RaycastHit _hit;
				Physics.Raycast(detectors[d],Vector3.forward,out _hit,lookAheadDist);
				Debug.DrawRay(detectors[d],Vector3.forward*lookAheadDist,Color.yellow);
				
				if(_hit.transform!=null){
					// Any of these tags slows the car. Only solid obstacles and avoid signs set
					// the emergency flag, which brakes earlier and harder.
					if(	_hit.transform.tag=="car" 
					||	_hit.transform.tag=="obstacle_solid"
					||	_hit.transform.tag=="roadsign_avoid"){
						if(_hit.transform.tag=="car"){}else{
							emergency_trigger=true;
						}
						
						// A hit with a rigidbody counts only if this car is faster than it, so a
						// car pulling away is ignored; hits without a rigidbody always count.
						if(_hit.rigidbody!=null){
							if(speed_forward>_hit.rigidbody.velocity.z){
								obstacle_distance=Mathf.Min(obstacle_distance,_hit.point.z-detectors[d].z);
							}
						}else{
							obstacle_distance=Mathf.Min(obstacle_distance,_hit.point.z-detectors[d].z);
						}
					}
				}
			}

			distance_to_obstacle=road_manager.RoadObstacleDistance(current_line,transform.position.z+(car_lenght/2));

			// Avoidance fires once: avoidance_aware blocks it until FixedUpdate reaches the target
			// lane. The car moves +1 lane, or -1 from lane 3.
			if(!avoidance_aware){
				if(distance_to_obstacle<playManager.ai_roadobstacle_safezone){
					reloc_line=1;
					if(current_line>2){
						reloc_line=-1;
					}
					
					reloc_dir=1;
					reloc_trg_line=current_line+reloc_line;
					if(road_manager.road_lines[reloc_trg_line]<this.transform.position.x){
						reloc_dir=-1;
					}
					relocating=true;
					avoidance_aware=true;
				}
			}

			relocate_now=false;
			// A lane change advances only above forward speed 5, with the side rays clear and no
			// road obstacle in the next lane along the car's length; otherwise reloc_wait_time
			// grows.
			if(relocating){
				if(rigidbody.velocity.z>5){
					if(reloc_clear){
						if(!road_manager.RoadObstacleCheck(transform.position.z-(car_lenght/2),transform.position.z+(car_lenght/2),(current_line+(1*reloc_dir)))){
						
							relocate_now=true;
							reloc_halt-=Time.deltaTime;
						}else{
							reloc_wait_time+=Time.deltaTime;
						}
					}else{
						reloc_wait_time+=Time.deltaTime;
					}
				}
			}


			// Remap clamps the result. An emergency hit at 6.5 gives drag 4.5, halfway from 3 to
			// 6. Other hits raise drag from 1 at 5 to 6 at 0.
			if(obstacle_distance<10){
				if(emergency_trigger){
					rigidbody.drag=Remap(obstacle_distance,10,3,3,6);
					obstacle_ahead=true;
				}else{
					if(obstacle_distance<5){
						rigidbody.drag=Remap(obstacle_distance,5,0,1,6);
						obstacle_ahead=true;
					}else{
						rigidbody.drag=1;
					}
				}
			}else{
				rigidbody.drag=1;
			}

			// Stops under 0.5 from any counted hit, or under 2 from an emergency hit.
			// Emergency_stop then skips this block and FixedUpdate until ReadyCar clears it.
			if(obstacle_distance<0.5f){
				emergency_stop=true;
			}


			if(obstacle_distance<2 && emergency_trigger){
				emergency_stop=true;
			}
		}

		// The brake light stays on while drag is above the baseline of 1, or while the car is
		// stopped.
		if(rigidbody.drag>1 || emergency_stop){
			signal_stop_state=1;
		}else{
			signal_stop_state=0;
		}

		// signal_active keeps SignalSideSwitch running after mode returns to 0, so the light can
		// fade out.
		if(signal_current_mode!=0 || signal_active){
			SignalSideSwitch(signal_current_mode,signal_current_side);
		}
		SignalStop(signal_stop_state);

		if(crashed_contact_time>2){
			foreach(Collider col in colliders){
				col.enabled=false;
			}

			Disolve();
		}

	}

	public void OnOvertaked(){
		overtaked=true;
		triggerOvertake.SetActive(false);
	}


	/// <summary>
	/// Toggles the body mesh about every 0.15 seconds and deactivates the car after 2 seconds.
	/// Update calls it every frame once contact time passes 2.
	/// </summary>
	void Disolve(){
		disolve_time+=Time.deltaTime;
		disolve_state_time+=Time.deltaTime;


		bool _vis=body_mesh.gameObject.activeSelf;
		if(disolve_state_time>0.15f){
			_vis=!_vis;
			disolve_state_time=0;
		}

		body_mesh.gameObject.SetActive(_vis);

		if(disolve_time>2){
			this.gameObject.SetActive(false);
		}
	}

	void FixedUpdate () {
		if(emergency_stop){
			return;
		}

		float time=Time.fixedDeltaTime;

		speed_forward=rigidbody.velocity.z;
		speed_sideways=rigidbody.velocity.x;

		if(!emergency_stop){
			if(avoidance_aware){
				// While avoiding, the target speed is halved. Example: a target of 16 becomes 8,
				// so no forward force is added above 8.
				speed_forward_penalty=speed_forward_trg/2;
			}else{
				speed_forward_penalty=0;
			}

			if(speed_forward<speed_forward_trg-speed_forward_penalty){
				rigidbody.AddForce(Vector3.forward*force_forward*time,ForceMode.Acceleration);
			}
		}else{
			rigidbody.drag=2;
		}


		// Lateral force needs this frame's clear check from Update, an active change, and an
		// expired reloc_halt.
		if(relocate_now && relocating && reloc_halt<=0){
			float _current_pos=transform.localPosition.x;

			float _reloc_offcet =	road_manager.road_lines[reloc_trg_line]- _current_pos;

			Vector3 _reloc_force=new Vector3(reloc_dir*reloc_speed,0,0);

			signal_current_mode=1;
		
			if(reloc_dir>0){
				signal_current_side =1;
			}else{
				signal_current_side =-1;
			}

			// Thrust grows with distance to the target lane, from 0.1 at 0 to 0.5 at 5 or more. It
			// is halved at forward speed 4 or less and full at 16. Example: 2.5 away at speed 10
			// gives 0.3, then 0.225.
			float _tustCoeff	=	Remap(Mathf.Abs(_reloc_offcet),0,5,0.1f,0.5f);
			_tustCoeff			=	Remap(speed_forward,4,16,_tustCoeff/2f,_tustCoeff);

			// Force is added only while sideways speed is below speed_sideways_trg, which limits
			// how fast the car slides.
			if(Mathf.Abs(speed_sideways)<speed_sideways_trg)
			{
				rigidbody.AddForce(_reloc_force*force_reloc*_tustCoeff*time,ForceMode.Acceleration);
			}

			// Within 0.4 of the target lane's x the change ends, and avoidance is cleared so a new
			// obstacle can trigger it again.
			if(Mathf.Abs(transform.localPosition.x-road_manager.road_lines[reloc_trg_line])<0.4f){
				signal_current_mode=0;
			
				reloc_line=0;
			
				reloc_slow_down=false;
				relocating=false;
				avoidance_aware=false;
			}
		}else{
			// When the side rays block a change, a force against the sideways velocity damps any
			// drift already started.
			if(relocating && !reloc_clear && Mathf.Abs(speed_sideways)>0.1f){
				float _counter=speed_sideways*500;
				rigidbody.AddForce(Vector3.left*_counter*time,ForceMode.Acceleration);
			}
		}
	}

	/// <summary>
	/// Any collision halts sensing and driving and switches to both lights blinking (mode 2).
	/// </summary>
	void OnCollisionEnter(Collision other) {
		emergency_stop=true;
		signal_current_mode=2;
	}

	void OnCollisionStay(Collision collisionInfo)
	{
		
		// Only contacts with an object tagged Player count, and the loop breaks at once, so each
		// call adds one step's time.
		foreach (ContactPoint contact in collisionInfo.contacts) {			
			if(collisionInfo.transform.tag=="Player"){
				crashed_contact_time+=Time.deltaTime;
				break;
			}
		}
	}

	/// <summary>
	/// Casts rays 2 long sideways toward reloc_dir from the car's edge. It returns false, and sets
	/// reloc_slow_down, on the first hit that is not the player. Cars longer than 6 use six rays
	/// spread ahead and behind; shorter cars use three, at the front, middle and rear, each
	/// reaching 2 past the car's end. Example: length 9 puts rays about 2.17, 4 and 6.5 ahead of
	/// and behind the centre.
	/// </summary>
	bool DetectRelocConditions(){
		bool detect_free=true;

		Vector3 detect_direction=Vector3.right*reloc_dir;

		Vector3[] detectors	=	new Vector3[6];
		float detect_numer=3;
		if(car_lenght>6){
			detect_numer=6;
			float _compensator=car_lenght/6;
			detectors[0]		=	new Vector3(transform.position.x+(car_wight/2)*reloc_dir,
			                                0.5f,
			                                transform.position.z+(_compensator*1)+0.6666667f);

			detectors[1]		=	new Vector3(transform.position.x+(car_wight/2)*reloc_dir,
			                                0.5f,
			                                transform.position.z+(_compensator*2)+1);

			detectors[2]		=	new Vector3(transform.position.x+(car_wight/2)*reloc_dir,
			                                0.5f,
			                                transform.position.z+(_compensator*3)+2);								

			detectors[3]		=	new Vector3(transform.position.x+(car_wight/2)*reloc_dir,
			                                0.5f,
			                                transform.position.z-(_compensator*1)-0.6666667f);
			
			detectors[4]		=	new Vector3(transform.position.x+(car_wight/2)*reloc_dir,
			                                0.5f,
			                                transform.position.z-(_compensator*2)-1);
			
			detectors[5]		=	new Vector3(transform.position.x+(car_wight/2)*reloc_dir,
			                                0.5f,
			                                transform.position.z-(_compensator*3)-2);	
		}else{
			detectors[0]		=	new Vector3(transform.position.x+(car_wight/2)*reloc_dir,
			                                0.5f,
			                                transform.position.z+((car_lenght/2)+2));
			
			detectors[1]		=	new Vector3(transform.position.x+(car_wight/2)*reloc_dir,
			                                0.5f,
			                                transform.position.z);
			
			detectors[2]		=	new Vector3(transform.position.x+(car_wight/2)*reloc_dir,
			                                0.5f,
			                                transform.position.z-((car_lenght/2)+2));
		}

		for(int d=0;d<detect_numer;d++){
			RaycastHit _hit;
			Physics.Raycast(detectors[d],detect_direction,out _hit,2);
			Debug.DrawRay(detectors[d],detect_direction*2,Color.blue);


			if(_hit.transform!=null){
				if(_hit.transform.tag!="Player"){
					detect_free=false;
					reloc_slow_down=true;
					break;
				}
			}
		}

		return(detect_free);
	}

	/// <summary>
	/// Only state 1 lights the brake light; Update sets 1 while braking, and 0 fades it out and hides it.
	/// </summary>
	void SignalStop(int state){
		// Reading renderer.material gives this renderer its own material copy, so each brake light
		// fades on its own.
		Color _col=signal_stopBack.renderer.material.color;

		if(state==1)
		{
			signal_stop=true;
			if(!signal_stopBack.activeSelf){
				signal_stopBack.SetActive(true);
			}

			if(_col.a!=1)
			{
				_col.a=Mathf.Lerp(_col.a,1,Time.deltaTime*signal_side_fade);
				signal_stopBack.renderer.material.color=_col;
			}
		}else{
			if(_col.a!=0)
			{
				_col.a=Mathf.Lerp(_col.a,0,Time.deltaTime*signal_side_fade);
				signal_stopBack.renderer.material.color=_col;
			}else{
				if(signal_stopBack.activeSelf){
					signal_stopBack.SetActive(false);
				}
				signal_stop=false;
			}
		}
	}
	
	/// <summary>
	/// Mode 0 fades the shared side material to zero, then hides both lights and clears
	/// signal_active. Mode 1 shows only the light on signal_side (1 is R, otherwise L) and blinks
	/// it. Mode 2 shows and blinks both lights.
	/// </summary>
	void SignalSideSwitch(int signal_mode,int signal_side)
	{
		if(signal_mode==0){
			Color _col=signal_side_matInstance.color;

			if(_col.a>0)
			{
				_col.a=Mathf.Lerp(_col.a,0,Time.deltaTime*signal_side_fade);
				signal_side_matInstance.color=_col;
			}else{
				signal_side_L.SetActive(false);
				signal_side_R.SetActive(false);

				signal_active=false;
			}
		}

		if(signal_mode==1){
			signal_active=true;

			if(signal_side==1){
				if(signal_side_L.activeSelf){
					signal_side_L.SetActive(false);
				}
				if(!signal_side_R.activeSelf){
					signal_side_R.SetActive(true);
				}
			}else{
				if(signal_side_R.activeSelf){
					signal_side_R.SetActive(false);
				}
				if(!signal_side_L.activeSelf){
					signal_side_L.SetActive(true);
				}
			}

			// Blinking: every half second the state flips, and alpha eases toward 1 or 0 at a rate
			// set by signal_side_fade.
			if(Time.time-signal_side_lastSwitch>0.5f){
				signal_side_lastSwitch=Time.time;
				signal_side_state=-signal_side_state;
			}

			Color _col=signal_side_matInstance.color;
			_col.a=Mathf.Lerp(_col.a,Mathf.Clamp01(signal_side_state),Time.deltaTime*signal_side_fade);
			signal_side_matInstance.color=_col;
		}

		if(signal_mode==2){
			signal_active=true;

			signal_side_L.SetActive(true);
			signal_side_R.SetActive(true);

			
			if(Time.time-signal_side_lastSwitch>0.5f){
				signal_side_lastSwitch=Time.time;
				signal_side_state=-signal_side_state;
			}
			
			Color _col=signal_side_matInstance.color;
			_col.a=Mathf.Lerp(_col.a,Mathf.Clamp01(signal_side_state),Time.deltaTime*signal_side_fade);
			signal_side_matInstance.color=_col;
		}
	}

	/// <summary>
	/// Maps value linearly from the range from1 to to1 onto from2 to to2, then clamps to the output
	/// range; from1 and to1 must differ. Example: Remap(7,10,3,3,6) gives about 4.29.
	/// </summary>
	public static float Remap (float value, float from1, float to1, float from2, float to2) {
		float _temp = (value - from1) / (to1 - from1) * (to2 - from2) + from2;
		
		_temp = Mathf.Clamp(_temp, from2, to2);

		return _temp;
	}

	/// <summary>
	/// Returns the angle between a and b in degrees, signed by the y component of their cross
	/// product.
	/// </summary>
	float SignedAngle(Vector3 a, Vector3 b) {
		float angle = Vector3.Angle(a, b);
		return angle* Mathf.Sign(Vector3.Cross(a, b).y);
	}
}
