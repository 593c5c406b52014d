/*
 * Drives the menu scenes and some small race-level behaviours, one level at a time. Each test
 * loads a level through Game, then feeds in synthetic touches with Input.SetTouches and presses
 * buttons with Engine.SendToAll or GUI.Click. It steps frames and asserts on transforms, labels,
 * fade alpha, the loaded level and Engine.errors. The touch helpers step one frame per touch
 * sample and clear the touches at the end, so later frames see no finger. Every test begins with
 * Game.Load, because engine state is static and is shared from one test to the next.
 */
using System.Threading;
using TNet;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Only the x part of deltaPosition is set, which is all that Pinch needs.
    /// </summary>
    static Touch T(int id, float x, float y, TouchPhase ph, float dx = 0f)
    {
        return new Touch { fingerId = id, position = new Vector2(x, y), deltaPosition = new Vector2(dx, 0f), phase = ph };
    }

    /// <summary>
    /// Positions are absolute and start at the centre of the 1280x720 screen; Drag(10, 0, 25) ends
    /// the finger at x 890 after 26 frames, then the finger lifts.
    /// </summary>
    static void Drag(float dx, float dy, int n)
    {
        Input.SetTouches(T(0, 640f, 360f, TouchPhase.Began));
        Engine.Step();
        for (int i = 1; i <= n; i++) { Input.SetTouches(T(0, 640f + dx * i, 360f + dy * i, TouchPhase.Moved)); Engine.Step(); }
        Input.SetTouches();
    }

    /// <summary>
    /// The two fingers stay 200 px apart and only their x deltas change, so a positive d spreads
    /// them; afterwards 2 s pass with no touch before callers assert.
    /// </summary>
    static void Pinch(float d, int n, TouchPhase second = TouchPhase.Moved)
    {
        for (int i = 0; i < n; i++) { Input.SetTouches(T(0, 540f, 360f, TouchPhase.Moved, -d), T(1, 740f, 360f, second, d)); Engine.Step(); }
        Input.SetTouches();
        Engine.Run(2f);
    }

    static bool Drew(string kind, Vector3 center)
    {
        // A Line is matched by its start point, since the Gizmos stub stores from as center.
        return Gizmos.drawn.Exists(s => s.kind == kind && (s.center - center).magnitude < 0.01f);
    }

    [Fact] // The intro fades in; Race fades, shows the loading label and loads the garage; Exit fades and quits; second presses ignored; a fade calls back once.
    public void IntroMenu()
    {
        Game.Load(0);
        var menu = Game.Find<MenuShared>("Menu");
        var fade = menu.fade_screen;
        Engine.Step();
        // One frame into the fade from opaque.
        Assert.InRange(fade.sprite.alpha, 0.9f, 0.99f);
        Engine.Run(1.1f);
        Assert.False(fade.gameObject.activeSelf);
        // Race and Exit arrive in the same frame; the first one wins, so quitRequested must stay
        // false.
        Engine.SendToAll("OnButtonRace");
        Engine.SendToAll("OnButtonExit");
        var label = menu.load_lable;
        Engine.Run(0.2f);
        // 0.2 s after Race the fade-out is under way.
        Assert.InRange(fade.sprite.alpha, 0.3f, 0.5f);
        Assert.True(Game.RunUntil(() => Application.loadedLevelName == "menu_garage", 1f));
        Assert.True(label.activeSelf);
        Assert.False(Application.quitRequested);
        Assert.Equal(0, Engine.errors);

        Game.Load(0);
        Engine.Run(1.1f);
        // Reversed order: Exit wins, and the quit comes only once the fade finishes, within 1 s
        // rather than 0.2 s.
        Engine.SendToAll("OnButtonExit");
        Engine.SendToAll("OnButtonRace");
        Engine.Run(0.2f);
        Assert.False(Application.quitRequested);
        Assert.True(Game.RunUntil(() => Application.quitRequested, 1f));
        Assert.Equal(1f, Game.Find<MenuShared>("Menu").fade_screen.sprite.alpha);
        Engine.Run(0.5f);
        // Quitting loads no level.
        Assert.Equal(0, Application.loadedLevel);
        Assert.Equal(0, Engine.errors);

        // A finished fade calls back once: a state set after it is not acted on.
        Game.Load(0);
        Engine.Run(1.1f);
        menu = Game.Find<MenuShared>("Menu");
        menu.fade_screen.Fade(false, 10f);
        Engine.Run(0.2f);
        menu.menuState = MenuShared.MenuState.GoRace;
        Engine.Run(0.1f);
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact] // The stats screen shows the session's totals and bests, jump times with one decimal; back goes home.
    public void StatsScreen()
    {
        Game.Load(0);
        // The totals are distance 500+300=800, overtakes 7+9=16, demolitions 2+1=3 and jump
        // 12.75+0.5=13.25; the bests are 500, 9, 2 and 12.75.
        SessionManager.instance.RaceStatsCompleted(100, 500, 7, 0, 2, 12.75f);
        SessionManager.instance.RaceStatsCompleted(100, 300, 9, 0, 1, 0.5f);
        Engine.Step();
        var intro = Game.Find<MenuIntro>("Menu");
        Engine.SendToAll("OnButtonStats");
        Assert.False(intro.screen_home.activeSelf);
        Assert.True(intro.screen_stats.activeSelf);
        // Both jump values show the lower tenth (13.25 as 13.2, 12.75 as 12.7), so a change in
        // rounding breaks these strings.
        string[] want = { "st_distance_total", "800", "st_distance_best", "500", "st_overtakes_total", "16", "st_overtakes_best", "9",
            "st_demolitions_total", "3", "st_demolitions_best", "2", "st_jump_total", "13.2", "st_jump_best", "12.7" };
        for (int i = 0; i < want.Length; i += 2) Assert.Equal(want[i + 1], Game.Find<UILabel>(want[i]).text);
        Engine.SendToAll("OnButtonStatsBack");
        Assert.True(intro.screen_home.activeSelf);
        Assert.False(intro.screen_stats.activeSelf);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // The server's reply sets the three ad settings and the client disconnects; a reloaded menu keeps one RFC_Manager; no server applies nothing.
    public void AdSettings()
    {
        var srv = new Server(0, 33f, 44f, 0f);
        srv.Quiet = true;
        srv.Start();
        try
        {
            Game.Load(0, 1, "127.0.0.1:" + srv.Port);
            var s = SessionManager.instance;
            var rfc = RFC_Manager.instance;
            // The reply arrives in real time, not game time, so this polls up to 500 frames with 5
            // ms sleeps until the banner setting drops from its default 1 to the server's 0.
            for (int i = 0; i < 500 && s.ads_banner_enabled != 0f; i++) { Engine.Step(); Thread.Sleep(5); }
            // The expected values match the second to fourth arguments of the Server constructor.
            Assert.Equal(new[] { 33f, 44f, 0f }, new[] { s.ads_interestials_interval, s.ads_interestials_interval_forced, s.ads_banner_enabled });
            Assert.False(TNManager.isConnected);
            // Reloading level 0 must keep the first RFC_Manager and the settings it received.
            Application.LoadLevel("menu_intro");
            Engine.Step();
            Assert.Equal(0, Application.loadedLevel);
            Assert.Single(Object.FindObjectsOfType<RFC_Manager>());
            Assert.Same(rfc, RFC_Manager.instance);
            Assert.Equal(33f, SessionManager.instance.ads_interestials_interval);
            Assert.Equal(0, Engine.errors);
        }
        finally { srv.Stop(); TNManager.Disconnect(); }

        Game.Load(0, 1, Game.NoServer);
        for (int i = 0; i < 50; i++) { Engine.Step(); Thread.Sleep(2); }
        var d = SessionManager.instance;
        // With the connection refused, the defaults 120, 60 and 1 are left unchanged.
        Assert.Equal(new[] { 120f, 60f, 1f }, new[] { d.ads_interestials_interval, d.ads_interestials_interval_forced, d.ads_banner_enabled });
        Assert.False(TNManager.isConnected);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // The garage fades in; a drag orbits with inertia; a pinch zooms once; Car picks the next car from the home view; Race and Back load, a second press ignored.
    public void Garage()
    {
        Game.Load(1);
        var menu = Game.Find<MenuShared>("Menu");
        var orbit = Game.Find<DragMouseOrbit>("GarageCamera");
        var cam = orbit.transform;
        Engine.Step();
        Assert.InRange(menu.fade_screen.sprite.alpha, 0.9f, 0.99f);
        Engine.Run(1.1f);
        Assert.False(menu.fade_screen.gameObject.activeSelf);
        // The camera starts 6 units from the origin.
        Assert.Equal(6f, cam.position.magnitude, 3);

        Drag(10f, 0f, 25);
        float yaw = cam.eulerAngles.y;
        // A rightward drag turns yaw forward, between 5 and 180 degrees as eulerAngles reads it.
        Assert.InRange(yaw, 5f, 180f);
        Engine.Run(0.5f);
        // Inertia keeps turning the camera for a while after the finger lifts.
        Assert.True(cam.eulerAngles.y > yaw + 1f);
        Engine.Run(5f);
        Assert.Equal(15f, cam.eulerAngles.x, 2);
        // After settling, the pitch is back at 15 and the camera looks at the origin from 6 units
        // away.
        Assert.True((cam.position + cam.forward * 6f).magnitude < 0.01f);

        Pinch(10f, 1);
        // One frame of spreading zooms in from 6 to 4.
        Assert.Equal(4f, cam.position.magnitude, 2);

        Engine.SendToAll("OnButtonCar");
        Engine.Step();
        Assert.True(Quaternion.Angle(cam.rotation, Quaternion.Euler(15f, 0f, 0f)) < 0.01f);
        // Car resets the view to pitch 15, yaw 0 within one step and selects car id 1.
        Assert.Equal(1, SessionManager.instance.playerCar_id);

        Engine.SendToAll("OnButtonRace");
        Engine.SendToAll("OnButtonBack");
        var label = menu.load_lable;
        Assert.True(Game.RunUntil(() => Application.loadedLevelName == "higtway_nevada", 1f));
        Assert.True(label.activeSelf);
        // Race wins over Back, and the race level spawns the chosen car's clone.
        Assert.Equal("player_car_1(Clone)", Game.Find<PlayManager>("_System").palyer_car.name);
        Assert.Equal(0, Engine.errors);

        Game.Load(1);
        Engine.Step();
        Engine.SendToAll("OnButtonCar");
        Engine.SendToAll("OnButtonCar");
        // Two presses go 0, 1, 0, so the selection wraps after car 1.
        Assert.Equal(0, SessionManager.instance.playerCar_id);
        Engine.SendToAll("OnButtonBack");
        Engine.SendToAll("OnButtonRace");
        // Back wins this time and returns to the intro.
        Assert.True(Game.RunUntil(() => Application.loadedLevelName == "menu_intro", 1f));
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // DragMouseOrbit's limits: pitch clamped at both ends, zoom clamped at both ends, a pinch with a still finger ignored.
    public void OrbitLimits()
    {
        Game.Load(1);
        var cam = GameObject.Find("GarageCamera").transform;
        Engine.Run(1f);
        Drag(0f, -20f, 50);
        Engine.Run(3f);
        // DeltaAngle is used because eulerAngles gives -20 as 340; pitch stops at 80 one way and
        // at -20 the other.
        Assert.Equal(0f, Mathf.DeltaAngle(cam.eulerAngles.x, 80f), 2);
        Drag(0f, 20f, 50);
        Engine.Run(3f);
        Assert.Equal(0f, Mathf.DeltaAngle(cam.eulerAngles.x, -20f), 2);
        // Ten frames would zoom past the limit, so it stops at 3; twenty frames outward stop at
        // 10.
        Pinch(10f, 10);
        Assert.Equal(3f, cam.position.magnitude, 2);
        Pinch(-10f, 20);
        Assert.Equal(10f, cam.position.magnitude, 2);
        // A pinch whose second finger stays still leaves the zoom unchanged.
        Pinch(10f, 3, TouchPhase.Stationary);
        Assert.Equal(10f, cam.position.magnitude, 2);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // Screen size adapt, anim_pos, anim_scale ping-pong, misc_rotate (on past 90 degrees), misc_move and gui_misc's Reload in the race level.
    public void SmallBehaviours()
    {
        Screen.width = 800;
        Game.Race(1);
        Engine.Step();
        // Width is restored for later tests before the assertion, so the 0.625 (800/1280) scale
        // comes from the frame stepped at 800.
        Screen.width = 1280;
        Assert.Equal(0.625f, GameObject.Find("hud").transform.localScale.x, 4);
        var sign = GameObject.Find("station_sign").transform;
        var weed = GameObject.Find("tumbleweed").transform;
        float y0 = sign.localEulerAngles.y, z0 = weed.position.z;
        Game.Find<GfxManager>("GfxManager").showroom_gui.SetActive(true);
        var pulse = GameObject.Find("st_money_income_total_lable").transform;
        // The pulsing label must reach exactly 1.2 and then exactly 1 again, each within 1 s.
        Assert.True(Game.RunUntil(() => pulse.localScale.x == 1.2f, 1f));
        Assert.True(Game.RunUntil(() => pulse.localScale.x == 1f, 1f));
        Assert.Equal(new Vector3(0f, 100f, 0f), GameObject.Find("results_title").transform.localPosition);
        Assert.InRange(Mathf.DeltaAngle(y0, sign.localEulerAngles.y), 20f, 30f);
        var spin = sign.GetComponent<misc_rotate>();
        spin.y = 0f;
        // Spin switches to x only; at 90 degrees per second, 1.5 s gives about 135 degrees, which
        // shows it keeps going past 90.
        spin.x = 90f;
        Quaternion r0 = sign.localRotation;
        Engine.Run(1.5f);
        Assert.InRange(Quaternion.Angle(r0, sign.localRotation), 130f, 140f);
        Assert.True(weed.position.z > z0 + 0.5f);
        // Queues the text so that the button named Reload reports a click on the next frame.
        GUI.Click("Reload");
        Engine.Step();
        Assert.Equal(0, Application.loadedLevel);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // PathPoints, RoadZone, rObstacle, TrafficPattern and ZoneTrigger draw their shapes where they stand.
    public void EditorGizmos()
    {
        Game.Race(1);
        // Fills Gizmos.drawn, which Drew searches.
        Engine.DrawGizmos();
        var path = Game.Find<PathPoints>("PathPoints").path;
        Assert.True(Drew("Sphere", path[3].position));
        Assert.True(Drew("Line", path[0].position));
        var zone = Game.Find<RoadZone>("zone_straight_A");
        // The zone cube is centred 42 units along z from section_begin; the obstacle cubes sit 6
        // units ahead of p0 and 10 units behind it, and the box cube is raised 0.725.
        Assert.True(Drew("Cube", zone.section_begin.position + new Vector3(0f, 0f, 42f)));
        Assert.True(Drew("WireCube", zone.zone_trigger.transform.position));
        var ob = Game.Find<rObstacle>("obstacle_ramp");
        Assert.True(Drew("Cube", ob.p0.position + new Vector3(0f, 0f, 6f)));
        Assert.True(Drew("Cube", ob.p0.position - new Vector3(0f, 0f, 10f)));
        var box = Game.Find<TrafficPattern>("pattern_zigzag").t_box[3].transform.position;
        Assert.True(Drew("Cube", box + new Vector3(0f, 0.725f, 0f)));
        Assert.Equal(0, Engine.errors);
    }
}
