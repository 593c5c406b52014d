/*
 * Plays a one-shot smash effect for a reusable road prop. Awake captures the starting local
 * position and rotation, and OnEnable restores them with unit scale, zero motion and an enabled
 * collider, so each reactivation starts fresh. A hit from a "car" or "Player" object emits smoke
 * through PlayManager's shared particle emitter, drops the collider and copies the hitter's
 * velocity. Update then shrinks the prop and deactivates it once the delay has passed.
 */
using UnityEngine;

public class Obstacle_ExplodeMesh : MonoBehaviour
{
	public PlayManager playManager;

	private bool dmg;

	private float dmg_time;

	private float delay_time = 0.3f;

	public Vector3 offset;

	public Vector3 pVelosity = Vector3.zero;

	public float radius = 1f;

	public float pSizeMin = 0.7f;

	public float pSizeMax = 1.5f;

	public float pEnergyMin = 1f;

	public float pEnergyMax = 1.2f;

	public Color pColor = Color.white;

	private Vector3 initial_pos;

	private Quaternion initial_rot;

	private void Awake()
	{
		initial_pos = transform.localPosition;
		initial_rot = transform.rotation;
	}

	private void OnEnable()
	{
		transform.localPosition = initial_pos;
		transform.localScale = Vector3.one;
		transform.rotation = initial_rot;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		dmg_time = 0f;
		dmg = false;
		collider.enabled = true;
	}

	private void OnCollisionEnter(Collision other)
	{
		if (other.transform.tag == "car" || other.transform.tag == "Player")
		{
			dmg = true;
			FxSmoke();
			collider.enabled = false;
			rigidbody.velocity = other.rigidbody.velocity;
		}
	}

	private void Update()
	{
		if (dmg)
		{
			dmg_time += Time.deltaTime;
			Vector3 localScale = transform.localScale;
			// At 15 units per second a unit scale reaches zero in about 0.07 s, well before the
			// 0.3 s deactivation.
			localScale = Vector3.MoveTowards(localScale, Vector3.zero, Time.deltaTime * 15f);
			transform.localScale = localScale;
		}
		if (dmg_time > delay_time)
		{
			gameObject.SetActive(false);
		}
	}

	private void FxSmoke()
	{
		for (int i = 0; i < 5; i++)
		{
			float pEnergy = Random.Range(pEnergyMin, pEnergyMax);
			float pSize = Random.Range(pSizeMin, pSizeMax);
			Vector3 spread = Vector3.zero;
			spread.x = Random.Range(-radius, radius);
			spread.y = Random.Range(-radius, radius);
			spread.z = Random.Range(-radius, radius);
			playManager.fx_obstacle_explodeSmoke.Emit(transform.position + offset + spread, pVelosity, pSize, pEnergy, pColor);
		}
	}
}
