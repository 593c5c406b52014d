/*
 * Spawns walls of traffic ahead of the player car as it drives. Update waits until the player has
 * moved a random interval past the last wall at enough speed, and no car from the current wall is
 * still near. GenTWall then destroys the old wall and picks two lane points a fixed distance
 * apart. It fills each lane with randomly spaced prefab cars, keeping the space around those
 * points clear so a lane-change path stays open. Two cubes mark the points.
 */
using UnityEngine;

public class TrafficGenerator : MonoBehaviour {
    public Transform    traffic_root;
    /// <summary>
    /// Cars of the current wall, in spawn order; GenTWall grows it when a wall needs more room.
    /// </summary>
    private GameObject[] tcars = new GameObject[20];
    public CarPlayer    car_player;
    public tCar[]       tCarPack1;
    
    public float[]      rLine_c = new float[4];
    
    public float        tWall_offcet;
    public float        tWall_h_min;
    public float        tWall_h_max;
    public float        tWall_int_min;
    public float        tWall_int_max;
    public float        tWall_genMinSeed = 40;
    
    public float        safeDist_min;
    public float        safeDist_max;
    
    public float        tcar_offcet_min;
    public float        tcar_offcet_max;
    
    private float       tWall_interval;
    private float       safeDist;
    private float       tWall_lastGen;
    
    /// <summary>
    /// Forward z distance between the two path points.
    /// </summary>
    public  float       dPoint_interval = 10; //min interval
    private GameObject  gPoint1;
    private GameObject  gPoint2;
    
    void Start(){
        tWall_lastGen           = car_player.gameObject.transform.localPosition.z;
        tWall_interval          = Random.Range(tWall_int_min  , tWall_int_max);
    }
    
    void Update(){
        
        // A new wall needs the player to have moved tWall_interval in local z since the last one,
        // while going faster than tWall_genMinSeed.
        if((car_player.gameObject.transform.localPosition.z - tWall_lastGen) > tWall_interval && (car_player.velocity_forward > tWall_genMinSeed)){
            
            //scan neihborhood
            bool free = true;
            for (int i=0; i<tcars.Length; i++) {
                if(!free){return;}
                
                if(tcars[i] != null){
                    // A car counts as near unless it is more than 10 units behind the player; the
                    // first near car ends this Update at the next loop step.
                    if((tcars[i].transform.localPosition.z-car_player.gameObject.transform.localPosition.z)>-10){
                        free=false;
                    }
                }
            }
            
            if(free){
                GenTWall();
            }
        }
    }
    void GenFlow(){
        
    }
    
    void GenTWall(){
        Debug.Log ("Generating...");
        // Every earlier wall object, including both marker cubes, is destroyed before a new wall
        // is built.
        for (int i=0; i<tcars.Length; i++) {
            Destroy(tcars[i]);
            tcars[i] = null;
        }
        Destroy(gPoint1);
        Destroy(gPoint2);
        int tcar_num = 0;
        
        tWall_interval          = Random.Range(tWall_int_min  , tWall_int_max);
        tWall_lastGen           = car_player.gameObject.transform.localPosition.z;
        
        // The wall spans from tWall_pos to tWall_heigh2 in local z, with a random length between
        // tWall_h_min and tWall_h_max.
        float tWall_pos         = car_player.gameObject.transform.localPosition.z+tWall_offcet;
        float tWall_height      = Random.Range(tWall_h_min, tWall_h_max);
        float tWall_heigh2      = tWall_pos+tWall_height;
        
        
        Vector2[] dPoint        = new Vector2[2];
        
        // The path's start and end lanes are picked independently and can be the same lane.
        int rLine_from          = Random.Range(0,rLine_c.Length);
        int rLine_to            = Random.Range(0,rLine_c.Length);
        
        // The start z is chosen so the end point stays inside the wall; for example a wall at 100
        // with length 60 gives a start in 100..150 and an end 10 further on.
        float dPoint_zpos_from  = Random.Range(tWall_pos,tWall_heigh2-dPoint_interval);
        float dPoint_zpos_to    = (dPoint_zpos_from+dPoint_interval);
        
        dPoint[0] = new Vector2(rLine_c[rLine_from],dPoint_zpos_from);
        dPoint[1] = new Vector2(rLine_c[rLine_to  ],dPoint_zpos_to);
        
        float[] zLinePos_min = new float[rLine_c.Length];
        float[] zLinePos_max = new float[rLine_c.Length];
        
        for (int road_lane=0; road_lane<rLine_c.Length; road_lane++) {
            if(rLine_from==road_lane){
                // In the start lane, cars begin only a random safe distance past the start point.
                zLinePos_min[road_lane] = dPoint_zpos_from + Random.Range(safeDist_min,safeDist_max);
            }else{
                zLinePos_min[road_lane] = tWall_pos;
            }
            
            // In the end lane and every lane strictly between the two, cars stop a safe distance
            // before the start point; for lanes 0 to 3, lanes 1, 2 and 3 are cut short.
            if((rLine_to==road_lane) || (road_lane>Mathf.Min(rLine_from,rLine_to) && road_lane < Mathf.Max(rLine_from,rLine_to))){
                zLinePos_max[road_lane] = dPoint_zpos_from - Random.Range(safeDist_min,safeDist_max);
            }else{
                zLinePos_max[road_lane] = tWall_heigh2;
            }
            
            //Flow
            float tcar_trg_pos = zLinePos_min[road_lane];
            
            bool tflow_max = false;
            
            // Adds a random gap, then a random prefab, until the next car's front would pass the
            // lane's upper limit; a lane whose limit sits below its start gets no cars.
            while(!tflow_max){
                float car_offcet = Random.Range(tcar_offcet_min,tcar_offcet_max);
                
                tcar_trg_pos += car_offcet;
                
                tCar tcar_pfb = tCarPack1[Random.Range(0,tCarPack1.Length)];
                if((tcar_trg_pos+tcar_pfb.car_lenght)<zLinePos_max[road_lane]){
                    
                    GameObject tcarObj = (GameObject) Instantiate(tcar_pfb.gameObject,Vector3.zero,Quaternion.identity);
                    
                    
                    tcarObj.transform.parent    = traffic_root;
                    tcarObj.transform.localPosition = new Vector3(rLine_c[road_lane], 0, (tcar_trg_pos+(tcar_pfb.car_lenght/2f)));
                    
                    // tcars doubles when a wall has more cars than it holds.
                    if(tcar_num==tcars.Length){System.Array.Resize(ref tcars, tcars.Length*2);}
                    tcars[tcar_num] = tcarObj;
                    tcar_num+=1;
                    
                    // Moves past this car's length, so the next gap is measured from its front.
                    tcar_trg_pos+=tcar_pfb.car_lenght;
                }else{
                    tflow_max = true;
                }
            }
        }
            
        //SafeDistancePoints
        gPoint1 = GameObject.CreatePrimitive(PrimitiveType.Cube);
        
        gPoint1.transform.parent = traffic_root;
        gPoint1.transform.localPosition = new Vector3(dPoint[0].x,0,dPoint[0].y);
        
        gPoint1.collider.enabled = false;
            
        
        
        gPoint2 = GameObject.CreatePrimitive(PrimitiveType.Cube);
        
        gPoint2.transform.parent = traffic_root;
        gPoint2.transform.localPosition = new Vector3(dPoint[1].x,0,dPoint[1].y);
        
        gPoint2.collider.enabled = false;
            
    }
} 
