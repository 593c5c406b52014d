using UnityEngine;

public class CarPlayer : MonoBehaviour {
    //CAR
    public CarControl carControl;
    public PlayManager playManager;
    public WheelCollider[] wh_collider = new WheelCollider[4];
    public Transform comPos;
    public Transform body_mesh1;
    public Transform body_mesh2;
    public Transform hood_mesh;
    public Transform windshield_mesh;
    public Transform body_root;
    public Transform wheels_root;
    public Transform hood_wreckedpos;
    public float damage_velox;
    public GameObject fx_stoplightProjector;
    public GameObject fx_engineExplosion;
    public GameObject fx_engineSmokeFatal;
    public ParticleEmitter fx_engineSmoke_stage1;
    public ParticleEmitter fx_engineSmoke_stage2;
    public GameObject fx_fatalCollision;
    public Transform com_top;
    public Transform hood_pos;

    public Transform audio_listener;
    
    public GameObject[] Wheels_Lp; 
    public GameObject[] Wheels_Hp;

    public GameObject audio_root;

    public GameObject fx_particles_root;

    private int damage_stage = 0;

    //tricks
    public Transform hud_trg_hud_bonus_L;
    public Transform hud_trg_hud_bonus_R;
    public Transform hud_trg_hud_bonus_Center;

    public AudioSource track_danger;
    public AudioSource track_music;

    public bool wrecked = false;
    public float wrecked_time = 0;

    public bool in_air = false;

    public float car_lenght;
    public float car_wight;

    public bool nos_activated = false;
    public float nos_deactive_time = 0;

    public float nos_amount = 0; //0-1f

    public tCar_Damage carDamage;
    public CarCamera car_cam;
    public CarControl ccontrol;

    public GameObject stoplight_gobo;


    public float forward_value;
    public float velocity_forward;
    private float sideways_value;

    private float steer_dumped = 0;
    public float border_offcet = 1.5f;

    public float initial_speed = 25f;

    public float nos_hold_time = 0.5f;
    public float nos_consumption = 0.5f;

    public ParticleEmitter[] fx_nos_trail = new ParticleEmitter[2];

    private float dolly_x_offset = 10;

    public AudioSource fx_sound_skratch;
    public AudioSource overtake_soundFx;
    public float overtake_min_distance;
    public float overtake_max_distance;
    public float overtake_mindSpeed = 10;
    public float overtake_maxdSpeed = 20;
    public float overtake_minForce = 0.3f;
    public float overtake_maxForce = 1f;

    string overtake_lastCarName = string.Empty;

    public AudioSource fx_sound_NoS;

    public float velox_last_nonWecked;

    bool impulse_added = false;

    float motor_normal;
    float motor_NOS;
    float perf_brakes;
    float perf_suspension;

    public int wheels_on_dyrty;

    Vector3 veloyty_last = Vector3.zero;

    void Awake()
    {
        if (SessionManager.instance == null)
        {
            Vector3 pos = comPos.transform.localPosition;
            pos.y = 0.4f;
            comPos.transform.localPosition = pos;
            motor_normal = 7;
            motor_NOS = 9;
            perf_brakes = 0;
        }
        else
        {
            Vector3 pos = comPos.transform.localPosition;
            pos.y = SessionManager.instance.GetPerformance(SessionManager.CarPerformance.com, false);
            comPos.transform.localPosition = pos;

            motor_normal = SessionManager.instance.GetPerformance(SessionManager.CarPerformance.engine, false);
            motor_NOS = motor_normal * 1.3f;
          
            perf_brakes = SessionManager.instance.GetPerformance(SessionManager.CarPerformance.brakes, false);
            perf_suspension = SessionManager.instance.GetPerformance(SessionManager.CarPerformance.suspension, false);

            Debug.Log("perf_suspension " + perf_suspension);
            carControl.SidewaysWheelFriction.grip = 1000 * perf_suspension;
            carControl.SidewaysWheelFriction.drift = 450 * perf_suspension;

            if (hood_mesh != null)
            {
                hood_mesh.renderer.material = SessionManager.instance.CarGetMaterial(0);
            }
            if (body_mesh1 != null)
            {
                body_mesh1.renderer.material = SessionManager.instance.CarGetMaterial(0);

            }
            if (body_mesh2 != null)
            {
                body_mesh2.renderer.material = SessionManager.instance.CarGetMaterial(1);

            }

            Material trans = new Material(SessionManager.instance.CarGetMaterial(2));
            Color tr = trans.color;
            tr.a = 1;
            trans.color = tr;
            windshield_mesh.renderer.material = trans;
        }
        
       
        
    }


