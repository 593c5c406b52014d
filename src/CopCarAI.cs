/*
 * Drives a pursuing car at full throttle and steers it toward the player car, which Start finds
 * through the PlayManager on the "_System" object. When it collides with a "Player"-tagged object
 * it is marked wrecked and switches to handbrake with no throttle. Ready resets the name, damage
 * and flags so the same car can be put back on the road.
 */
using UnityEngine;

public class CopCarAI : MonoBehaviour {

    public RoadManager road_manager;

    public tCar_Damage carDamage;
    public CarControl ccontrol;

    Transform pCar;

    bool wrecked = false;
    public bool overtaked = false;


    public float car_lenght = 5;
    public float car_wight = 1.75f;

    


    // Use this for initialization
    void Start ()
    {
        pCar = GameObject.Find ("_System").GetComponent<PlayManager> ().palyer_car.transform;
	}

    // Update is called once per frame
    void Update()
    {
        Vector3 ppos = pCar.position;

        Vector3 tar = transform.InverseTransformPoint(new Vector3(ppos.x, transform.position.y, ppos.z));
        // The player's position is taken in this car's local space at its own height. Distance is
        // clamped to 30..60, so steering is lateral offset over that distance times 6; e.g. x = 5
        // at distance 20 gives 5 / 30 * 6 = 1, and the result is not clamped before use.
        float steer_target = Mathf.Clamp(tar.magnitude, 30, 60);
        float steer_dir = tar.x / steer_target * 6;
        if (!wrecked)
        {
            ccontrol.motorInput = 1.0f;
            ccontrol.steerInput = steer_dir;
            ccontrol.handbrakeInput = 0;
        }
        else
        {
            ccontrol.motorInput = 0.0f;
            ccontrol.handbrakeInput = 1;
        }
    }

    public void Ready()
    {
        // Integer Random.Range excludes the upper bound, so the name is a number from 1000 to
        // 9998.
        transform.name = UnityEngine.Random.Range(1000, 9999).ToString();
        carDamage.Restore();
        overtaked = false;
        wrecked = false;
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.transform.tag == "Player")
        {
            wrecked = true;
        }
    }

    float SignedAngle(Vector3 a, Vector3 b)
    {
        float angle = Vector3.Angle(a, b);
        return angle * Mathf.Sign(Vector3.Cross(a, b).y);
    }
}
