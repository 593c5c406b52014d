using UnityEngine;

/// <summary>
/// Picks the gear from the car's forward speed over fixed bands of gear_band each; the engine
/// pitch climbs through a band and drops back at each change up.
/// </summary>
public class CarGearFx : MonoBehaviour
{
	public CarPlayer car_control;

	public CarSound carSound;

	public int gear;

	public int gear_count = 5;

	public float gear_band = 12f;

	public float pitch_low = 0.8f;

	public float pitch_high = 1.6f;

	private void Update()
	{
		float bands = car_control.velocity_forward / gear_band;
		gear = Mathf.Clamp(Mathf.FloorToInt(bands), 0, gear_count - 1);
		carSound.engine.pitch = Mathf.Lerp(pitch_low, pitch_high, bands - gear);
	}
}