    // Use this for initialization
	void Start () {
        NosFill(1);

        rigidbody.velocity = Vector3.forward * initial_speed;
        veloyty_last = rigidbody.velocity;
	}
	
	// Update is called once per frame
	void Update () {

        in_air = true;
        wheels_on_dyrty = 0;
        foreach (WheelCollider wheel in wh_collider)
        {
            WheelHit whit;
            if (wheel.GetGroundHit(out whit))
            {
                if (whit.collider.tag == "road_plane_dirty")
                {
                    wheels_on_dyrty++;
                }
                in_air = false;
            }
        }

        if(wrecked)
        {
            wrecked_time += Time.deltaTime;
        }

        if(triggerFade_active)
        {
            float dist = Mathf.Abs(triggerFade.transform.position.z - transform.position.z - triggerFade_offset);

            float lerp = Remap(dist, 0, playManager.global_color_fadeDistance, 0, 1, true);

            Color l = Color.Lerp(playManager.global_color_preset[triggerFade_color1], playManager.global_color_preset[triggerFade_color2], lerp);

            playManager.global_SUN.color = l;

            if(lerp == 1)
            {
                triggerFade_active = false;
            }
        }
	}


    void FixedUpdate()
    {
        float time = Time.fixedDeltaTime;
        velocity_forward = Vector3.Dot(rigidbody.velocity, transform.forward);
        

        Vector3 ai = (rigidbody.velocity - veloyty_last) / Time.fixedDeltaTime;

        if (ai.magnitude > 700)
        {
            OnWrecked(true);
        }

        if(!wrecked)
        {
            velox_last_nonWecked = rigidbody.velocity.z;
            forward_value = (0);


            sideways_value = Mathf.Clamp (Input.acceleration.x*3,-1,1);
            if (playManager.button_accel.is_pressed || playManager.button_nos.is_pressed)
            {
                 forward_value = 1;
            }
            if (playManager.button_brake.is_pressed)
            {
                forward_value = -1;
            }



            float steer_target = -sideways_value * 20;
            float Y_angle = SignedAngle(transform.forward, Vector3.forward);
            float sign = Mathf.Sign (steer_target - Y_angle);
            float dumper = Mathf.Abs (steer_target - Y_angle);
            float str = Mathf.Clamp (Mathf.Pow (dumper / 10, 2) * sign, -1, 1);

            
            float motor_final = motor_normal;
            if (playManager.button_nos.is_pressed)
            {
                nos_deactive_time = 0;
                if (!nos_activated && nos_amount > 0.2f)
                {
                    fx_sound_NoS.Play();
                    nos_activated = true;
                }
                if (nos_activated)
                {
                    motor_final = motor_NOS;
                   
                }
                else
                {
                    motor_final = motor_normal;
                }
                
            }
            else
            {
                
                nos_deactive_time += time;
                if (forward_value < 0)
                {
                    motor_final = motor_brake;
                }
                if(nos_deactive_time > nos_hold_time) nos_activated = false;
            }
            if(nos_activated)
            {
                nos_amount -= nos_consumption * Time.deltaTime;
                if(nos_amount < 0)
                {
                    nos_activated = false;
                }
            }
            if (forward_value > 0 && !border_collision)
            {
                if (rigidbody.velocity.z < 40)
                {
                    if (rigidbody.velocity.z - veloyty_last.z < 1 * time)
                    {
                        motor_final += 3;
                    }
                }
            }

            
            ccontrol.motorPerformancePeak = motor_final;
            

            if (!playManager.intro_mode)
            {
                ccontrol.motorInput = Mathf.Clamp01(forward_value);
                ccontrol.brakeInput = Mathf.Clamp01(-forward_value);

                ccontrol.steerInput = -str;
            }


            if (forward_value < 0)
            {
                if (rigidbody.velocity.z > 1)
                {
                    rigidbody.AddForce(-transform.forward * perf_brakes, ForceMode.Acceleration);
                }
            }

            if(Mathf.Abs(transform.position.x) > border_offcet + 0.5f)
            {
                car_cam.offset_x = dolly_x_offset * Mathf.Sign (transform.position.x);
            }
            else
            {
                car_cam.offset_x = 0;
            }

            if(in_air)
            {
                rigidbody.angularDrag = 3;
                if(transform.localEulerAngles.z < 30 || transform.localEulerAngles.z > 330)
                {
                    if(transform.localEulerAngles.x < 30 || transform.localEulerAngles.x > 330)
                    {
                        
                        float y_annglular_v = Y_angle * 20000;
                        rigidbody.AddRelativeTorque (new Vector3 (0, y_annglular_v * time, 0));
                    }
                }
                if (com_top.position.y > 3)
                {
                    float force_k = Remap(rigidbody.velocity.y, 0, 5, 0, 3, true);
                    rigidbody.AddForce(-transform.up * 20 * force_k, ForceMode.Acceleration);
                }
            }
            else
            {
                rigidbody.angularDrag = 0.5f;
            }
            
        }
        else
        {
            ccontrol.motorInput = 0;
            ccontrol.handbrakeInput = 1; 
            ccontrol.steerInput = 0;
        }

        if (playManager.intro_mode)
        {
            rigidbody.velocity = Vector3.forward * initial_speed;
        }

        veloyty_last = rigidbody.velocity;
    }

