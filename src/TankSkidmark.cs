/*
 * Drives skidmark placement and skid sound volume for the player car each frame. Braking and high
 * sideways speed are timed into short windows that pick a target intensity. That target is scaled
 * by forward speed and eased into skid_alpha. The result sets the audio volume, and above a
 * threshold it lays two marks through the shared Skidmarks component. Each mark chain's index is
 * stored and passed back on the next call.
 */
using UnityEngine;

public class TankSkidmark : MonoBehaviour {

    public  CarPlayer   car_control;
            /// <summary>
            /// Found in Start from the scene object named "Skidmarks", which must exist or Start
            /// fails.
            /// </summary>
            Skidmarks   m_skidmarks;
    public  Vector3     skid_offcet;
    public  Transform[] skid_pos = new Transform[2];
    public  float       distance_driven = 0;
    /// <summary>
    /// Per-wheel index returned by AddSkidMark and fed back on the next call so consecutive marks
    /// can be joined.
    /// </summary>
    private int[]       skid_num = new int[2];
    
    public  float   max_angle   = 15;
    public  float   min_distance = 1;
    private float   skid_alpha  =0;
    
    private Vector3[]   last_distance = new Vector3[2];
    
    public AudioSource  fx_sound_skid;
    
    private float sideways_skid_time=0;
    private float forward_skid_time=0;
    
    /// <summary>
    /// Both skid_pos transforms and fx_sound_skid must be assigned, since Start reads them without
    /// checks.
    /// </summary>
    void Start(){
        fx_sound_skid.Play();
        skid_num[0] = 0;
        skid_num[1] = 0;
        
        GameObject smarks_obj = GameObject.Find("Skidmarks");
        m_skidmarks = smarks_obj.GetComponent<Skidmarks>();
        
        last_distance[0] = skid_pos[0].position;
        last_distance[1] = skid_pos[1].position;
    }
    
    void Update(){
        SkidUpd();
        fx_sound_skid.volume = skid_alpha;
    }
    
    private void SkidUpd(){
        float velocityForwardMax = 20;
        float velocityForwardMin = 10;
        float velocityForwardPlayMax = 30;
        float velocityForwardPlayMin = 25;
        
        // Fades marks in between forward speed 10 and 20; for example 15 gives 0.5, and 10 or
        // below gives 0.
        float alpha_velocity = Remap(car_control.velocity_forward,velocityForwardMin,velocityForwardMax  ,0,1);
        float alpha_forward  = Remap(car_control.velocity_forward,velocityForwardPlayMin,velocityForwardPlayMax,0,1);
        
        // The input range runs downward, so faster cars get a shorter delay: speed 40 gives
        // (40-60)/(25-60)*0.2+0.1, about 0.21, clamped to 0.1..0.3.
        float slide_time_break = Remap(car_control.velocity_forward,60,25  ,0.1f,0.3f);
        
        float next_skid_alpha=0;
        
        //Break skid
        if(car_control.forward_value >= 0){
            forward_skid_time=0;
            
            // Uses the world-space x velocity as the sideways slide measure; at 6 or below the
            // slide timer resets.
            if(Mathf.Abs(rigidbody.velocity.x) > 6f){
                // A sideways skid only shows for a 0.4 second window that starts after the
                // speed-dependent delay.
                if(sideways_skid_time>slide_time_break && sideways_skid_time < 0.4f+slide_time_break){
                    next_skid_alpha = 0.6f*alpha_forward;
                }
                
                sideways_skid_time+= Time.deltaTime;
            }else{
                sideways_skid_time=0;
            }
            
        }else{
            // A negative forward_value counts as braking; marks show only between 0.2 and 0.6
            // seconds of continuous braking.
            forward_skid_time+= Time.deltaTime;
            
            if(forward_skid_time>0.2f && forward_skid_time < 0.6f){
                next_skid_alpha = 1f;
            }
        }
        
        //Smoothly change to the next skid level
        skid_alpha = Mathf.Lerp(skid_alpha,next_skid_alpha*alpha_velocity, Time.deltaTime*10);
        
        // Below 0.1 no marks are added, so the eased alpha has to climb past this before marks
        // appear.
        if(skid_alpha>0.1f){ 
            Vector3 pos_t0 = skid_pos[0].position;
            Vector3 pos_t1 = skid_pos[1].position;
            
            pos_t0.y=0;
            pos_t1.y=0;
            
            last_distance[0]=pos_t0;
            last_distance[0]=pos_t1;
                
            skid_num[0] = m_skidmarks.AddSkidMark(pos_t0, Vector3.up, skid_alpha, 0.5f, skid_num[0]);
            skid_num[1] = m_skidmarks.AddSkidMark(pos_t1, Vector3.up, skid_alpha, 0.5f, skid_num[1]);
        }
    }
    
    
    /// <summary>
    /// Linear map from [from1,to1] to [from2,to2], clamped to the output range; for example
    /// Remap(15,10,20,0,1) returns 0.5.
    /// </summary>
    public static float Remap (float value, float from1, float to1, float from2, float to2) {
        float res = (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        
        res = Mathf.Clamp(res,from2,to2);
        return res;
    }
}
