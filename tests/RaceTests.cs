/*
 * Runs a race scene end to end by stepping the game loop through the Engine and Game helpers, then
 * asserts on the state of PlayManager, CarPlayer, GfxManager and SessionManager. Intro starts a
 * seeded race and waits out the intro. Drive forces the car's forward speed and steps until that
 * speed has been held long enough. Hit moves a pooled barrier into the car's path to cause a
 * collision. Labels collects the floating HUD labels. Most tests finish by checking that
 * Engine.errors is still zero.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests
{
    /// <summary>
    /// Starts a race with the given seed and steps until intro_mode clears, failing if that takes
    /// longer than the 4 passed to RunUntil.
    /// </summary>
    static PlayManager Intro(int seed = 1)
    {
        PlayManager pm = Game.Race(seed);
        Assert.True(Game.RunUntil(() => !pm.intro_mode, 4));
        return pm;
    }

    /// <summary>
    /// Each step moves the forward velocity toward v by at most 10 and zeroes x and y. Hold time
    /// only builds up, 0.02 per step, once the speed read before the step is within 10 of v. For
    /// example, from 0 to 80 with hold 0, the steps read 0, 10, …, 70, and the loop ends after the
    /// eighth step.
    /// </summary>
    static void Drive(CarPlayer cp, float v, float hold = 0f)
    {
        for (float t = 0f; t <= hold; )
        {
            float z = cp.rigidbody.velocity.z;
            cp.rigidbody.velocity = new Vector3(0, 0, Mathf.MoveTowards(z, v, 10f));
            Engine.Step();
            if (Mathf.Abs(z - v) <= 10f) t += 0.02f;
        }
    }

    // A barrier 2.2 ahead of the car driving at v, or, with a sideways speed, 2.2 to its side.
    static void Hit(PlayManager pm, float v, float sideways = 0f)
    {
        CarPlayer cp = pm.palyer_car;
        // First throws if the pool has no barrier with this name, so the test relies on the pool
        // containing it.
        GameObject wall = pm.obstacle_pool.First(o => o.name == "obstacle_barrier_0").gameObject;
        // The barrier is hidden while the car gets up to speed, so the car can't hit it early.
        wall.SetActive(false);
        Drive(cp, v);
        Vector3 at = new Vector3(0, 0, 2.2f);
        // Drive zeroes sideways velocity, so for a side hit the velocity is set again with the
        // sideways part, and the wall goes beside the car instead of ahead of it.
        if (sideways > 0f)
        {
            at = new Vector3(2.2f, 0, 0);
            cp.rigidbody.velocity = new Vector3(sideways, 0, v);
        }
        wall.transform.position = new Vector3(cp.transform.position.x + at.x, 0, cp.transform.position.z + at.z);
        wall.SetActive(true);
        // Gives the collision 0.3 of run time to register before the caller checks damage.
        Engine.Run(0.3f);
    }

    static UI_SpawnAtPos[] Labels()
    {
        return UnityEngine.Object.FindObjectsOfType<UI_SpawnAtPos>();
    }

    /// <summary>
    /// Level 1 is the garage menu, as PauseRetryExit shows, so the session exists before the race
    /// level loads.
    /// </summary>
    [Fact] // The selected car starts with its tuning (defaults without a session); the intro runs, then distance and time count.
    public void StartAndIntro()
    {
        Game.Load(1);
        SessionManager s = SessionManager.instance;
        s.playerCar_id = 1;
        // The upgrade levels are written before level 2 loads, so the spawned car reads them; 8.5
        // is the same value that SessionTests.Performance gets for car 1's engine at level 2.
        PlayerPrefs.SetInt("car1_engine", 2);
        PlayerPrefs.SetInt("car1_suspension", 1);
        Application.LoadLevel(2);
        // Two steps let the newly loaded level's objects initialise before they are looked up.
        Engine.Step();
        Engine.Step();
        PlayManager pm = Game.Find<PlayManager>("_System");
        CarPlayer cp = pm.palyer_car;
        GfxManager gfx = pm.gfxManager;
        Assert.StartsWith("player_car_1", cp.name);
        Assert.Equal(8.5f, cp.ccontrol.motorPerformancePeak);
        Assert.Equal(1100f, cp.ccontrol.SidewaysWheelFriction.grip, 2);
        Assert.Equal(Color.blue, cp.body_mesh1.renderer.material.color);
        // The game-start counter rises both in the session and in the saved prefs.
        Assert.Equal(1, s.stat_gamestarts);
        Assert.Equal(1, PlayerPrefs.GetInt("stat_gamestarts"));

        // One second in, the intro is still running: the fade is partway, the speed dial is
        // offset, the intro cop cars move, and distance stays at zero.
        Engine.Run(1f);
        Assert.InRange(gfx.fade_sprite.alpha, 0.1f, 0.9f);
        Assert.Equal(100f, gfx.dash_kmh.localPosition.x);
        Assert.Equal(23f, gfx.copcars_intro[1].rigidbody.velocity.z);
        Assert.True(gfx.copcars_intro[0].transform.position.z > 60f);
        Assert.True(pm.intro_mode);
        Assert.Equal(0f, pm.stats_distance);

        Assert.True(Game.RunUntil(() => !pm.intro_mode, 3));
        Assert.False(gfx.fade_sprite.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, gfx.dash_kmh.localPosition);
        Assert.Equal(Vector3.zero, gfx.dash_brake.localPosition);
        Assert.False(gfx.copcars_intro[0].activeSelf);
        Engine.Run(1f);
        // After one second of racing, distance lands in 20–30 and level time in 0.95–1.05.
        Assert.InRange(pm.stats_distance, 20f, 30f);
        Assert.InRange(pm.st_leveltime, 0.95f, 1.05f);

        // The instance is nulled only while the prefab is instantiated, so the copy sees no
        // session. It is restored before the next step, so the rest of the scene keeps it; 7 is
        // the no-session engine value.
        SessionManager.instance = null;
        CarPlayer plain = ((GameObject)UnityEngine.Object.Instantiate(pm.carPlayer_prfb[0])).GetComponent<CarPlayer>();
        SessionManager.instance = s;
        // Connects the copy to this race's manager and camera before its first step.
        plain.playManager = pm;
        plain.car_cam = pm.carCamera;
        Engine.Step();
        Assert.Equal(7f, plain.ccontrol.motorPerformancePeak);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // Brake lays skids and lowers the projector; accel/NOS speed up (NOS drains, pitch drops at a gear change); tilt steers, the camera dollies, the border scrapes.
    public void Driving()
    {
        PlayManager pm = Intro();
        CarPlayer cp = pm.palyer_car;
        AudioSource engine = cp.GetComponent<CarSound>().engine;
        Skidmarks skids = Game.Find<Skidmarks>("Skidmarks");
        Game.Press("brake");
        Engine.Run(0.4f);
        Assert.True(skids.count > 0);
        // With the brake held, the stop-light projector drops to 0.3, checked to three decimals.
        Assert.Equal(0.3f, pm.gfxManager.fx_stoplightProjector.localPosition.y, 3);
        Assert.True(pm.gfxManager.fx_stoplightProjector.gameObject.activeSelf);
        Assert.True(cp.rigidbody.velocity.z < 20f);

        Game.Press("brake", false);
        Game.Press("accel");
        Game.Press("nos");
        bool pitchDrop = false;
        // Over 50 steps, records whether any single step both raised the gear and lowered the
        // engine pitch.
        for (int i = 0; i < 50; i++)
        {
            int gear = pm.gearFx.gear;
            float pitch = engine.pitch;
            Engine.Step();
            pitchDrop |= pm.gearFx.gear > gear && engine.pitch < pitch;
        }
        Assert.True(pitchDrop);
        Assert.True(cp.rigidbody.velocity.z > 24f);
        // NOS drains while held, ending in 0.4–0.6 after the 50 steps.
        Assert.InRange(cp.nos_amount, 0.4f, 0.6f);
        Assert.False(pm.gfxManager.fx_stoplightProjector.gameObject.activeSelf);
        // Driving straight with no tilt keeps the car on x = 0, to two decimals.
        Assert.Equal(0f, cp.transform.position.x, 2);

        Game.Press("nos", false);
        // A positive x tilt steers toward positive x, which the following checks on position,
        // heading and camera rely on.
        Input.acceleration = new Vector3(0.3f, 0, 0);
        Engine.Run(1.5f);
        Transform cam = pm.carCamera.transform;
        Assert.True(cp.transform.position.x > 6f);
        Assert.True(cp.transform.eulerAngles.y > 10f);
        Assert.Equal(10f, pm.carCamera.offset_x);
        Assert.True(cam.position.x > cp.transform.position.x + 5f);
        // The camera stays 7 behind the car in z, checked to one decimal, while its offset_x
        // pushes it more than 5 to the car's side.
        Assert.Equal(cp.transform.position.z - 7f, cam.position.z, 1);
        Assert.Equal(1f, cp.fx_sound_skratch.volume);
        // Scraping the road border plays the scratch sound at full volume but adds no damage.
        Assert.Equal(0f, cp.damage_velox);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // Driving slowly fills the busted meter (bar and danger music show), driving fast drains it, a full meter busts the car.
    public void Busted()
    {
        PlayManager pm = Intro();
        CarPlayer cp = pm.palyer_car;
        GfxManager gfx = pm.gfxManager;
        Game.Press("brake");
        // Holding the brake keeps the car slow enough to fill the meter past 0.66 within the 6
        // allowed.
        Assert.True(Game.RunUntil(() => pm.busted_value > 0.66f, 6));
        Engine.Run(0.5f);
        Assert.True(gfx.basted_root.gameObject.activeSelf);
        Assert.Equal(1f, gfx.basted_root.alpha);
        Assert.Equal(pm.busted_value, gfx.basted_bar.value);
        // While the meter shows, the danger track plays at full volume and the music is silent.
        Assert.Equal(1f, cp.track_danger.volume);
        Assert.Equal(0f, cp.track_music.volume);

        Game.Press("brake", false);
        Drive(cp, 80f);
        float full = pm.busted_value;
        Engine.Run(0.5f);
        // At 80 the drain is 0.7 per second scaled by 0.15, so 0.5 s lowers the meter by about
        // 0.0525, more than the 0.04 checked.
        Assert.True(pm.busted_value < full - 0.04f);
        Assert.False(cp.wrecked);

        // Stopping and braking again lets the meter reach 1, which wrecks the car.
        Drive(cp, 0f);
        Game.Press("brake");
        Assert.True(Game.RunUntil(() => cp.wrecked, 5));
        Assert.Equal(1f, pm.busted_value);
        Engine.Run(0.5f);
        Assert.Equal(1f, cp.track_danger.volume);
        // After the bust, the meter bar starts fading while the danger track stays at full volume.
        Assert.True(gfx.basted_root.alpha < 1f);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // PlayManager.Update's busted meter: drain -0.7 at 70+, linear to 0 at 40; below 40 a 0.5 s delay, then the power curve.
    public void BustedMeterRule()
    {
        PlayManager pm = Intro();
        CarPlayer cp = pm.palyer_car;
        // A hold of 0.1 at 80 is enough to read the capped drain of -0.7 exactly.
        Drive(cp, 80f, 0.1f);
        Assert.Equal(-0.7f, pm.busted_gravity);
        // 55 lies between 40 and 70, so the linear rule gives -0.7 × (55 − 40) / 30 = -0.35.
        Drive(cp, 55f);
        Assert.InRange(pm.busted_gravity, -0.36f, -0.34f);
        Drive(cp, 45f);
        float fast = pm.busted_gravity;
        // A hold of 0.4 below 40 is still inside the 0.5 s delay, so gravity keeps its value from
        // 45.
        Drive(cp, 20f, 0.4f);
        Assert.Equal(fast, pm.busted_gravity);
        // Another 0.1 passes the delay, and at speed 20 the curve gives about 0.69–0.7.
        Drive(cp, 20f, 0.1f);
        Assert.InRange(pm.busted_gravity, 0.69f, 0.7f);
        float before = pm.busted_value;
        Drive(cp, 20f, 0.2f);
        // Over a 0.2 hold the meter rises by about time × gravity × 0.15. The upper bound allows
        // 0.24 s because Drive's loop can overshoot hold by a step or two.
        Assert.InRange(pm.busted_value - before, 0.2f * 0.69f * 0.15f, 0.24f * 0.7f * 0.15f);
        Drive(cp, 0f, 0.1f);
        // At a standstill, the curve's gravity is about 1.46.
        Assert.InRange(pm.busted_gravity, 1.45f, 1.47f);
    }

    [Fact] // A hit adds damage and smoke; a violent one explodes, dents the hood, detaches the camera and shows the broken dashboard.
    public void DamageAndWreck()
    {
        PlayManager pm = Intro();
        CarPlayer cp = pm.palyer_car;
        // A hit at 8 gives about 400 damage, which is above the first smoke stage but short of a
        // wreck.
        Hit(pm, 8f);
        Assert.InRange(cp.damage_velox, 395f, 405f);
        Assert.True(cp.fx_engineSmoke_stage1.emit);
        Assert.False(cp.wrecked);
        Assert.False(pm.gfxManager.dash_kmh_broken.gameObject.activeSelf);

        Hit(pm, 30f);
        Assert.True(cp.wrecked);
        Assert.True(cp.fx_engineExplosion.activeSelf);
        Assert.True(cp.fx_engineSmokeFatal.activeSelf);
        Assert.Equal(cp.hood_wreckedpos.localPosition, cp.hood_mesh.localPosition);
        // The dented instance mesh is compared vertex by vertex with the prefab's shared mesh.
        // This assumes both have the same vertex order and count, and at least one vertex must
        // have dropped more than 0.3 in y.
        Vector3[] dented = cp.hood_mesh.GetComponent<MeshFilter>().mesh.vertices;
        Vector3[] plain = pm.carPlayer_prfb[0].GetComponent<CarPlayer>().hood_mesh.GetComponent<MeshFilter>().sharedMesh.vertices;
        Assert.True(Enumerable.Range(0, plain.Length).Max(i => plain[i].y - dented[i].y) > 0.3f);
        Assert.True(pm.gfxManager.dash_kmh_broken.gameObject.activeSelf);
        Assert.True(pm.gfxManager.dash_rpm_broken.gameObject.activeSelf);
        Vector3 cam = pm.carCamera.transform.position;
        // Moving the wrecked car 20 ahead leaves the camera within 1 of its old z, showing that it
        // no longer follows.
        cp.transform.position += new Vector3(0, 0, 20f);
        Engine.Run(0.5f);
        Assert.InRange(pm.carCamera.transform.position.z, cam.z - 1f, cam.z + 1f);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // CarPlayer's damage stages: hits under 100 or on the side add nothing; over 300 smoke 1, over 700 smoke 2, over 1000 a wreck without explosion.
    public void DamageStages()
    {
        PlayManager pm = Intro();
        CarPlayer cp = pm.palyer_car;
        // At speed 1.5 the impact stays under the damage threshold.
        Hit(pm, 1.5f);
        Assert.Equal(0f, cp.damage_velox);
        // A hit on the car's side is not frontal, whatever the car's place on the road.
        Hit(pm, 8f, 6f);
        Assert.Equal(0f, cp.damage_velox);
        // Two frontal hits at 8 and 9 add up to 800–900, so stage 1 smoke gives way to stage 2.
        Hit(pm, 8f);
        Hit(pm, 9f);
        Assert.InRange(cp.damage_velox, 800f, 900f);
        Assert.False(cp.fx_engineSmoke_stage1.emit);
        Assert.True(cp.fx_engineSmoke_stage2.emit);
        Assert.False(cp.wrecked);
        // A third hit at 9 takes the total past the wreck limit; the fatal-collision effect shows,
        // but the explosion does not.
        Hit(pm, 9f);
        Assert.True(cp.wrecked);
        Assert.True(cp.fx_engineSmoke_stage2.emit);
        Assert.True(cp.fx_fatalCollision.activeSelf);
        Assert.False(cp.fx_engineExplosion.activeSelf);
    }

    [Fact] // Lifted off the road, the car shows a growing centre label that follows the centre anchor, refills NOS, and adds the time on landing.
    public void AirTime()
    {
        PlayManager pm = Intro();
        CarPlayer cp = pm.palyer_car;
        cp.nos_amount = 0.5f;
        // A 5-unit lift is enough for in_air to be set within 0.4.
        cp.transform.position += Vector3.up * 5f;
        Engine.Run(0.4f);
        Assert.True(cp.in_air);
        // Exactly one active label may follow a target, and it is the centre bonus anchor.
        UI_SpawnAtPos label = Labels().Single(l => l.follow);
        Assert.Same(cp.hud_trg_hud_bonus_Center, label.target);
        // The label reads like "+N$", so the sign and currency mark are trimmed before parsing.
        int early = int.Parse(label.lable.text.Trim('+', '$'));
        Assert.True(early > 0);
        Assert.Equal(0f, pm.stats_airTime);

        Assert.True(Game.RunUntil(() => !cp.in_air, 1f));
        // One more step lets the landing update the label and the stats.
        Engine.Step();
        // Landing adds more than 40 to the label's value.
        Assert.True(int.Parse(label.lable.text.Trim('+', '$')) > early + 40);
        // Air time is added to stats_airTime only on landing, after which stats_airTime_single is
        // reset to zero.
        Assert.InRange(pm.stats_airTime, 0.9f, 1.1f);
        Assert.Equal(0f, pm.stats_airTime_single);
        // A one-second jump refills NOS from 0.5 to about 0.8.
        Assert.InRange(cp.nos_amount, 0.75f, 0.85f);
        Engine.Run(1.5f);
        // Uses Unity's overloaded equality, which reports a destroyed object as null.
        Assert.True(label == null);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // After a wreck the showroom opens, incomes count up, the session gets the shown total and keeps totals and bests; jump time has one decimal; an ad delays the bottom panel.
    public void Results()
    {
        PlayManager pm = Intro();
        CarPlayer cp = pm.palyer_car;
        GfxManager gfx = pm.gfxManager;
        SessionManager s = SessionManager.instance;
        // An interval of zero makes the results screen's interstitial due immediately.
        s.ads_interestials_interval = 0f;
        Drive(cp, 0f);
        cp.OnBusted();
        // The stats are written after OnBusted, so the results screen reads these values.
        pm.stats_distance = 1000f;
        pm.stats_overtake_count = 3;
        pm.stats_airTime = 12.75f;
        pm.stats_destructions = 2;
        Assert.True(Game.RunUntil(() => gfx.showroom.activeSelf, 4f));
        float opened = Time.time;
        Assert.False(gfx.world.activeSelf);
        Assert.False(gfx.ui_root_guiMain.activeSelf);
        Assert.True(gfx.showroom_gui.activeSelf);
        Assert.Equal(gfx.vechicle_pos_show.position, cp.transform.position);
        // The shown distance, 650, differs from stats_distance. Totals, bests and the distance
        // income all use the shown figure.
        Assert.Equal("650 m.", gfx.st_distance_value.text);
        Assert.Equal("3", gfx.st_overtakes_value.text);
        // 12.75 displays as "12.7 s.", with one decimal.
        Assert.Equal("12.7 s.", gfx.st_jump_value.text);
        Assert.Equal("2", gfx.st_demolitions_value.text);
        // The incomes add up: 325 for 650 m, 45 for 3 overtakes, 1275 for 12.75 s of jump and 100
        // for 2 demolitions, totalling 1745, which is also saved to prefs.
        Assert.Equal(325 + 45 + 1275 + 100, s.money);
        Assert.Equal(1745, PlayerPrefs.GetInt("money"));
        Assert.Equal(650, s.totals_distance);
        Assert.Equal(650, s.best_distance);
        Assert.Equal(2, s.best_demolitions);
        Assert.Equal(12.75f, s.totals_JumpTime);
        Assert.True(AdNetwork.interstitial_showing);

        // The income counters animate until the total reads "+1,745$", with comma grouping.
        Assert.True(Game.RunUntil(() => gfx.st_money_income_total_lable.text == "+1,745$", 4f));
        Assert.Equal("+325$", gfx.st_distance_income.text);
        Assert.Equal("+45$", gfx.st_overtakes_income.text);
        Assert.Equal("+1,275$", gfx.st_jump_income.text);
        Assert.Equal("+100$", gfx.st_demolitions_income.text);
        // The count-up finishes 2–3.4 after the showroom opens.
        Assert.InRange(Time.time - opened, 2f, 3.4f);
        Assert.False(gfx.showroom_panel_bottom.gameObject.activeSelf);
        Assert.True(Game.RunUntil(() => gfx.showroom_panel_bottom.gameObject.activeSelf, 1f));
        // The bottom panel appears only 3.5–3.6 after the showroom opens, later than the count-up.
        Assert.InRange(Time.time - opened, 3.5f, 3.6f);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // Pause stops the race, resume goes on; from the pause screen retry reloads the race and exit loads the garage and shows the forced ad.
    public void PauseRetryExit()
    {
        PlayManager pm = Intro();
        GfxManager gfx = pm.gfxManager;
        Transform car = pm.palyer_car.transform;
        // The pause button is simulated by broadcasting its message to every object.
        Engine.SendToAll("OnButtonPause");
        float z = car.position.z;
        Engine.Run(0.5f);
        Assert.True(pm.paused);
        // While paused, the car's z must not change at all.
        Assert.Equal(z, car.position.z);
        Assert.True(gfx.ui_root_pauseScreen.activeSelf);
        Assert.False(gfx.ui_root_guiMain.activeSelf);
        Engine.SendToAll("OnButtonResume");
        Engine.Run(0.2f);
        Assert.False(pm.paused);
        Assert.True(car.position.z > z + 4f);
        Assert.False(gfx.ui_root_pauseScreen.activeSelf);
        Assert.True(gfx.ui_root_guiMain.activeSelf);

        Engine.SendToAll("OnButtonPause");
        Engine.SendToAll("OnButtonRetry");
        // Retry reloads the scene; the old manager then compares equal to null through Unity's
        // destroyed-object equality.
        Assert.True(Game.RunUntil(() => pm == null, 1f));
        Engine.Step();
        Assert.Equal(2, Application.loadedLevel);
        pm = Game.Find<PlayManager>("_System");
        Assert.True(pm.intro_mode);
        // A retry counts as a second game start.
        Assert.Equal(2, SessionManager.instance.stat_gamestarts);

        // A zero forced interval makes the exit's forced ad due at once.
        SessionManager.instance.ads_interestials_interval_forced = 0f;
        Engine.SendToAll("OnButtonPause");
        Engine.SendToAll("OnButtonExit");
        Assert.True(Game.RunUntil(() => Application.loadedLevel == 1, 1f));
        Assert.Equal("menu_garage", Application.loadedLevelName);
        Assert.True(AdNetwork.interstitial_showing);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // Distance digits with 'o' for zero, NOS gauge, damage signs, bonus labels at the L and R anchors, brake flares on their lights.
    public void Hud()
    {
        PlayManager pm = Intro();
        CarPlayer cp = pm.palyer_car;
        GfxManager gfx = pm.gfxManager;
        // Two overtakes with side arguments 1 and 0 give one bonus label at each side anchor.
        pm.OnOvertake(30f, 1, "car");
        pm.OnOvertake(30f, 0, "car");
        pm.stats_distance = 1000f;
        cp.nos_amount = 0.6f;
        cp.damage_velox = 400f;
        Game.Press("brake");
        Engine.Step();
        Assert.Equal(new[] { "o", "5", "6" }, gfx.meterBox.Take(3).Select(l => l.text));
        Engine.Run(0.2f);
        // The gauge fill is not the raw amount: NOS 0.6 gives a fill of 0.325.
        Assert.Equal(0.325f, gfx.nos_sprite.fillAmount, 3);
        Assert.Equal(1f, gfx.dashboard_trg[0].alpha);
        // Damage of 400 lights only the first damage sign, at full alpha and with green 0.38; the
        // second stays hidden.
        Assert.Equal(0.38f, gfx.dashboard_trg[0].color.g, 2);
        Assert.Equal(0f, gfx.dashboard_trg[1].alpha);

        UI_SpawnAtPos[] labels = Labels();
        UI_SpawnAtPos right = labels.Single(l => l.target == cp.hud_trg_hud_bonus_R);
        UI_SpawnAtPos left = labels.Single(l => l.target == cp.hud_trg_hud_bonus_L);
        Assert.Equal("+15$", right.lable.text);
        Assert.True(right.transform.position.x > left.transform.position.x);
        // After 0.2 the label has already started fading.
        Assert.True(right.lable.alpha < 1f);

        UI_FollowOnScreen flareL = gfx.fx_stoplight_flares[0], flareR = gfx.fx_stoplight_flares[1];
        Assert.True(flareL.gameObject.activeSelf);
        Assert.True(flareL.GetComponent<UIPanel>().alpha > 0.5f);
        // Each brake flare follows its own light, so the left one stays to the left of the right
        // one.
        Assert.True(flareL.transform.position.x < flareR.transform.position.x);
        Engine.Run(1f);
        // One more second removes every bonus label.
        Assert.Empty(Labels());
        Assert.Equal(0, Engine.errors);
    }
}