    float motor_brake = 6;

    public void SwichWheelsMesh(bool hipoly)
    {
        for (int i = 0; i < Wheels_Hp.Length;i++ )
        {
            Wheels_Lp[i].SetActive(!hipoly);
            Wheels_Hp[i].SetActive(hipoly);

        }
    }

    public void NosFill(float amount)
    {
        nos_amount = nos_amount + amount;
        nos_amount = Mathf.Clamp(nos_amount, 0f, 1f);
    }

    float SignedAngle(Vector3 a, Vector3 b)
    {
        float angle = Vector3.Angle(a, b);
        return angle * Mathf.Sign(Vector3.Cross(a, b).y);
    }

    bool border_collision = false;
    void OnCollisionStay(Collision collisionInfo)
    {
        foreach (ContactPoint contact in collisionInfo.contacts)
        {
            if(collisionInfo.transform.tag == "road_border")
            {
                if (rigidbody.velocity.z > 1)
                {
                    FxVibration(false);

                    fx_sound_skratch.pitch = 1 + rigidbody.velocity.z / 80;
                    
                    if (fx_sound_skratch.volume != 1)
                        fx_sound_skratch.volume = 1;
                }
                else
                {
                    if (fx_sound_skratch.volume != 0)
                        fx_sound_skratch.volume = 0;
                }
                border_collision = true;
                
            }
        }
    }

    void OnCollisionExit(Collision collisionInfo)
    {
        if (collisionInfo.transform.tag == "road_border")
        {
            if (fx_sound_skratch.volume != 0)
                fx_sound_skratch.volume = 0;
            border_collision = false;
        }
    }



    float fx_vibration_last = 0;
    float fx_vibration_interval = 0.1f;

    bool triggerFade_active = false;
    float triggerFade_offset;
    int triggerFade_color1;
    int triggerFade_color2;

    Transform triggerFade;

    void OnTriggerEnter(Collider other)
    {

        if (wrecked) return;

        if (other.tag == "trigger_fadetop")
        {
            playManager.gfxManager.OnFadetop(other.GetComponent<Fadetop>().target_color);
        }

        if (other.tag == "trigger_fade")
        {
            if(triggerFade_active)
            {
                return;
            }
            TriggerFade tr = other.GetComponent<TriggerFade>();
            if (!tr.direction_out)
            {
                triggerFade_color1 = 0;
                triggerFade_color2 = tr.color_preset;
            }
            else
            {
                triggerFade_color1 = tr.color_preset;
                triggerFade_color2 = 0;
            }

            triggerFade_active = true;
            triggerFade = other.transform;
            triggerFade_offset = other.transform.position.z - transform.position.z;

        }

        if (other.tag == "trigger_campath")
        {
            dolly_x_offset = other.transform.position.x;
        }

        if(other.tag == "trigget_copcar")
        {
            CopCarAI cop = other.transform.parent.GetComponent<CopCarAI>();
            if(!cop.overtaked)
            {
                cop.overtaked = true;

                int dir = 1;
                if (transform.position.x > other.transform.position.x)
                {
                    dir = -1;
                }

                playManager.OnOvertake(999, dir, other.transform.parent.tag);
            }

           

        }

        if (other.tag == "trigget_overtake")
        {
            tCar tcar = other.transform.parent.GetComponent<tCar>();
            if (!tcar.overtaked)
            {
                
                tcar.OnOvertaked();
                float car_wight = tcar.car_wight;

                float dist = other.transform.parent.localPosition.x - transform.localPosition.x;
                float dist_abs;

                int dir = 1;
                if(transform.position.x > other.transform.position.x)
                {
                    dir = -1;
                }

                Vector3 player = new Vector3(Mathf.Abs(transform.position.x - (this.car_wight / 2 * -dir)), 2, transform.position.z);
                Vector3 trafic = new Vector3(Mathf.Abs(other.transform.position.x - (car_wight / 2 * dir)), 2, transform.position.z);

                dist_abs = Vector3.Distance(player, trafic);
                if (dist_abs < 0) dist_abs = 0;

                float dspeed_k = Remap(Mathf.Abs(rigidbody.velocity.z - other.transform.parent.rigidbody.velocity.z), overtake_mindSpeed, overtake_maxdSpeed, 0, 1, true);
                float posdistance_k = Remap(dist_abs, overtake_max_distance, overtake_min_distance, 0, 1, true);
                posdistance_k = 0.5f + posdistance_k / 2;

                if(Mathf.Abs(rigidbody.velocity.z - other.transform.parent.rigidbody.velocity.z) < overtake_mindSpeed)
                {
                    dspeed_k = 0;
                }

                float velox_delta = Mathf.Abs(rigidbody.velocity.z - other.transform.parent.rigidbody.velocity.z);

                overtake_soundFx.volume = Remap(velox_delta, overtake_mindSpeed, overtake_maxdSpeed, 0, 0.5f, true);
                overtake_soundFx.Play();

                playManager.OnOvertake(velox_delta, dir, other.transform.parent.tag);
            }



        }


    }

