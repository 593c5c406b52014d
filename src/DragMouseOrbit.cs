/*
 * Orbits cam_dummy around target at a given distance, with yaw and pitch driven by a one-finger
 * drag and distance by a two-finger pinch. During a drag, touch_pos follows the finger and
 * tracer_pos eases toward it. The gap between them feeds angular velocities that are added to the
 * yaw and pitch and then decay, so the camera keeps gliding after release. Pinch moves
 * distance_target, and distance eases toward it. CamHome places the dummy directly and resyncs the
 * stored angles to that pose.
 */
using UnityEngine;

/// <summary>
/// Control cam orbital 
/// </summary>
[AddComponentMenu("Camera/Drag Mouse Orbit")]
public class DragMouseOrbit : MonoBehaviour {

    public bool reverse = false;

    public float anim_speed = 1;

    //Drag cam
    public float distance = 5.0f;
    public float speed_axis = 1.0f;

    float xSpeed = 120.0f;
    float ySpeed = 120.0f;
    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;
    public float xMinLimit = -80;
    public float xMaxLimit = 80;
    public float distanceMin = 0.5f;
    public float distanceMax = 15f;

    public float pinchSpeed = 1.0f;

    public Transform target;

    public float distance_target = 0.0f;

    public float smoothTime = 2f;

    public Transform cam_dummy;

    Vector2 prevDist = new Vector2(0, 0);
    Vector2 curDist = new Vector2(0, 0);

    Vector2 tracer_pos = Vector2.zero;
    Vector2 touch_pos = Vector2.zero;

    public Vector3 home_pos;

    Vector3 anim_target_pos;
    Quaternion anim_target_rot;

    private float touchDelta = 0.0f;
    private float speedTouch0 = 0.0f;
    private float speedTouch1 = 0.0f;

    public bool drag_enabled = true;

    private float rotationYAxis = 0.0f;
    private float rotationXAxis = 0.0f;

    private float velocityX = 0.0f;
    private float velocityY = 0.0f;

    public float speed = 0.1f;

    public float minPinchSpeed = 5.0f;

    public float varianceInDistances = 5.0f;

    private Vector2 tracer_distance = new Vector2(0, 0);

    int touch_id;

    void Start()
    {
        // Both axis speeds come from speed_axis here, replacing their 120 defaults.
        distance_initial = distance;
        ySpeed = speed_axis;
        xSpeed = ySpeed;

        distance_target = distance;
        Vector3 start_rotate = cam_dummy.transform.eulerAngles;


        // Starting angles are read from the dummy so the first FixedUpdate does not snap the
        // camera to zero yaw and pitch.
        rotationYAxis = start_rotate.y;
        rotationXAxis = start_rotate.x;
    }

    float lastDist = 0;
    bool animation = false;
    float distance_initial = 0;

    void FixedUpdate()
    {
        
        if (target && !animation)
        {


            if (Input.touchCount == 1 && drag_enabled)
            {

                // track a single touch as a direction control.
                Touch touch = Input.GetTouch(0);


                // touch_pos follows only the finger id recorded at Began, and touch_id starts at
                // 0.
                if (touch.fingerId == touch_id)
                {
                    touch_pos = touch.position;
                }

                // Snapping the tracer to touch_pos zeroes the lag, so a new touch does not fling
                // the camera from where the previous drag ended.
                if (touch.phase == TouchPhase.Began)
                {
                    tracer_pos = touch_pos;

                    touch_id = touch.fingerId;
                }


            }

            //Detect pinch
            if (Input.touchCount == 2)
            {
                // The previous finger spacing is rebuilt by subtracting each touch's
                // deltaPosition. Fingers moving together give a positive delta and push the camera
                // out; e.g. 300 px to 200 px with speed 0.1 adds 10, which is then clamped to
                // distanceMin..distanceMax.
                if (Input.GetTouch(0).phase == TouchPhase.Moved &&
                Input.GetTouch(1).phase == TouchPhase.Moved && drag_enabled)
                {
                    //get current distance between touches
                    curDist = Input.GetTouch(0).position -
                    Input.GetTouch(1).position;

                    //get previous distance between touches
                    prevDist = (Input.GetTouch(0).position -
                    Input.GetTouch(0).deltaPosition) -
                    (Input.GetTouch(1).position -
                    Input.GetTouch(1).deltaPosition);

                    //get offset value
                    touchDelta =
                    prevDist.magnitude - curDist.magnitude;

                    distance_target = distance_target + touchDelta * speed;


                    distance_target = Mathf.Clamp(distance_target, distanceMin, distanceMax);


                }

            }

            // Exponential easing: with a 0.02 s step, 10% of the remaining gap closes each physics
            // step.
            distance = Mathf.Lerp(distance, distance_target, Time.fixedDeltaTime * 5);

            tracer_pos = Vector2.Lerp(tracer_pos, touch_pos, Time.fixedDeltaTime * 5);

            // The lag is tracer minus finger, so dragging right gives a negative x and, after the
            // sign flip below, increases yaw; e.g. a -100 px lag with xSpeed 1 adds 0.1 degrees
            // per step to velocityX.
            tracer_distance = tracer_pos - touch_pos;


            velocityX += xSpeed * 0.001f * -tracer_distance.x;

            {
                velocityY += ySpeed * 0.001f * -tracer_distance.y;
            }

                rotationYAxis += velocityX;
                rotationXAxis -= velocityY;

                // Only pitch is limited, to yMinLimit..yMaxLimit; yaw accumulates without bound.
                rotationXAxis = ClampAngle(rotationXAxis, yMinLimit, yMaxLimit);


                Quaternion fromRotation = Quaternion.Euler((cam_dummy.transform.rotation.eulerAngles).x, (cam_dummy.transform.rotation.eulerAngles).y, 0);
                Quaternion toRotation = Quaternion.Euler(rotationXAxis, rotationYAxis, 0);

                Quaternion rotation = toRotation;

                Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
                // Rotating (0, 0, -distance) puts the camera that far behind the target along its
                // own forward axis, so it always faces the target.
                Vector3 position = rotation * negDistance + target.position;

                cam_dummy.transform.rotation = rotation;
                cam_dummy.transform.position = position;



            // Each step removes smoothTime * fixedDeltaTime of the velocity; with 2 and 0.02 that
            // is 4%, giving a gradual coast to a stop.
            velocityX = Mathf.Lerp(velocityX,0, Time.fixedDeltaTime * smoothTime);
            velocityY = Mathf.Lerp(velocityY,0, Time.fixedDeltaTime * smoothTime);
        }
    }

    /// <summary>
    /// Wraps by 360 at most once before clamping, so only angles within ±720 are brought into
    /// range.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }

    /// <summary>
    /// Velocities are not cleared, so drag momentum continues after this call. While a target is
    /// set, the next FixedUpdate recomputes the position from the resynced angles and the current
    /// distance.
    /// </summary>
    public void CamHome(Vector3 pos, Quaternion rot)
    {

        cam_dummy.position = pos;
        cam_dummy.rotation = rot;

        Vector3 start_rotate = cam_dummy.transform.eulerAngles;
        rotationYAxis = start_rotate.y;
        rotationXAxis = start_rotate.x;
    }
}
