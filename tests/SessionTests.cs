/*
 * Tests SessionManager's saved totals and bests, its upgrade-table lookup and its ad pacing. It
 * also runs a TNet client against a small TCP server thread to check how unanswered requests are
 * handled. Most tests start from Game.Load(0) and drive time with Engine.Run. RfcGivesUp also
 * passes a server address to Game.Load and needs the listener and its thread to be running before
 * connecting.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TNet;
using UnityEngine;
using Xunit;

public class SessionTests
{
    [Fact] // SessionManager keeps totals and bests through RaceStatsCompleted and a new session on the same prefs file; money grouping.
    public void TotalsAndBests()
    {
        Game.Load(0);
        var s = SessionManager.instance;
        // Both calls add up as asserted below: money 1000 + 1234500 = 1235500, distance 500 + 300
        // = 800 with best 500, overtakes 7 + 9 = 16 with best 9, demolitions 2 + 1 = 3 with best
        // 2, and jump 3.5 + 4.25 = 7.75 with best 4.25.
        s.RaceStatsCompleted(1000, 500, 7, 0, 2, 3.5f);
        s.RaceStatsCompleted(1234500, 300, 9, 0, 1, 4.25f);
        s.OnRaceRestarted();
        // Copying the prefs file and resetting the engine means the new SessionManager can only
        // see what was written to disk.
        string p = PlayerPrefs.path;
        Engine.Reset();
        PlayerPrefs.path = p + ".copy";
        File.Copy(p, PlayerPrefs.path);
        Engine.LoadLevel(0);
        s = SessionManager.instance;
        Assert.Equal(new[] { 1235500, 1, 800, 500, 16, 9, 3, 2 }, new[] { s.money, s.stat_gamestarts, s.totals_distance, s.best_distance,
            s.totals_overtakes, s.best_overtakes, s.totals_demolitions, s.best_demolitions });
        Assert.Equal(7.75f, s.totals_JumpTime);
        Assert.Equal(4.25f, s.best_JumpTime);
        // Groups thousands with commas; values under 1000 and zero print unchanged.
        Assert.Equal("1,235,500", SessionManager.MoneyToString(s.money));
        Assert.Equal("999", SessionManager.MoneyToString(999));
        Assert.Equal("0", SessionManager.MoneyToString(0));
    }

    [Fact] // GetPerformance reads each part's table at the car's saved level, clamped to the table's end.
    public void Performance()
    {
        Game.Load(0);
        var s = SessionManager.instance;
        s.playerCar_id = 1;
        PlayerPrefs.SetInt("car1_engine", 2);
        // The key names the car, so car0_brakes has no effect while car 1 is selected, and car 1's
        // brakes read as 4.
        PlayerPrefs.SetInt("car0_brakes", 3);
        PlayerPrefs.SetInt("car1_suspension", 7);
        Assert.Equal(8.5f, s.GetPerformance(SessionManager.CarPerformance.engine, false));
        Assert.Equal(4f, s.GetPerformance(SessionManager.CarPerformance.brakes, false));
        // Level 7 is past the suspension table's end, so the last entry, 1.4, is used.
        Assert.Equal(1.4f, s.GetPerformance(SessionManager.CarPerformance.suspension, false));
        Assert.Equal(0.4f, s.GetPerformance(SessionManager.CarPerformance.com, false));
        s.playerCar_id = 0;
        // For car 0, brakes at level 3 read as 10, and the unset engine level gives 7.
        Assert.Equal(10f, s.GetPerformance(SessionManager.CarPerformance.brakes, false));
        Assert.Equal(7f, s.GetPerformance(SessionManager.CarPerformance.engine, false));
    }

    [Fact] // AdsTryShow: interstitial after its interval, forced after the forced interval, otherwise the banner when enabled.
    public void Ads()
    {
        Game.Load(0);
        var s = SessionManager.instance;
        s.ads_interestials_interval = 3f;
        s.ads_interestials_interval_forced = 2f;
        // At 2.1 s the forced interval of 2 has passed, but the regular interval of 3 has not.
        Engine.Run(2.1f);
        Assert.False(s.AdsTryShow(true, false));
        Assert.True(AdNetwork.banner_showing);
        Assert.Equal(0, AdNetwork.interstitials_shown);
        Assert.True(s.AdsTryShow(false, true));
        Assert.Equal(1, AdNetwork.interstitials_shown);
        Engine.Run(3.1f);
        // After 3.1 more seconds, an interstitial request succeeds once; the request that follows
        // returns false because the interval has just restarted.
        Assert.False(s.AdsTryShow(false, false));
        Assert.True(s.AdsTryShow(true, false));
        Assert.False(s.AdsTryShow(true, true));
        Assert.Equal(2, AdNetwork.interstitials_shown);
        // With the banner disabled and everything hidden, a plain request shows nothing.
        s.ads_banner_enabled = 0f;
        s.AdsHideAll();
        Assert.False(s.AdsTryShow(false, false));
        Assert.False(AdNetwork.banner_showing || AdNetwork.interstitial_showing);
    }

    [Fact] // RFC_Manager ignores a reply meant for another player and gives up after four unanswered sends, keeping the ad settings.
    public void RfcGivesUp()
    {
        // Port 0 lets the OS pick a free port, which is read back for the client address.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int sends = 0;
        var t = new Thread(() =>
        {
            try
            {
                // The thread plays the server: it announces an id, counts every line starting with
                // "rfc", and replies only to the first one.
                using (var c = l.AcceptTcpClient())
                {
                    var st = c.GetStream();
                    var w = new StreamWriter(st) { AutoFlush = true };
                    w.Write("id\ti:5\n");
                    var r = new StreamReader(st);
                    for (string line; (line = r.ReadLine()) != null; )
                        if (line.StartsWith("rfc") && sends++ == 0) w.Write("rfc\ts:UnhSZWdpc3Rlcg==\ti:6\tf:1\tf:2\tf:0\n");
                }
            }
            catch (IOException) { }
        });
        t.Start();
        try
        {
            Game.Load(0, 1, "127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port);
            // The connection is asynchronous, so this polls up to 500 steps with short sleeps.
            for (int i = 0; i < 500 && !TNManager.isConnected; i++) { Engine.Step(); Thread.Sleep(5); }
            Assert.True(TNManager.isConnected);
            Engine.Run(2.5f);
            // The client is still connected after 2.5 s and must drop the connection within the
            // next 3.
            Assert.True(TNManager.isConnected);
            Assert.True(Game.RunUntil(() => !TNManager.isConnected, 3f));
            Assert.True(t.Join(3000));
            Assert.Equal(4, sends);
            // The interval keeps its value of 120 instead of taking values from the ignored reply.
            Assert.Equal(120f, SessionManager.instance.ads_interestials_interval);
            Assert.Equal(0, Engine.errors);
        }
        finally { l.Stop(); TNManager.Disconnect(); }
    }
}