    void OnCollisionEnter(Collision other)
    {
        if (other.contacts.Length < 1) return;

        float h = transform.position.y;
        if (other.transform.tag != "road_border" || h>1)
        {
            Vector3 ai = (rigidbody.velocity - veloyty_last) / Time.fixedDeltaTime;
            Vector3 point = transform.InverseTransformPoint(other.contacts[0].point);

            if (point.z > 0.85f || other.transform.tag == "road_plane")
            {
                if (ai.magnitude > 100)
                {
                    damage_velox += ai.magnitude;
                }
            }
            
            if(ai.magnitude > 700)
            {
                OnWrecked(true);
            }

            if(damage_velox > 300 && damage_stage < 1)
            {
                damage_stage = 1;
                fx_engineSmoke_stage1.emit = true;
            }

            if(damage_velox > 700 && damage_stage < 2)
            {
                damage_stage = 2;
                fx_engineSmoke_stage1.emit = false;
                fx_engineSmoke_stage2.emit = true;
            }

            if (damage_velox > 1000)
            {
                OnWrecked(false);
            }


        }

        if (other.transform.tag == "car")
        {
            tCar tcar = other.transform.GetComponent<tCar>();

            if(tcar != null && !tcar.wrecked_by_player)
            {
                playManager.OnTrafficCarWrecked();
                tcar.wrecked_by_player = true;
            }
        }
    }


    void OnWrecked(bool explode_fx)
    {
        if (wrecked) return;

        if(explode_fx)
        {
            car_cam.CameraDetach(true);
            carDamage.DeformHood(hood_pos.position, -hood_pos.up * 10);
            hood_mesh.transform.localPosition = hood_wreckedpos.transform.localPosition;
            hood_mesh.transform.localEulerAngles = hood_wreckedpos.transform.localEulerAngles;
            if (fx_engineSmoke_stage1 != null)
            {
                fx_engineSmoke_stage1.emit = false;
            }
            if (fx_engineSmoke_stage2 != null)
            {
                fx_engineSmoke_stage2.emit = false;
            }
            fx_engineExplosion.SetActive(true);
            fx_engineSmokeFatal.SetActive(true);

        }
        else
        {
            if (fx_engineSmoke_stage1 != null)
            {
                fx_engineSmoke_stage1.emit = false;
            }
            if (fx_engineSmoke_stage2 != null)
            {
                fx_engineSmoke_stage2.emit = true;
            }
           

            car_cam.CameraDetach(false);
        }

        fx_fatalCollision.SetActive(true);

        wrecked = true;
    }

    public void OnBusted()
    {
        if (wrecked) return;
        car_cam.CameraDetach(false);
        wrecked = true;
    }

    public void Repair()
    {
        damage_velox = 0;
        damage_stage = 0;
        fx_engineSmoke_stage1.emit = false;
        fx_engineSmoke_stage2.emit = false;
    }

    public void FxVibration(bool cam_fx)
    {
        if (Time.time - fx_vibration_last > fx_vibration_interval)
        {
            if(cam_fx) car_cam.Shake();
            fx_vibration_last = Time.time;
            #if UNITY_EDITOR
            #else
            if (TouchSense.instance != null)
            TouchSense.instance.playBuiltinEffect(95);
            #endif
        }
    }

    public static float Remap(float value, float from1, float to1, float from2, float to2, bool calmp)
    {
        float result = (value - from1) / (to1 - from1) * (to2 - from2) + from2;

        if (calmp)
        {
            result = Mathf.Clamp(result, from2, to2);
        }

        return result;
    }
}
