using UnityEngine;

/// <summary>
/// Places a label over a target, then either floats it up and fades it out, or keeps it pinned to
/// the target.
/// </summary>
public class UI_SpawnAtPos : MonoBehaviour {

    public string   text;
    public string   targrt_name = "stoplight_pos_L";
    public bool     follow = false;
    public Transform target;
    public UILabel  lable;
    
    public float    move_speed = 0.3f;
    public float    fade_speed = 1f;
    
    // Game world camera. Leave unassigned for UI-only elements.
    public Camera gameCamera;

    // UI camera. Leave unassigned if the script is attached to a UI element.
    public Camera uiCamera;

    private Transform mTrans;

    void Awake (){
        mTrans = transform;
    }

    void Start () {
        // Cameras are looked up only with a target; without target and cameras the position code
        // throws.
        if(target != null){
            if (gameCamera == null)gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
            if (uiCamera == null)uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }
        
        
        
        // Find position in world space
        Vector3 pos = gameCamera.WorldToViewportPoint(target.position);

        transform.position = uiCamera.ViewportToWorldPoint(pos);
        
        // Round position so to avoid jagging against pixels
        pos = mTrans.localPosition;
        pos.x = Mathf.FloorToInt(pos.x);
        pos.y = Mathf.FloorToInt(pos.y);
        pos.z = 0f;
        mTrans.localPosition = pos;
        
        lable.text = text;
    }

    void LateUpdate () {
        
        if(!follow){
            transform.Translate(Vector3.up*move_speed*Time.deltaTime);
            
            // Starting from 1, a fade_speed of 1 destroys the label after about one second.
            lable.alpha-=Time.deltaTime*fade_speed;
            
            if(lable.alpha<=0){
                Destroy(this.gameObject);
            }
        }else{
            // Find position in world space
            Vector3 pos = gameCamera.WorldToViewportPoint(target.position);

            transform.position = uiCamera.ViewportToWorldPoint(pos);
            
            // Round position so to avoid jagging against pixels
            pos = mTrans.localPosition;
            pos.x = Mathf.FloorToInt(pos.x);
            pos.y = Mathf.FloorToInt(pos.y);
            pos.z = 0f;
            mTrans.localPosition = pos;
            
            lable.text = text;
        }
        
        
    }
}
