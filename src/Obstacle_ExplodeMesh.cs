using UnityEngine;

/// <summary>
/// Roadside prop that shrinks away and emits smoke when hit by a car or the player, then
/// deactivates; OnEnable restores it so the object can be reused.
/// </summary>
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
		// Captured once in Awake so every re-enable returns the prop to its placed pose.
		initial_pos = base.transform.localPosition;
		initial_rot = base.transform.rotation;
	}

	private void OnEnable()
	{
		base.transform.localPosition = initial_pos;
		base.transform.localScale = Vector3.one;
		base.transform.rotation = initial_rot;
		base.rigidbody.velocity = Vector3.zero;
		base.rigidbody.angularVelocity = Vector3.zero;
		dmg_time = 0f;
		dmg = false;
		// Re-enabled here because a hit disables the collider to stop repeated hits.
		base.collider.enabled = true;
	}

	private void OnCollisionEnter(Collision other)
	{
		if (other.transform.tag == "car" || other.transform.tag == "Player")
		{
			dmg = true;
			FxSmoke();
			base.collider.enabled = false;
			// Inherits the hitter's velocity so the fragment travels with the car while shrinking.
			base.rigidbody.velocity = other.rigidbody.velocity;
		}
	}

	private void Update()
	{
		if (dmg)
		{
			dmg_time += Time.deltaTime;
			Vector3 localScale = base.transform.localScale;
			// At 15 units per second a unit scale reaches zero in about 0.07 s, well before the
			// 0.3 s delay ends.
			localScale = Vector3.MoveTowards(localScale, Vector3.zero, Time.deltaTime * 15f);
			base.transform.localScale = localScale;
		}
		// dmg_time only grows while dmg is set, so an untouched prop never deactivates here.
		if (dmg_time > delay_time)
		{
			base.gameObject.SetActive(false);
		}
	}

	private void FxSmoke()
	{
		for (int i = 0; i < 5; i++)
		{
			float pEnergy = Random.Range(pEnergyMin, pEnergyMax);
			float pSize = Random.Range(pSizeMin, pSizeMax);
			Vector3 zero = Vector3.zero;
			// Each puff is offset by up to radius on every axis, a cube around position plus
			// offset.
			zero.x = Random.Range(0f - radius, radius);
			zero.y = Random.Range(0f - radius, radius);
			zero.z = Random.Range(0f - radius, radius);
			playManager.fx_obstacle_explodeSmoke.Emit(base.transform.position + offset + zero, pVelosity, pSize, pEnergy, pColor);
		}
	}
}
