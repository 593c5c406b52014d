/*
 * Keeps pooled traffic cars moving in four lanes inside a window around the camera. Update moves
 * the window with the camera's local z and runs FlowRoutine once per lane. FlowRoutine returns
 * cars that leave the window to the shared pool. When the spawn point, placed one gap past the
 * lane's lead car, falls inside the horizon, it calls GenFlow. GenFlow takes a random free car,
 * puts it at the horizon and stores a new gap.
 */
using UnityEngine;

public class TrafficFlow : MonoBehaviour {  
    
    
    /// <summary>
    /// State for one lane: a fixed set of car slots, the slot of the most recently spawned car, and
    /// the gap that must open past that car before the next spawn.
    /// </summary>
    public class TFlow{
        public tCar[]       flow = new tCar[10];
        public int          lead_id=0;
        public float        gen_distance=-9999;
    }
    private TFlow[] tFlow;
    
    public Transform    traffic_root;
    public CarPlayer    car_player;
    public float        min_speed=30;
    public Transform    trafficPoolRoot;
    public tCar[]       trafficPool;
    
    /// <summary>
    /// Local x position of each of the four lanes, indexed by lane.
    /// </summary>
    public float[]      rLine_c = new float[4];
    
    public float        horison_end_offcet = 100;
    public float        horison_begin_offcet = 20;
    public float        tcar_offcet_min;
    public float        tcar_offcet_max;
    
    private float       horison_end;
    private float       horison_begin;
    
    /// <summary>
    /// Slot count per lane; the loops only scan the first traffic_max-1 slots.
    /// </summary>
    private int         traffic_max = 10;
    private int         tcar_next_id = -1;
    
    
    
    private float tFlow1_OffcetDistance;
    private float tFlow1_nextDistance;
    
    private float pCar_speed;
    
    private Transform   pCam;
    
    
    void Start(){
        pCam = car_player.car_cam.transform;
        
        
        tFlow = new TFlow[4];
        
        // Each lane's first spawn threshold starts from a fixed z plus the horizon offset and a
        // random gap.
        for (int rroad_id=0; rroad_id<4; rroad_id++) {
            tFlow[rroad_id] = new TFlow();
            tFlow[rroad_id].gen_distance = -1323.949f + horison_end_offcet + Random.Range(tcar_offcet_min,tcar_offcet_max);
        }
        
        trafficPool = new tCar[trafficPoolRoot.childCount];
        
        // The pool is filled from the components under trafficPoolRoot, and every car is
        // deactivated until GenFlow takes it.
        trafficPool = trafficPoolRoot.GetComponentsInChildren<tCar>();
        
        foreach (var tCard in trafficPool) {
            tCard.gameObject.SetActive(false);
        }
    }
    
    void Update(){
        
        pCar_speed = car_player.velocity_forward;
        
        // The active window runs from horison_begin_offcet behind the camera to horison_end_offcet
        // ahead of it, in local z.
        horison_end     = pCam.localPosition.z + horison_end_offcet;
        horison_begin   = pCam.localPosition.z - horison_begin_offcet;
        
        FlowRoutine(0);
        FlowRoutine(1);
        FlowRoutine(2);
        FlowRoutine(3);
    }
    
    
    void FlowRoutine(int tfolow_id){
        float lead_pos=0;
        
        int current_id = tFlow[tfolow_id].lead_id;
        float gen_pos = tFlow[tfolow_id].gen_distance;
        
        //Pooling;
        if(tFlow[tfolow_id].flow[current_id] != null){
            lead_pos = tFlow[tfolow_id].flow[current_id].transform.localPosition.z;
            
            // With a lead car present, the spawn point is the lead's z plus the stored gap; with
            // none, the raw gen_distance is used.
            gen_pos = lead_pos+tFlow[tfolow_id].gen_distance;
            
            //Pool
            for (int i=0; i<traffic_max-1; i++) {
                tCar ctar = tFlow[tfolow_id].flow[i];
                
                if(ctar != null){
                    float ctar_pos = ctar.transform.localPosition.z;
                    
                    if(ctar_pos<horison_begin){
                        PoolCar(ctar);
                        tFlow[tfolow_id].flow[i] = null;
                    }else if(ctar_pos>(horison_end+tcar_offcet_max+30f)){
                        PoolCar(ctar);
                        tFlow[tfolow_id].flow[i] = null;
                    }
                }
            }
        }
        
        //Generate
        if(pCar_speed>min_speed && horison_end > gen_pos){
            GenFlow(tfolow_id);
        }
    }
    
    
    /// <summary>
    /// Makes up to one random draw per pool entry and stops at the first non-null one, so it can
    /// find no car even when some are free.
    /// </summary>
    void GenFlow(int tfolow_id){
        bool next = false;
        
        for (int i=0; i<trafficPool.Length; i++) {
            if(!next){
                tcar_next_id = Random.Range(0,trafficPool.Length);
                if(trafficPool[tcar_next_id] != null){
                    next = true;
                }
            }
        }
        if(next){
            bool tmax=false;
            
            //Looking for next position
            for (int i=0; i<traffic_max-1; i++) {
                if(tmax){break;}
                if(tFlow[tfolow_id].flow[i] == null){
                    tFlow[tfolow_id].lead_id=i;
                    tmax = true;
                }
            }
            
            if(!tmax){return;}
            
            GameObject tcar_obj = trafficPool[tcar_next_id].gameObject;
            
            // The car is centred half its length ahead of the horizon, so its rear sits on
            // horison_end.
            tcar_obj.transform.localPosition = new Vector3(rLine_c[tfolow_id],0,horison_end+(trafficPool[tcar_next_id].car_lenght/2f));
            tcar_obj.transform.rotation = Quaternion.identity;
            tcar_obj.gameObject.SetActive(true);
            
            tFlow[tfolow_id].flow[tFlow[tfolow_id].lead_id] = tcar_obj.GetComponent<tCar>();
            
            // Target speed is a third of the player's speed, kept in 10..30; for example a player
            // at 60 gives 20, and one at 15 gives 10.
            tFlow[tfolow_id].flow[tFlow[tfolow_id].lead_id].speed_forward_trg   = Mathf.Clamp(car_player.velocity_forward/3f,10,30);
            
            int gen_interval=Random.Range(2,5);
            
            for (int i=0; i<gen_interval; i++) {
                tFlow[tfolow_id].gen_distance = Random.Range(tcar_offcet_min,tcar_offcet_max)+(trafficPool[tcar_next_id].car_lenght/2f);
            }

            // A null entry marks the car as in use until PoolCar puts it back.
            trafficPool[tcar_next_id] = null;
        }
    }
    
    /// <summary>
    /// Deactivates the car and stores it in the first null pool slot; when no slot is null, it is
    /// only deactivated.
    /// </summary>
    void PoolCar(tCar _ctar){
        _ctar.gameObject.SetActive(false);
        
        bool tmax = false;
        for (int i=0; i<trafficPool.Length; i++) {
            if(tmax){
                return;
            }
            if(trafficPool[i] == null){
                tmax=true;
                trafficPool[i] = _ctar;
            }
        }
    }
} 
