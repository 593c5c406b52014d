/*
 * Keeps one session object alive across level loads. Awake loads the totals and bests from
 * PlayerPrefs, and Save writes them all back after each race start and each completed race.
 * Upgrade levels are read from PlayerPrefs on every GetPerformance call and looked up in the
 * current car's tables. AdsTryShow shows an interstitial only once enough time has passed since
 * the last one, and otherwise may show a banner.
 */
using UnityEngine;

/// <summary>
/// Persistent singleton that keeps upgrades, money and stats in PlayerPrefs and shows ads.
/// </summary>
public class SessionManager : MonoBehaviour
{
	public static SessionManager instance = null;

	public enum CarPerformance
	{
		engine,
		brakes,
		suspension,
		com
	}

	public int playerCar_id;

	// One per car, indexed by playerCar_id.
	public CarPlayerPrefs[] car_prefs;

	// Three per car: body, second body, windshield.
	public Material[] car_materials;

	public int money;

	public int stat_gamestarts;

	public int totals_distance;

	public int best_distance;

	public int totals_overtakes;

	public int best_overtakes;

	public int totals_demolitions;

	public int best_demolitions;

	public float totals_JumpTime;

	public float best_JumpTime;

	public float ads_interestials_interval = 120f;

	public float ads_interestials_interval_forced = 60f;

	public float ads_banner_enabled = 1f;

	private float ads_last_time;

	private void Awake()
	{
		// A later copy destroys itself at once, so the first instance keeps its loaded values.
		if (instance)
		{
			Object.DestroyImmediate(gameObject);
			return;
		}
		Object.DontDestroyOnLoad(gameObject);
		instance = this;
		// Interstitial timing counts from here, so the first interstitial waits a full interval
		// after the session starts.
		ads_last_time = Time.time;
		// A key that has never been saved reads as 0.
		money = PlayerPrefs.GetInt("money");
		stat_gamestarts = PlayerPrefs.GetInt("stat_gamestarts");
		totals_distance = PlayerPrefs.GetInt("totals_distance");
		best_distance = PlayerPrefs.GetInt("best_distance");
		totals_overtakes = PlayerPrefs.GetInt("totals_overtakes");
		best_overtakes = PlayerPrefs.GetInt("best_overtakes");
		totals_demolitions = PlayerPrefs.GetInt("totals_demolitions");
		best_demolitions = PlayerPrefs.GetInt("best_demolitions");
		totals_JumpTime = PlayerPrefs.GetFloat("totals_JumpTime");
		best_JumpTime = PlayerPrefs.GetFloat("best_JumpTime");
	}

	private void Save()
	{
		PlayerPrefs.SetInt("money", money);
		PlayerPrefs.SetInt("stat_gamestarts", stat_gamestarts);
		PlayerPrefs.SetInt("totals_distance", totals_distance);
		PlayerPrefs.SetInt("best_distance", best_distance);
		PlayerPrefs.SetInt("totals_overtakes", totals_overtakes);
		PlayerPrefs.SetInt("best_overtakes", best_overtakes);
		PlayerPrefs.SetInt("totals_demolitions", totals_demolitions);
		PlayerPrefs.SetInt("best_demolitions", best_demolitions);
		PlayerPrefs.SetFloat("totals_JumpTime", totals_JumpTime);
		PlayerPrefs.SetFloat("best_JumpTime", best_JumpTime);
		PlayerPrefs.Save();
	}

	public float GetPerformance(CarPerformance part, bool next)
	{
		// Upgrade levels are kept per car and part, clamped to the table.
		int level = PlayerPrefs.GetInt("car" + playerCar_id + "_" + part);
		CarPlayerPrefs prefs = car_prefs[playerCar_id];
		float[] table = prefs.engine_perf;
		// engine is the default table, and com reads engine_com.
		if (part == CarPerformance.brakes)
		{
			table = prefs.brakes_perf;
		}
		if (part == CarPerformance.suspension)
		{
			table = prefs.suspension_max;
		}
		if (part == CarPerformance.com)
		{
			table = prefs.engine_com;
		}
		// The key takes the enum's name, as in "car1_engine". A level beyond the table reads the
		// last entry, so level 7 on a 5-entry table reads index 4.
		return table[Mathf.Clamp(level, 0, table.Length - 1)];
	}

	public Material CarGetMaterial(int slot)
	{
		// Each car has three slots, so car 2's windshield, slot 2, is index 8.
		return car_materials[playerCar_id * 3 + slot];
	}

	public void OnRaceRestarted()
	{
		stat_gamestarts++;
		Save();
	}

	public void RaceStatsCompleted(int money_income, int distance, int overtakes, int fourth, int demolitions, float jumpTime)
	{
		// Totals add up every race, while each best keeps the higher of the old and the new value.
		money += money_income;
		totals_distance += distance;
		totals_overtakes += overtakes;
		totals_demolitions += demolitions;
		totals_JumpTime += jumpTime;
		best_distance = Mathf.Max(best_distance, distance);
		best_overtakes = Mathf.Max(best_overtakes, overtakes);
		best_demolitions = Mathf.Max(best_demolitions, demolitions);
		best_JumpTime = Mathf.Max(best_JumpTime, jumpTime);
		Save();
	}

	public static string MoneyToString(int value)
	{
		// N0 in invariant culture groups thousands with commas: 1234567 gives "1,234,567".
		return value.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
	}

	public bool AdsTryShow(bool interstitial, bool forced)
	{
		float since = Time.time - ads_last_time;
		// Either flag can open an interstitial, and forced checks against the shorter interval (60
		// s against 120 s by default). Showing one restarts the timer.
		if ((interstitial && since >= ads_interestials_interval) || (forced && since >= ads_interestials_interval_forced))
		{
			ads_last_time = Time.time;
			AdNetwork.ShowInterstitial();
			return true;
		}
		// When no interstitial shows, a banner shows if ads_banner_enabled is above zero, and
		// false is returned.
		if (ads_banner_enabled > 0f)
		{
			AdNetwork.ShowBanner();
		}
		return false;
	}

	public void AdsHideAll()
	{
		AdNetwork.HideAll();
	}
}
