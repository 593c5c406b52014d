/*
 * Runs a gas-pump obstacle that Ready shows or hides by a percent roll. A player entering its
 * trigger reports a demolition to PlayManager with the side passed, shakes the camera, shows the
 * explosion and hides the mesh. Half a second later the rigid debris is deactivated.
 */
using UnityEngine;

public class Obstacle_gasPump : MonoBehaviour
{
	public PlayManager playManager;

	public GameObject fx_explosion;

	public GameObject rigid;

	public GameObject mesh;

	public int chance = 100;

	private bool impact;

	private float impact_countdown = 0.5f;

	private void Update()
	{
		if (impact)
		{
			impact_countdown -= Time.deltaTime;
			if (impact_countdown <= 0f)
			{
				rigid.SetActive(false);
				impact = false;
			}
		}
	}

	public void Ready()
	{
		fx_explosion.SetActive(false);
		impact = false;
		// Range(0, 100) yields 0..99, so chance 100 always spawns and chance 0 never does.
		if (Random.Range(0, 100) < chance)
		{
			impact_countdown = 0.5f;
			collider.enabled = true;
			mesh.gameObject.SetActive(true);
			rigid.transform.localPosition = Vector3.zero;
			rigid.transform.localRotation = Quaternion.identity;
			rigid.rigidbody.velocity = Vector3.zero;
			rigid.rigidbody.angularVelocity = Vector3.zero;
			rigid.SetActive(true);
		}
		else
		{
			collider.enabled = false;
			mesh.gameObject.SetActive(false);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" && !impact)
		{
			Debug.Log(other.tag);
			FxDamage();
			mesh.gameObject.SetActive(false);
			impact = true;
		}
	}

	private void FxDamage()
	{
		Debug.Log("FxDamage");
		int side = 1;
		// side stays 1 when the player is left of or level with the pump and becomes -1 when right
		// of it; OnDemolition uses it to place the HUD label.
		if (playManager.palyer_car.transform.position.x > transform.position.x)
		{
			side = -side;
		}
		playManager.OnDemolition(side);
		playManager.palyer_car.car_cam.ShakeHi();
		fx_explosion.SetActive(true);
	}
}
