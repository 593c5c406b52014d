/*
 * Repairs the player's car on contact and deactivates itself, reaching PlayManager through the
 * "_System" object.
 */
using UnityEngine;

public class Player_Powerup : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			CarPlayer carPlayer = GameObject.Find("_System").GetComponent<PlayManager>().palyer_car;
			carPlayer.Repair();
			gameObject.SetActive(false);
		}
	}
}
