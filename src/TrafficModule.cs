/*
 * Places prebuilt traffic patterns onto the road through RoadManager. When the nearest car is far
 * enough away, TryGenTraffic looks forward from the current pattern index for one not used in the
 * last 10 seconds. It places that pattern and picks a random index and extra gap for next time.
 * GenPattern turns each enabled box into a car request, with lane, position and speed taken from
 * the box and the player's speed.
 */
using UnityEngine;

public class TrafficModule : MonoBehaviour {

    public PlayManager  playManager;
    public RoadManager  road_manager;
    public GameObject   t_pattern_root;
    public TrafficPattern[]    t_pattern;
    private int         tmodule_next_id = 0;
    private float       min_gen_speed;
    private float       speed_base=14;
    
    public tCar[]       trafficPool;
    public Transform    trafficPoolRoot;
    
    public GameObject   traffic_root;
    
    /// <summary>
    /// Extra distance, drawn from 5 to 20 after each pattern, added both to the next trigger
    /// threshold and to every car position in the next pattern.
    /// </summary>
    private float       gen_next_offcet;
    
    void Start () {
        t_pattern = t_pattern_root.GetComponentsInChildren<TrafficPattern>();
    }
    
    public bool TryGenTraffic () {
        
        // Returns true whenever this distance test passes, even if every candidate pattern is
        // still in its 10-second cooldown and none is placed.
        if(road_manager.nearest_car > (t_pattern[tmodule_next_id].min_offcet_nearestCar+gen_next_offcet)){
            for (int i=0; i<10; i++) {
                if((tmodule_next_id+i)<t_pattern.Length){
                    if(Time.time-t_pattern[tmodule_next_id+i].last_time>10){
                        
                        t_pattern[tmodule_next_id+i].last_time = Time.time;
                        
                        
                        GenPattern(tmodule_next_id+i);
                        gen_next_offcet = Random.Range(5f,20f);
                        tmodule_next_id = Random.Range(0,t_pattern.Length);
                        break;
                    }
                }else{
                    // Running past the last pattern resets the base index to 0, so later steps of
                    // the same loop scan from the list's start.
                    tmodule_next_id=0;
                }
            }
            return true;
        }
        
        return false;
    }
    
    void GenPattern(int pattern_id){
        t_pattern[pattern_id].PatternNew();
        
        for (int i=0; i<t_pattern[pattern_id].t_box.Length; i++) {
            tBox tbox = t_pattern[pattern_id].t_box[i];
            
            if(tbox.enabled){
                int new_line = 0;
                // The lane is found from the box's x against each lane centre plus 1.75; an x left
                // of road_lines[0]+1.75 stays lane 0.
                if(tbox.transform.position.x>(road_manager.road_lines[0]+1.75f)){
                    new_line=1;
                }
                if(tbox.transform.position.x>(road_manager.road_lines[1]+1.75f)){
                    new_line=2;
                }
                if(tbox.transform.position.x>(road_manager.road_lines[2]+1.75f)){
                    new_line=3;
                }
                
                float     speed_halt = (Random.Range(0f,2f));
                
                if(tbox.reloc_halt){
                    speed_halt+=(Random.Range(0.6f,1.2f));
                }
                
                float     trg_position = tbox.transform.localPosition.z+Random.Range(0f,tbox.lenght_add)+gen_next_offcet;
                // Player z speed 35..70 maps to a clamped factor of 1..1.5; at 52.5 with speed_add
                // 4 the speed is 14+4*1.25 = 19.
                float     speed        = speed_base+(tbox.speed_add*Remap(playManager.palyer_car.rigidbody.velocity.z, 35,70 , 1f,1.5f, true));
                bool      gen_success  = road_manager.Car_to_Road(tbox.long_vechicle,new_line,trg_position,speed,tbox.reloc_line,speed_halt);
                
                // When a long vehicle cannot be placed, the same slot is retried as a regular car.
                if(!gen_success && tbox.long_vechicle){
                    gen_success = road_manager.Car_to_Road(false,new_line,trg_position,speed,tbox.reloc_line,speed_halt);
                }
            }
        }
    }
    
    /// <summary>
    /// Linear remap whose clamp to [from2,to2] applies only when calmp is true.
    /// </summary>
    public static float Remap (float value, float from1, float to1, float from2, float to2, bool calmp) {
        float res = (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        
        if(calmp){
            res = Mathf.Clamp(res,from2,to2);
        }
        return res;
    }
}
