/*
 * Decides when and where lane traffic is added by reading a grayscale flow texture along the
 * distance travelled. TryGenTraffic picks an open lane every stretch of distance, plus a second
 * held lane early in the run. It then calls FlowMapper for the other lanes. FlowMapper maps the
 * distance to a texture column and reads that lane's row. When the pixel is dark and the nearest
 * car is far enough, it asks RoadManager to place a car and sets the lane's next gap from player
 * speed and distance.
 */
using UnityEngine;

public class TrafficMap : MonoBehaviour {
    public PlayManager  playManager;
    public TrafficModule trafficModule;
    public RoadManager  roadManager;
    public CarPlayer    car_player;
    
    public Texture2D    flow_map;
    public float        flow_map_scale;
    
    /// <summary>
    /// Texture row read for each lane; rows 85 to 88 are set in Start.
    /// </summary>
    private int[]      map_y;
    private int        map_x;
    
    private float       flow_map_Start;
    private float       flow_map_End;
    
    public float        last_gen_z;
    
    private int         next_car_id = -1;
    private float       next_car_lenght;
    
    public float        tcar_offcet_min;
    public float        tcar_offcet_max;
    
    /// <summary>
    /// Per-lane minimum distance to the nearest car before the next spawn.
    /// </summary>
    private float[]     tcar_offcet_next;
    
    /// <summary>
    /// A second lane kept free early in the run; -1 means none.
    /// </summary>
    private int         openline_hold=-1;
    private float       openline_distance;
    private float       openline_nextLimit;
    private int         openline_id;
    
    private float       zone_shift;
    
    private int         reloc_car_passed;
    private int         reloc_car_limit;
    
    public  float       gen_speed = 40;
    public float        speed_scale=3.5f;
    
    private float       gen_intervals=1f;
    
    void Start () {
        SetFlowMap();
        
        tcar_offcet_next = new float[4];
        
        for (int i=0; i<4; i++) {
            tcar_offcet_next[i] = Random.Range(tcar_offcet_min,tcar_offcet_max);
        }
        
        map_y = new int[4];
        
        map_y[0] = 85;
        for (int i=1; i<4; i++) {
            map_y[i] = map_y[0]+i;
        }
        
        openline_distance   = playManager.stats_distance;
        openline_nextLimit  = Random.Range(60f,100f);
        // Range is exclusive at the top, so the open lane is 0 through road_lines.Length
        // inclusive.
        openline_id         = Random.Range(0,roadManager.road_lines.Length+1);
    }
    
    
    public void TryGenTraffic(){
        // Every 80 to 140 units of distance a new open lane is drawn; the first limit is 60 to
        // 100.
        if(playManager.stats_distance-openline_distance>openline_nextLimit){
            openline_distance   = playManager.stats_distance;
            openline_nextLimit  = Random.Range(80f,140f);
            openline_id         = Random.Range(0,roadManager.road_lines.Length+1);
            
            Debug.Log("openline_nextLimit "+openline_nextLimit);
        }
        
        
        if(playManager.stats_distance<120){
            //First time
            if(openline_hold==-1){
                openline_hold = openline_id+1;
                if(openline_hold>=roadManager.road_lines.Length){
                    openline_hold = 0;
                }
            }
        }else{
            openline_hold=-1;
        }
        
        for (int i=0; i<4; i++) {
            if(i!=openline_id && i!= openline_hold){
                FlowMapper(i);
            }
        }
    }
    void FlowMapper(int flow_id){
        // The column tracks progress through the current texture window; with start 0, scale 1000
        // and width 256, distance 500 gives column 128.
        map_x=Mathf.FloorToInt(Remap(playManager.stats_distance,flow_map_Start,flow_map_End,0,flow_map.width*1f));
        
        // Past the texture's end the window restarts at the current distance and the read uses
        // column 0.
        if(map_x>=flow_map.width){
            SetFlowMap();
        }
        
        float pixelColor = flow_map.GetPixel(map_x,map_y[flow_id]).grayscale;
        
        // A lane whose nearest car is more than 100 away is forced to count as dark, so it can
        // spawn.
        if(roadManager.DetectNearestTraffic(flow_id) >100){
            pixelColor = 0f;
        }
        
        if(pixelColor<0.5f && roadManager.DetectNearestTraffic(flow_id) > tcar_offcet_next[flow_id]){
            int reloc_line  = 0;
            
            
            float speed        = Random.Range(8f,13f);
            
            if(Random.Range(0f,100f)>70f){
                speed = 15f;
            }
            
            // Since reloc_car_limit starts at 0, the first spawn relocates; afterwards every 2nd
            // or 3rd spawn does, with a lane shift that keeps the target lane within 0..2.
            if(reloc_car_passed >= reloc_car_limit){
                reloc_line          = Random.Range(-flow_id,3-flow_id);
                reloc_car_limit     = Random.Range(2,4);
                speed               = 16f;
                reloc_car_passed    = 0;
            }else{
                reloc_car_passed++;
            }
            
            if(roadManager.Car_to_Road(true,flow_id,0,
                speed,
                reloc_line, Random.Range(0f,1f))){
                
                // Gap factor: player z speed maps 20..60 to 1..2, divided by distance mapped to
                // 0.3..1; at speed 40 and distance 250 that is 1.5/0.6 = 2.5.
                float next_gen_alpha = Mathf.Clamp(Remap(playManager.palyer_car.rigidbody.velocity.z,20,60,1,2),1,2);
                
                next_gen_alpha /= Mathf.Clamp(Remap(playManager.stats_distance,0,500,0.2f,1),0.3f,1f);
                
                Debug.Log (next_gen_alpha);
                
                tcar_offcet_next[flow_id] = Random.Range(tcar_offcet_min,tcar_offcet_max)*next_gen_alpha;
                // The gap factor and last_gen_z are updated only when Car_to_Road reports success.
                last_gen_z = playManager.stats_distance;
            }
        }
    }
    
    
    /// <summary>
    /// Starts a new texture window that begins at the current distance and spans flow_map_scale.
    /// </summary>
    void SetFlowMap(){
        flow_map_Start  = playManager.stats_distance;
        flow_map_End    = flow_map_Start+flow_map_scale;
        
        map_x           = 0;
    }
    
    public static float Remap (float value, float from1, float to1, float from2, float to2) {
        float res = (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        
        res = Mathf.Clamp(res,from2,to2);
        return res;
    }
} 
