// Stand-in for the vehicle-physics package (not to be had here): drives its rigidbody along transform.forward while a wheel is grounded.
using UnityEngine;

public class CarControl : MonoBehaviour
{
    public class WheelFriction
    {
        public float grip = 1000f;
        public float drift = 450f;
    }

    public float motorInput, brakeInput, steerInput, handbrakeInput;
    public float motorPerformancePeak = 9f;
    public WheelFriction SidewaysWheelFriction = new WheelFriction();

    // brake m/s^2 at full input, air drag per (m/s)^2 (top speed sqrt(peak/airDrag)), yaw deg/s at full steer, speed of full steering, grip units to 1/s
    const float brakeDecel = 15f, airDrag = 0.003f, steerRate = 30f, steerFullSpeed = 10f, gripScale = 0.01f;

    void FixedUpdate()
    {
        Rigidbody body = rigidbody;
        if (!enabled || body == null || !Grounded()) return;
        float dt = Time.deltaTime;
        Vector3 fwd = transform.forward, right = transform.right, v = body.velocity;
        float speed = Vector3.Dot(v, fwd);

        float accel = Mathf.Clamp01(motorInput) * motorPerformancePeak - airDrag * speed * Mathf.Abs(speed);
        float newSpeed = speed + accel * dt;
        float brake = brakeDecel * (Mathf.Clamp01(brakeInput) + Mathf.Clamp01(handbrakeInput)) * dt;
        newSpeed = Mathf.MoveTowards(newSpeed, 0f, brake);
        v += fwd * (newSpeed - speed);

        float g = Mathf.Lerp(SidewaysWheelFriction.grip, SidewaysWheelFriction.drift, Mathf.Clamp01(handbrakeInput));
        v -= right * (Vector3.Dot(v, right) * Mathf.Clamp01(g * gripScale * dt));

        float yaw = Mathf.Clamp(steerInput, -1f, 1f) * steerRate * Mathf.Min(1f, Mathf.Abs(newSpeed) / steerFullSpeed) * Mathf.Sign(newSpeed) * dt;
        if (yaw != 0f)
        {
            Quaternion q = Quaternion.AngleAxis(yaw, transform.up);
            transform.rotation = q * transform.rotation;
            v = q * v;
        }
        body.velocity = v;
    }

    bool Grounded()
    {
        WheelHit hit;
        foreach (WheelCollider w in GetComponentsInChildren<WheelCollider>())
            if (w.GetGroundHit(out hit)) return true;
        return false;
    }
}
