using UnityEngine;

/// <summary>
/// Chase camera on the race camera: follows the target from behind and above, eased sideways
/// by offset_x; once detached it only looks at the car.
/// </summary>
public class CarCamera : MonoBehaviour
{
	public Transform target;

	public CarPlayer car_player;

	public float offset_x;

	// How far ahead of the camera the horizon lies (RoadManager reads it).
	public float hor_viewOffcet = 100f;

	public float distance = 7f;

	public float height = 3f;

	public float follow_speed = 5f;

	private bool detached;

	private float shake_amount;

	private Vector3 cam_pos;

	private void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		if (!detached)
		{
			// Sideways and height are eased; z stays locked behind the car.
			Vector3 pos = target.position + new Vector3(offset_x, height, -distance);
			cam_pos = Vector3.Lerp(cam_pos, pos, Time.deltaTime * follow_speed);
			cam_pos.z = pos.z;
		}
		shake_amount = Mathf.MoveTowards(shake_amount, 0f, Time.deltaTime);
		transform.position = cam_pos + Random.insideUnitSphere * shake_amount;
		transform.LookAt(target.position);
	}

	public void CamFollow()
	{
		if (target == null || detached)
		{
			return;
		}
		cam_pos = target.position + new Vector3(offset_x, height, -distance);
		transform.position = cam_pos;
		transform.LookAt(target.position);
	}

	public void Shake()
	{
		shake_amount = Mathf.Max(shake_amount, 0.1f);
	}

	public void ShakeHi()
	{
		shake_amount = Mathf.Max(shake_amount, 0.4f);
	}

	public void CameraDetach(bool explode)
	{
		detached = true;
		if (explode)
		{
			shake_amount = 1f;
		}
	}
}
