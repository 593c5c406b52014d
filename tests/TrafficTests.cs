using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TrafficTests
{
    static PlayManager Calm(int seed = 1)
    {
        var pm = Game.Race(seed);
        var g = Game.Find<GfxManager>("GfxManager");
        g.intro_distance = 1e6f;
        foreach (var c in g.copcars_intro) c.SetActive(false);
        Engine.Run(0.04f);
        return pm;
    }

    static tCar Put(RoadManager rm, int lane, float off, float speed, int reloc = 0)
    {
        Assert.True(rm.Car_to_Road(false, lane, off, speed, reloc, 0f));
        return rm.trafficRoad.Last(c => c != null);
    }

    static void Move(PlayManager pm, float x, float z)
    {
        var t = pm.palyer_car.transform;
        t.position = new Vector3(x, t.position.y, z);
    }

    static int Lane(float x) { return System.Array.FindIndex(Levels.Lanes, l => Mathf.Abs(l - x) < 0.05f); }

    [Fact] // A car holds its speed, changes lane with its indicator (down to lane 0 too), steers around an obstacle (sideways speed capped leftwards too); a car closing in brakes with brake lights, for the nearest of its rays' hits
    public void TrafficCarDrives()
    {
        var rm = Calm().roadManager;
        var a = Put(rm, 2, 0f, 15f, 1);
        var c = Put(rm, 0, 0f, 15f);
        Put(rm, 0, 12f, 5f);
        Engine.Run(1f);
        Assert.True(a.signal_side_R.activeSelf && !a.signal_side_L.activeSelf && a.rigidbody.velocity.x > 0f);
        Assert.True(c.signal_stopBack.renderer.material.color.a > a.signal_stopBack.renderer.material.color.a + 0.01f);
        Assert.True(Game.RunUntil(() => !a.relocating, 5f));
        Assert.InRange(a.transform.position.x, 4.85f, 5.65f);
        Assert.InRange(a.rigidbody.velocity.z, 14.5f, 15.5f);
        float z = a.transform.position.z;
        rm.RoadObstaclesAdd(z + 15f, z + 20f, 20f, 3);
        Engine.Run(1f);
        Assert.True(a.relocating && a.signal_side_L.activeSelf && a.rigidbody.velocity.x < 0f);
        float vx = 0f;
        Assert.True(Game.RunUntil(() => { vx = Mathf.Min(vx, a.rigidbody.velocity.x); return !a.relocating; }, 5f));
        Assert.InRange(vx, -1.1f, -0.9f);
        // A change into lane 0 leaves the car in lane 0.
        var e = Put(rm, 1, 0f, 15f, -1);
        Assert.True(Game.RunUntil(() => !e.relocating, 5f));
        Assert.Equal(0, e.current_line);
        // The nearest of the forward rays' hits counts: a slow car 3 ahead, a farther one seen by the right ray only.
        var b = Put(rm, 1, 0f, 15f);
        var near = Put(rm, 1, 30f, 1f);
        var far = Put(rm, 1, 60f, 1f);
        Vector3 front = b.transform.position + new Vector3(0, 0, b.car_lenght / 2f);
        near.transform.position = front + new Vector3(0, 0, 3f + near.car_lenght / 2f);
        far.transform.position = front + new Vector3(1.2f, 0, 8f + far.car_lenght / 2f);
        Engine.Step();
        Assert.InRange(b.obstacle_distance, 2.5f, 3.1f);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // Pushed by the player a car stops with hazards, is dented, dissolves after 2 s, and is mended on reuse
    public void TrafficCarCrash()
    {
        var pm = Calm();
        var d = Put(pm.roadManager, 0, 0f, 10f);
        d.transform.position = pm.palyer_car.transform.position + new Vector3(0.6f, 0, 6f);
        var mesh = d.tcarDamage.DeformMeshes[0].mesh;
        var v0 = mesh.vertices;
        Engine.Run(0.5f);
        Assert.True(d.emergency_stop && d.signal_current_mode == 2 && d.signal_side_L.activeSelf && d.signal_side_R.activeSelf);
        Assert.NotEqual(v0, mesh.vertices);
        Engine.Run(1.5f);
        Assert.True(d.gameObject.activeSelf && d.colliders[0].enabled);
        Assert.True(Game.RunUntil(() => !d.gameObject.activeSelf, 3f));
        Assert.False(d.colliders[0].enabled);
        d.ReadyCar();
        Assert.Equal(v0, mesh.vertices);
        Assert.True(d.colliders[0].enabled && !d.emergency_stop);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // Passing a car close and fast counts, shows +15$ at its side and fills NOS; passing a cop counts too
    public void Overtakes()
    {
        var pm = Calm();
        var rm = pm.roadManager;
        var p = pm.palyer_car;
        p.nos_amount = 0.5f;
        var e = Put(rm, 2, 0f, 0f);
        e.transform.position = p.transform.position + new Vector3(1.75f, 0, 15f);
        Assert.True(Game.RunUntil(() => pm.stats_overtake_count == 1, 2f));
        var l = Object.FindObjectsOfType<UI_SpawnAtPos>().Single();
        Assert.True(l.text == "+15$" && l.target == p.hud_trg_hud_bonus_R);
        Assert.Equal(0.55f, p.nos_amount, 3);
        Assert.True(rm.Copcar_to_Road(1, 10f));
        var cop = rm.copcarRoad.First(c => c != null);
        cop.transform.position = p.transform.position + new Vector3(-1.75f, 0, 12f);
        Assert.True(Game.RunUntil(() => pm.stats_overtake_count == 2, 2f));
        Assert.Contains(Object.FindObjectsOfType<UI_SpawnAtPos>(), x => x.text == "+15$" && x.target == p.hud_trg_hud_bonus_L);
        var f = Put(rm, 2, 0f, 10f);
        f.transform.position = p.transform.position + new Vector3(1.75f, 0, 15f);
        Engine.Run(2f);
        Assert.Equal(2, pm.stats_overtake_count);
        Assert.False(p.wrecked);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // Map traffic fills the lanes at the activation horizon as the player drives; cars past the horizons go back to the pool
    public void MapTraffic()
    {
        var pm = Game.Race(1);
        var rm = pm.roadManager;
        Game.Press("accel");
        var placed = new List<tCar>();
        var lanes = new HashSet<float>();
        tCar gone = null;
        Assert.True(Game.RunUntil(() =>
        {
            foreach (var c in rm.trafficRoad)
                if (c != null && !placed.Contains(c))
                {
                    placed.Add(c);
                    lanes.Add(c.transform.position.x);
                    Assert.InRange(c.transform.position.z + c.car_lenght / 2f - rm.avtivation_hor, -1.2f, 0f);
                }
            return (gone = placed.FirstOrDefault(c => !c.gameObject.activeSelf)) != null;
        }, 10f));
        Assert.True(placed.Count >= 4 && lanes.Count >= 3);
        Assert.True(gone.transform.position.z < rm.traffic_hor_down && rm.trafficPool.Contains(gone));
        Assert.Equal(20, rm.trafficPool.Count(c => c != null) + rm.trafficRoad.Count(c => c != null));
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // Map traffic, then one pattern's cars at its tBox lanes and offsets, then map traffic again
    public void PatternTraffic()
    {
        var pm = Game.Race(1);
        pm.flow_min = 120f; pm.flow_max = 121f; pm.module_min = pm.module_max = 1;
        var rm = pm.roadManager;
        Game.Press("accel");
        var placed = new List<(int mode, float x, float front)>();
        for (int i = 0; i < 400; i++)
        {
            var before = rm.trafficRoad.Where(c => c != null).ToList();
            int mode = pm.trafficCurrentMode;
            float hor = rm.avtivation_hor;
            Engine.Step();
            foreach (var c in rm.trafficRoad)
                if (c != null && !before.Contains(c)) placed.Add((mode, c.transform.position.x, c.transform.position.z + c.car_lenght / 2f - hor));
        }
        int a = placed.FindIndex(x => x.mode == 1), b = placed.FindLastIndex(x => x.mode == 1);
        Assert.True(a > 0 && b > a && b < placed.Count - 1);
        var pat = pm.trafficModule.t_pattern.Single(t => t.last_time > 0f);
        for (int i = a; i <= b; i++)
        {
            var box = pat.t_box.Single(t => Mathf.Abs(t.transform.position.x - placed[i].x) < 0.01f);
            Assert.InRange(placed[i].front - box.transform.localPosition.z, 0f, box.lenght_add);
        }
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // The player hitting a zone's end trigger moves on to the next zone: traffic and skid marks shift, station pumps are readied, obstacles placed and handed to RoadManager
    public void RoadZoneSwitch()
    {
        var pm = Calm();
        var rm = pm.roadManager;
        var st = Game.Find<RoadZone>("zone_station_A");
        st.zone_last_time = -100f;
        st.gasAutomats[0].mesh.SetActive(false);
        pm.stats_distance = 100f;
        var sk = Game.Find<Skidmarks>("Skidmarks");
        Game.Press("brake");
        Engine.Run(0.5f);
        Game.Press("brake", false);
        Assert.True(sk.count > 0);
        float mark = sk.marks[0].pos.z;
        Move(pm, 0f, 596f);
        var car = Put(rm, 3, 0f, 10f);
        car.transform.position = new Vector3(5.25f, 0f, 620f);
        Engine.Step();
        Assert.Same(st, pm.road_zone_current);
        Assert.Equal(2400f, pm.trfficRoot.position.z);
        Assert.Equal(mark + 2400f, sk.marks[0].pos.z, 3);
        Assert.InRange(car.transform.position.z, 3020f, 3020.5f);
        Assert.True(car.gameObject.activeSelf && st.gasAutomats[0].mesh.activeSelf);
        var obs = pm.obstacle_road.Where(o => o != null && o.gameObject.activeSelf).ToList();
        Assert.True(obs.Count > 3);
        Assert.All(obs, o => Assert.True(rm.RoadObstacleCheck(o.p0.position.z, o.p1.position.z, Lane(o.transform.position.x))));
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // A gas pump pays +50$, shakes and explodes; props shrink to smoke and come back; the repair power-up mends; chance 0 never spawns a pump, 100 always
    public void RoadsideObjects()
    {
        var pm = Calm();
        var p = pm.palyer_car;
        var cam = pm.carCamera.transform;
        var pump = Game.Find<RoadZone>("zone_station_A").gasAutomats[0];
        pump.transform.position = p.transform.position + Vector3.forward * 15f;
        var props = pm.obstacle_pool.First(o => o.name == "obstacle_props_0");
        var repair = pm.obstacle_pool.First(o => o.name == "obstacle_repair");
        foreach (var o in new[] { props, repair })
        {
            o.transform.position = p.transform.position + Vector3.forward * (o == props ? 35f : 55f);
            o.Prepare();
            o.gameObject.SetActive(true);
        }
        p.damage_velox = 500f;
        p.fx_engineSmoke_stage1.emit = true;
        p.nos_amount = 0.5f;
        Assert.True(Game.RunUntil(() => pm.stats_destructions == 1, 1f));
        Assert.True(pump.fx_explosion.activeSelf && !pump.mesh.activeSelf && p.nos_amount > 0.79f);
        Assert.NotEqual(p.transform.position.z - 7f, cam.position.z, 3);
        Assert.Contains(Object.FindObjectsOfType<UI_SpawnAtPos>(), l => l.text == "+50$");
        var prop = props.explodables_root.GetChild(1);
        Assert.True(Game.RunUntil(() => prop.localScale.x < 0.5f, 1.5f));
        Assert.True(pm.fx_obstacle_explodeSmoke.particleCount >= 5);
        Assert.True(Game.RunUntil(() => !prop.gameObject.activeSelf, 0.5f));
        Assert.True(Game.RunUntil(() => !repair.powerup_repair.activeSelf, 1.5f));
        Assert.True(p.damage_velox == 0f && !p.fx_engineSmoke_stage1.emit && !p.wrecked);
        props.gameObject.SetActive(false);
        props.Prepare();
        props.gameObject.SetActive(true);
        Assert.True(prop.gameObject.activeSelf && prop.localScale == Vector3.one && prop.GetComponent<Collider>().enabled);
        foreach (int chance in new[] { 0, 100 })
        {
            pump.chance = chance;
            for (int i = 0; i < 300; i++)
            {
                pump.Ready();
                Assert.Equal(chance == 100, pump.mesh.activeSelf);
            }
        }
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // Eleven wrecked cars start police mode: cops spawn on the emptied road in the player's lane and chase, the HUD flashes, it ends after suv_timePeriod, a cop stops on contact
    public void PoliceMode()
    {
        var pm = Game.Race(1);
        var rm = pm.roadManager;
        var fx = Game.Find<GfxManager>("GfxManager").copfx[0];
        var p = pm.palyer_car.transform;
        Game.Press("accel");
        Assert.True(Game.RunUntil(() => !pm.intro_mode, 4f));
        pm.suv_timePeriod = 1f;
        for (int i = 0; i < 10; i++) pm.OnTrafficCarWrecked();
        Engine.Step();
        Assert.False(pm.suv_attackMode);
        pm.OnTrafficCarWrecked();
        Engine.Step();
        float t0 = Time.time;
        Assert.True(pm.suv_attackMode);
        Assert.True(Game.RunUntil(() => rm.copcarRoad.Any(c => c != null), 0.5f));
        Assert.True(rm.traffic_road_empty);
        var cop = rm.copcarRoad.First(c => c != null);
        float dx = cop.transform.position.x - p.position.x;
        Assert.True(dx > -1.8f && dx < -1.7f && cop.rigidbody.velocity.z < 0f);
        var alphas = new HashSet<float>();
        for (int i = 0; i < 15; i++)
        {
            Engine.Step();
            Assert.True(fx.gameObject.activeSelf);
            alphas.Add(fx.alpha);
        }
        Assert.True(alphas.Count > 2);
        Assert.True(Game.RunUntil(() => !pm.suv_attackMode, 1f));
        Assert.InRange(Time.time - t0, 1f, 1.1f);
        Engine.Step();
        Assert.False(fx.gameObject.activeSelf);
        Assert.True(Game.RunUntil(() => cop.ccontrol.handbrakeInput == 1f, 3f));
        Assert.True(cop.ccontrol.motorInput == 0f && cop.transform.position.x - p.position.x > dx + 0.5f);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // trigger_fade fades the sun to its preset and back, trigger_fadetop fades the top sprite until every channel reaches its preset, trigger_campath sets the camera's dolly offset
    public void ColourTriggers()
    {
        var pm = Calm();
        var sun = pm.global_SUN;
        var gfx = Game.Find<GfxManager>("GfxManager");
        Move(pm, 0f, 146f);
        Engine.Run(0.2f);
        Assert.True(sun.color != pm.global_color_preset[0] && sun.color != pm.global_color_preset[1]);
        Engine.Run(0.3f);
        Assert.Equal(pm.global_color_preset[1], sun.color);
        Move(pm, 3f, 290f);
        Engine.Step();
        Assert.Equal(10f, pm.carCamera.offset_x);
        Engine.Run(0.5f);
        Assert.Equal(6f, pm.carCamera.offset_x);
        Move(pm, 0f, 396f);
        Engine.Run(0.5f);
        Assert.Equal(pm.global_color_preset[0], sun.color);
        Move(pm, 0f, 196f);
        Engine.Run(5f);
        Color top = gfx.fadetop_sprite.color, trg = gfx.fadetop_color[1];
        Assert.True(Mathf.Abs(top.r - trg.r) < 0.01f && Mathf.Abs(top.g - trg.g) < 0.01f && Mathf.Abs(top.b - trg.b) < 0.01f);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // The smoke trail puffs at its spot, the exhaust smoke moves with a zone shift, cop sirens alternate red and blue
    public void Effects()
    {
        var pm = Game.Race(1);
        var trail = Game.Find<ParticleEmitter>("fx_smoketrail");
        var siren = Game.Find<CopCarSiren>("intro_cop_0");
        var exhaust = pm.palyer_car.GetComponentInChildren<ParticleSystem>();
        var seen = new HashSet<bool>();
        for (int i = 0; i < 50; i++)
        {
            Engine.Step();
            bool red = siren.siren_mesh_red.renderer.sharedMaterial == siren.siren_red_on;
            Assert.Equal(red, siren.siren_mesh_blue.renderer.sharedMaterial == siren.siren_blue_off);
            Assert.True(red == siren.siren_glow_red.activeSelf && red != siren.siren_glow_blue.activeSelf);
            seen.Add(red);
        }
        Assert.Equal(2, seen.Count);
        Assert.InRange(trail.particleCount, 8, 13);
        Assert.All(trail.particles, q => Assert.Equal(trail.transform.position, q.position));
        var before = new ParticleSystem.Particle[exhaust.particleCount];
        exhaust.GetParticles(before);
        Assert.True(before.Length > 5);
        float root = pm.trfficRoot.position.z;
        Game.Find<ZoneActivator>("ZoneActivator").ZoneActivate(pm.road_zone_current.section_end.gameObject);
        float shift = pm.trfficRoot.position.z - root;
        Assert.NotEqual(0f, shift);
        var after = new ParticleSystem.Particle[exhaust.particleCount];
        exhaust.GetParticles(after);
        Assert.Equal(before.Select(q => q.position.z + shift), after.Select(q => q.position.z));
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // TrafficFlow queues pooled cars per lane at its horizon; TrafficGenerator builds a car wall spaced by each car's own length, of any size, clear of the lane change either way
    public void OtherGenerators()
    {
        var pm = Calm();
        var flow = (TrafficFlow)Levels.OtherTraffic("flow");
        var gen = (TrafficGenerator)Levels.OtherTraffic("walls");
        Assert.True(flow.car_player == pm.palyer_car && gen.car_player == pm.palyer_car);
        flow.min_speed = gen.tWall_genMinSeed = 20f;
        gen.tWall_int_min = gen.tWall_int_max = 20f;
        float hor = pm.carCamera.transform.position.z + flow.horison_end_offcet;
        Engine.Step();
        var cars = flow.trafficPoolRoot.GetComponentsInChildren<tCar>();
        Assert.Equal(4, cars.Length);
        Assert.All(cars, c => Assert.Equal(hor + 2.2f, c.transform.position.z, 1));
        Assert.Equal(Levels.Lanes, cars.Select(c => c.transform.position.x).OrderBy(x => x));
        tCar next = null;
        Assert.True(Game.RunUntil(() => (next = flow.trafficPoolRoot.GetComponentsInChildren<tCar>().Except(cars).FirstOrDefault()) != null, 2f));
        var lead = cars.Single(c => c.transform.position.x == next.transform.position.x);
        Assert.True(next.transform.position.z - lead.transform.position.z > flow.tcar_offcet_min + 4.4f);
        var wall = Object.FindObjectsOfType<tCar>().Where(c => c.name.StartsWith("tcar_prefab")).OrderBy(c => c.transform.position.z).ToList();
        Assert.Contains(wall, c => c.car_lenght == 8f);
        foreach (var lane in wall.GroupBy(c => c.transform.position.x))
        {
            var l = lane.ToList();
            for (int i = 1; i < l.Count; i++)
                Assert.InRange(l[i].transform.position.z - l[i - 1].transform.position.z - (l[i].car_lenght + l[i - 1].car_lenght) / 2f, gen.tcar_offcet_min - 0.01f, gen.tcar_offcet_max + 0.01f);
        }
        // Walls of more than twenty cars; the change's end lane and the lanes it crosses end before it, leftwards too.
        gen.tWall_h_min = gen.tWall_h_max = 200f;
        int leftwards = 0, most = 0;
        for (int k = 0; k < 30 && leftwards == 0; k++)
        {
            foreach (var c in wall) c.transform.position += Vector3.back * 1000f;
            Assert.True(Game.RunUntil(() => wall[0] == null, 2f));
            wall = gen.traffic_root.GetComponentsInChildren<tCar>().Where(c => c.name.StartsWith("tcar_prefab")).ToList();
            most = Mathf.Max(most, wall.Count);
            var marks = gen.traffic_root.Cast<Transform>().Where(t => t.name == "Cube").OrderBy(t => t.localPosition.z).ToList();
            int from = Lane(marks[marks.Count - 2].localPosition.x), to = Lane(marks[marks.Count - 1].localPosition.x);
            float limit = marks[marks.Count - 2].localPosition.z - gen.safeDist_min;
            foreach (var c in wall)
            {
                int l = Lane(c.transform.localPosition.x);
                if (l == to || (l > Mathf.Min(from, to) && l < Mathf.Max(from, to)))
                    Assert.True(c.transform.localPosition.z + c.car_lenght / 2f < limit);
            }
            if (from - to > 1) leftwards++;
        }
        Assert.Equal(1, leftwards);
        Assert.True(most > 20);
        Assert.Equal(0, Engine.errors);
    }

    [Fact] // RoadManager refuses a car on a bridge's lane 3, on the reserved lane, too close behind the lane's nearest car, or on an obstacle span; cops likewise
    public void RoadManagerRefusals()
    {
        var pm = Calm();
        var rm = pm.roadManager;
        var zone = pm.road_zone_current;
        zone.brige_zone = true;
        Assert.False(rm.Car_to_Road(false, 3, 0f, 10f, 0, 0f));
        Assert.False(rm.Copcar_to_Road(3, 10f));
        zone.brige_zone = false;
        zone.reserved_line = 3;
        Assert.False(rm.Car_to_Road(false, 3, 0f, 10f, 0, 0f));
        zone.reserved_line = -1;
        Put(rm, 0, 0f, 10f);
        Assert.False(rm.Car_to_Road(false, 0, 0f, 10f, 0, 0f));
        Assert.False(rm.Copcar_to_Road(0, 10f));
        Assert.True(rm.Car_to_Road(false, 0, 10f, 10f, 0, 0f));
        rm.RoadObstaclesAdd(rm.avtivation_hor + 20f, rm.avtivation_hor + 25f, 20f, 1);
        Assert.False(rm.Car_to_Road(false, 1, 5f, 10f, 0, 0f));
        Assert.False(rm.Copcar_to_Road(1, 10f));
        Assert.True(rm.Car_to_Road(false, 1, 0f, 10f, 0, 0f));
        Assert.True(rm.Copcar_to_Road(3, 10f));
    }

    [Fact] // RoadObstacleCheck: overlap with a span or its safe zone on that lane (touching is not), a bridge's lane 3 always; RoadObstacleDistance: to the nearest start ahead, 999 for none
    public void RoadObstacleRules()
    {
        var pm = Calm();
        var rm = pm.roadManager;
        rm.RoadObstaclesAdd(100f, 110f, 20f, 1);
        rm.RoadObstaclesAdd(150f, 152f, 20f, 1);
        Assert.True(rm.RoadObstacleCheck(85f, 90f, 1));
        Assert.True(rm.RoadObstacleCheck(109f, 115f, 1));
        Assert.False(rm.RoadObstacleCheck(70f, 80f, 1));
        Assert.False(rm.RoadObstacleCheck(110f, 125f, 1));
        Assert.False(rm.RoadObstacleCheck(85f, 90f, 2));
        Assert.Equal(10f, rm.RoadObstacleDistance(1, 90f));
        Assert.Equal(45f, rm.RoadObstacleDistance(1, 105f));
        Assert.Equal(999f, rm.RoadObstacleDistance(1, 150f));
        Assert.Equal(999f, rm.RoadObstacleDistance(2, 90f));
        pm.road_zone_current.brige_zone = true;
        Assert.True(rm.RoadObstacleCheck(0f, 1f, 3));
        rm.RoadObstaclesClear();
        Assert.False(rm.RoadObstacleCheck(85f, 90f, 1));
        Assert.Equal(999f, rm.RoadObstacleDistance(1, 90f));
    }

    [Fact] // PlaceObstacles: none up to 80 distance; else from section_begin+144 to the end, none over a no-obstacle span, the reserved lane and a repeat of the lane before only after 10 missed draws
    public void PlaceObstaclesRules()
    {
        var pm = Calm();
        var st = Game.Find<RoadZone>("zone_station_A");
        pm.stats_distance = 80f;
        pm.OnRoadZoneSwitch(st);
        Assert.DoesNotContain(pm.obstacle_road, o => o != null && o.gameObject.activeSelf);
        pm.stats_distance = 81f;
        st.reserved_line = 2;
        int reserved = 0, same = 0;
        for (int k = 0; k < 5; k++)
        {
            pm.OnRoadZoneSwitch(st);
            var obs = pm.obstacle_road.Where(o => o != null && o.gameObject.activeSelf).OrderBy(o => o.p0.position.z).ToList();
            Assert.Equal(3144f, obs[0].p0.position.z, 2);
            for (int i = 0; i < obs.Count; i++)
            {
                float a = obs[i].p0.position.z, b = obs[i].p1.position.z;
                Assert.True(b < 3600f && (b <= 3280f || a >= 3340f));
                if (Lane(obs[i].transform.position.x) == 2) reserved++;
                if (i > 0 && a - obs[i - 1].p1.position.z < 60f && obs[i - 1].transform.position.x == obs[i].transform.position.x) same++;
            }
        }
        Assert.True(reserved <= 1 && same <= 1);
    }

    [Fact] // GetNextZone through ZoneActivate: an area gives only its own zones, and leaving it always passes its exit zone
    public void ZoneSequence()
    {
        var pm = Calm();
        var za = Game.Find<ZoneActivator>("ZoneActivator");
        int switches = 0;
        for (int i = 0; i < 30; i++)
        {
            int area = za.zone_current_area;
            za.ZoneActivate(pm.road_zone_current.section_end.gameObject);
            if (za.zone_current_area != area)
            {
                switches++;
                Assert.Same(za.zone_out[area], pm.road_zone_current);
            }
            else Assert.Contains(pm.road_zone_current, new[] { za.zone_stright[area], za.zone_station[area] });
        }
        Assert.True(switches >= 4);
    }

    [Fact] // TrafficMap fills every lane empty for 100 but the open ones: under 120 distance two neighbouring lanes (or lane 0 alone), later one at most
    public void TrafficMapOpenLanes()
    {
        for (int seed = 1; seed <= 4; seed++)
        {
            var pm = Calm(seed);
            var rm = pm.roadManager;
            pm.trafficMap.TryGenTraffic();
            var open = Enumerable.Range(0, 4).Except(rm.trafficRoad.Where(c => c != null).Select(c => Lane(c.transform.position.x))).ToList();
            Assert.True(open.SequenceEqual(new[] { 0 }) || open.Count == 2 && (open[1] - open[0] == 1 || open[1] - open[0] == 3));
            rm.AllCars_to_Pool();
            pm.stats_distance = 200f;
            pm.trafficMap.TryGenTraffic();
            Assert.True(rm.trafficRoad.Count(c => c != null) >= 3);
        }
    }

    [Fact] // RoadManager frees one lane when cars block all four inside its probe span (short of the last probe), none when three are blocked
    public void RoadManagerFreesALane()
    {
        var rm = Calm().roadManager;
        for (int i = 0; i < 3; i++) Put(rm, i, -25f, 25f);
        Engine.Step();
        Assert.Equal(3, rm.trafficRoad.Count(c => c != null));
        Put(rm, 3, -25f, 25f);
        Engine.Step();
        Assert.Equal(3, rm.trafficRoad.Count(c => c != null));
        Assert.Equal(17, rm.trafficPool.Count(c => c != null));
    }
}
