using UnityEngine;

/// <summary>
/// Keeps an NGUI panel over a world object and fades its alpha toward alpha_trg.
/// </summary>
public class UI_FollowOnScreen : MonoBehaviour {

    public string   targrt_name = "stoplight_pos_L";
    public Transform target;
    
    private UIPanel panel;
    public  float   alpha_max = 1;
    public  float   alpha_trg = 0;
    public  float   fade_speed = 1;
    
    // Game world camera. Leave unassigned for UI-only elements.
    public Camera gameCamera;

    // UI camera. Leave unassigned if the script is attached to a UI element.
    public Camera uiCamera;

    private Transform mTrans;

    void Awake (){
        mTrans = transform;
        panel = this.transform.GetComponent<UIPanel>();  // the component I control the alpha of
    }

    void Start (){
        if(target == null){
            GameObject target_obj = GameObject.Find(targrt_name);
            if(target_obj != null)target = target_obj.transform;
        }
        
        if (target != null){
            if (gameCamera == null)gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
            if (uiCamera == null)uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }
    }

    void LateUpdate () {
        // The target is kept in 0..alpha_max every frame, so higher values are capped.
        alpha_trg = Mathf.Clamp(alpha_trg,0f,alpha_max);
        // Find position in world space
        Vector3 pos = gameCamera.WorldToViewportPoint(target.position);

        transform.position = uiCamera.ViewportToWorldPoint(pos);
        
        // Round position so to avoid jagging against pixels
        pos = mTrans.localPosition;
        pos.x = Mathf.FloorToInt(pos.x);
        pos.y = Mathf.FloorToInt(pos.y);
        pos.z = 0f;
        mTrans.localPosition = pos;
        
        panel.alpha = Mathf.MoveTowards(panel.alpha, alpha_trg, Time.deltaTime * fade_speed);
        
        // The object turns itself off at alpha 0; LateUpdate no longer runs then, so only outside
        // code can show it again.
        if(panel.alpha == 0){
            gameObject.SetActive(false);
        }else{
            gameObject.SetActive(true);
        }
    }
}
