/*
 * Keeps one persistent networking object that registers this client with a TNet server to fetch ad
 * settings. Awake destroys later copies and survives scene loads; Start connects under a random
 * numeric name, and a successful connect joins a channel. Update then sends the register call once
 * per second until RxRegister answers or attempts run out. In both cases registration is marked
 * done and the connection closed.
 */
using TNet;
using UnityEngine;

public class RFC_Manager : TNBehaviour
{
	public static RFC_Manager instance = null;

	private bool registered;

	/// <summary>
	/// Starts far negative so the first register send happens on the first connected frame.
	/// </summary>
	private float last_tx_time = -999f;

	public static int conn_times;

	public string server_address = "203.0.113.10";

	public int server_port = 5127;

	private void Awake()
	{
		if (instance)
		{
			Object.DestroyImmediate(gameObject);
			return;
		}
		Object.DontDestroyOnLoad(gameObject);
		instance = this;
	}

	private void Start()
	{
		if (!registered)
		{
			TNManager.playerName = Random.Range(0, 10000).ToString();
			TNManager.Connect(server_address, server_port);
		}
	}

	private void OnNetworkConnect(bool result, string message)
	{
		if (result)
		{
			TNManager.JoinChannel(31, null, false, 9999, string.Empty);
			Debug.Log("Network connected");
		}
	}

	private void OnNetworkJoinChannel(bool result, string message)
	{
		if (result)
		{
			Debug.Log("OnNetworkJoinChannel");
		}
	}

	[RFC]
	private void RxRegister(int recipient_id, float comm_ad_intervals, float comm_ad_intervals_forced, float comm_ad_banner)
	{
		// Only the call addressed to this client's player ID applies the ad settings.
		if (TNManager.playerID == recipient_id)
		{
			Debug.Log("server registered");
			SessionManager.instance.ads_interestials_interval = comm_ad_intervals;
			SessionManager.instance.ads_interestials_interval_forced = comm_ad_intervals_forced;
			SessionManager.instance.ads_banner_enabled = comm_ad_banner;
			registered = true;
			TNManager.Disconnect();
		}
	}

	public void TxRegister()
	{
		Debug.Log("TxRegister");
		tno.Send("SRV_TNK_register", Target.All, TNManager.playerID, SessionManager.instance.stat_gamestarts, Application.systemLanguage.ToString());
	}

	public void TxCustomMessage(string message)
	{
		Debug.Log("TxCustomMessage");
		tno.Send("SRV_TNK_custommesage", Target.All, TNManager.playerID, message);
	}

	[RFC]
	private void SRV_TNK_register(int sender_id, int gamestarts, string sysLang)
	{
	}

	[RFC]
	private void SRV_TNK_custommesage(int sender_id, string message)
	{
	}

	public void Update()
	{
		if (!registered && TNManager.isConnected && Time.time - last_tx_time > 1f)
		{
			last_tx_time = Time.time;
			TxRegister();
			// conn_times is static and counted after sending, so the fourth send is the last
			// before giving up.
			conn_times++;
			if (conn_times > 3)
			{
				registered = true;
				TNManager.Disconnect();
			}
		}
	}
}
