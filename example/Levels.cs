/*
 * Builds the game's three scenes entirely in code. Register records the server address and gives
 * Engine one builder per level. Each builder first makes a fresh SessionManager, then creates
 * GameObjects and components and fills their public fields with references to one another, so
 * later scripts find a connected scene. The highway builder goes in dependency order: managers
 * under _System, the world and traffic roots, the camera, road zones, triggers and effects, the
 * obstacle pool, traffic pools and patterns, spare traffic generators, the player car prefabs and
 * the HUD. OtherTraffic can run later to switch on one of the spare generators, and FlowMap reads
 * a greyscale PGM file into a texture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Builds the game's three levels in code, wired as the scene files would wire the scripts.
// Art is blank: a renderer with a plain material and a small box mesh.
public static class Levels
{
    /// <summary>
    /// The index of each name here is the index Register passes with it to Engine.RegisterLevel, so
    /// the order must stay in step with Register.
    /// </summary>
    public static readonly string[] Names = { "menu_intro", "menu_garage", "higtway_nevada" };
    /// <summary>
    /// Four lane centres along x, 3.5 apart and symmetric about 0. RoadManager, TrafficFlow and
    /// TrafficGenerator each get their own copy, and Pattern reads entries 0 to 3 by index.
    /// </summary>
    public static readonly float[] Lanes = { -5.25f, -1.75f, 1.75f, 5.25f };
    /// <summary>
    /// Defaults that Register overwrites when it gets a non-empty address. MenuIntro reads them
    /// when it builds RFC_Manager, so Register must run before level 0 is built.
    /// </summary>
    public static string serverHost = "127.0.0.1";
    public static int serverPort = 5127;
    /// <summary>
    /// The UI layer. Children made through Obj inherit it from their parent, the UI camera renders
    /// only this layer, and the scene cameras use mask 1, which is the Default layer only.
    /// </summary>
    const int UI = 5;
    /// <summary>
    /// Zone k starts at z = k × 3000, and its section_end sits 600 further on. Zone 2, for example,
    /// runs from 6000 to 6600, leaving wide gaps between areas.
    /// </summary>
    const float ZoneSpacing = 3000f, ZoneLength = 600f;

    public static void Register(string server)
    {
        if (!string.IsNullOrEmpty(server))
        {
            int i = server.LastIndexOf(':');
            serverHost = server.Substring(0, i);
            serverPort = int.Parse(server.Substring(i + 1));
        }
        // Each builder is handed over without being run. Engine calls it later by index or name,
        // and any call sees the host and port set above.
        Engine.RegisterLevel(0, Names[0], MenuIntro);
        Engine.RegisterLevel(1, Names[1], MenuGarage);
        Engine.RegisterLevel(2, Names[2], Highway);
    }

    // ---- small builders ----
    static GameObject Obj(string name, Transform parent, Vector3 pos, string tag = null)
    {
        // Every scene object is made here. When there is a parent, the object takes the parent's
        // layer, so anything under the UI root stays on layer 5 without setting it again.
        var g = new GameObject(name);
        if (parent != null) { g.transform.parent = parent; g.layer = parent.gameObject.layer; }
        // The position is set after parenting, so it is local to the parent. With no parent it is
        // a world position.
        g.transform.localPosition = pos;
        // A null tag leaves Unity's default tag in place.
        if (tag != null) g.tag = tag;
        return g;
    }

    static GameObject Obj(string name, Transform parent) { return Obj(name, parent, Vector3.zero); }

    /// <summary>
    /// Returns the same object so that creation and deactivation fit in one expression. Several
    /// fields are filled with objects that are built inactive and switched on later by other
    /// scripts.
    /// </summary>
    static GameObject Off(GameObject g) { g.SetActive(false); return g; }

    static BoxCollider Box(GameObject g, Vector3 center, Vector3 size, bool trigger = false)
    {
        // The center is relative to the object's own position. Callers pass zero when the collider
        // should match art placed on the same object.
        var b = g.AddComponent<BoxCollider>();
        b.center = center; b.size = size; b.isTrigger = trigger;
        return b;
    }

    /// <summary>
    /// Every call makes a new Material, so nothing built here shares a material unless the same
    /// instance is passed on.
    /// </summary>
    static Material Mat(string name, Color c) { var m = new Material(name); m.color = c; return m; }

    // Blank art: a renderer with a plain material; with a small box mesh where tCar_Damage deforms it.
    static GameObject Art(string name, Transform parent, Vector3 pos, Vector3 size, Material mat = null, bool mesh = false)
    {
        var g = Obj(name, parent, pos);
        // Without a material, each object gets its own grey one named after itself.
        g.AddComponent<MeshRenderer>().sharedMaterial = mat ?? Mat(name, Color.gray);
        if (!mesh) return g;
        var v = new Vector3[8];
        // Bit 0 of i picks x, bit 1 picks y and bit 2 picks z, each as ±0.5 scaled by size. For
        // example, i = 5 (binary 101) gives (+size.x/2, −size.y/2, +size.z/2), so the 8 corners
        // form a box centred on the object.
        for (int i = 0; i < 8; i++)
            v[i] = Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
        var m = new Mesh();
        m.name = name;
        m.vertices = v;
        // There are 36 indices, making 12 triangles: two for each of the box's six faces, built
        // from the corner numbers above.
        m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        // Normals and bounds are computed from the vertices just set, so the bounds span ±size/2
        // on each axis.
        m.RecalculateNormals();
        m.RecalculateBounds();
        // sharedMesh is used so that tCar_Damage can reach this mesh through the MeshFilter that
        // callers put in DeformMeshes.
        g.AddComponent<MeshFilter>().sharedMesh = m;
        return g;
    }

    static AudioSource Snd(string name, Transform parent, float volume = 1f)
    {
        var a = Obj(name, parent).AddComponent<AudioSource>();
        // Every source loops. Callers pass volume 0 for sounds that must start silent, such as the
        // scratch, danger and skid sounds.
        a.volume = volume; a.loop = true;
        return a;
    }

    static ParticleEmitter Emitter(string name, Transform parent, Vector3 pos)
    {
        var e = Obj(name, parent, pos).AddComponent<ParticleEmitter>();
        // Emitters start idle, and other scripts turn emission on when needed.
        e.emit = false;
        return e;
    }

    static UILabel Label(string name, Transform parent, string text = "")
    {
        var l = Obj(name, parent).AddComponent<UILabel>();
        l.text = text;
        return l;
    }

    static UISprite Sprite(string name, Transform parent, Color c)
    {
        var s = Obj(name, parent).AddComponent<UISprite>();
        s.color = c;
        return s;
    }

    static UIPanel Panel(string name, Transform parent, float alpha = 1f)
    {
        var p = Obj(name, parent).AddComponent<UIPanel>();
        p.alpha = alpha;
        return p;
    }

    // One UILabel per name, stored in the target's public field of that name.
    static void Labels(object target, Transform parent, params string[] names)
    {
        // Each name must match a public field on the target's own type. If it does not, GetField
        // returns null and the SetValue call throws. Every label starts with the text "0".
        foreach (string n in names) target.GetType().GetField(n).SetValue(target, Label(n, parent, "0"));
    }

    static Transform UiRoot()
    {
        // The UI root is a top-level object on layer 5, so every UI child made through Obj
        // inherits that layer.
        var ui = new GameObject("UI");
        ui.layer = UI;
        var cam = Obj("UICamera", ui.transform, new Vector3(0, 0, -10)).AddComponent<Camera>();
        // With orthographicSize 1, the camera's view is 2 units tall. Hud later scales the root by
        // 2 / Screen.height so that one local unit becomes one pixel. Depth 1 draws after the
        // scene cameras, which keep the default depth of 0, and the mask 1 << 5 (32) shows only
        // the UI layer.
        cam.orthographic = true; cam.orthographicSize = 1f; cam.cullingMask = 1 << UI; cam.depth = 1;
        return ui.transform;
    }

    static Fx_FadeSprite Fade(Transform ui, MenuShared shared)
    {
        // The fade screen sits under the UI root, keeps a link back to MenuShared, and uses a
        // black sprite on its own object.
        var g = Obj("fade_screen", ui);
        var f = g.AddComponent<Fx_FadeSprite>();
        f.menuShared = shared;
        f.sprite = g.AddComponent<UISprite>();
        f.sprite.color = Color.black;
        return f;
    }

    static MenuShared Menu(Transform ui)
    {
        // MenuShared is created first because Fade stores it. The loading label starts inactive.
        var shared = new GameObject("Menu").AddComponent<MenuShared>();
        shared.fade_screen = Fade(ui, shared);
        shared.load_lable = Off(Label("load_lable", ui, "Loading...").gameObject);
        return shared;
    }

    // The persistent session with one CarPlayerPrefs and three paint materials per car.
    static SessionManager Session()
    {
        // Each of the three level builders calls this, so every level build makes a new
        // SessionManager with two cars.
        var g = new GameObject("SessionManager");
        var s = g.AddComponent<SessionManager>();
        s.car_prefs = new CarPlayerPrefs[2];
        s.car_materials = new Material[6];
        for (int i = 0; i < 2; i++)
        {
            var p = Obj("car_prefs_" + i, g.transform).AddComponent<CarPlayerPrefs>();
            // Each array has five entries. Car 1's engine_perf is car 0's plus 0.5: 7.5, 8, 8.5,
            // 9, 9.5 against 7 to 9. The other arrays are the same for both cars.
            p.engine_perf = new[] { 7f + i * 0.5f, 7.5f + i * 0.5f, 8f + i * 0.5f, 8.5f + i * 0.5f, 9f + i * 0.5f };
            p.engine_nos = new[] { 9f, 9.5f, 10f, 10.5f, 11f };
            p.engine_com = new[] { 0.4f, 0.35f, 0.3f, 0.25f, 0.2f };
            p.brakes_perf = new[] { 4f, 6f, 8f, 10f, 12f };
            p.suspension_max = new[] { 1f, 1.1f, 1.2f, 1.3f, 1.4f };
            p.suspension_min = new[] { 0.8f, 0.9f, 1f, 1.1f, 1.2f };
            s.car_prefs[i] = p;
            // The three materials for car i sit at i × 3, i × 3 + 1 and i × 3 + 2. Car 1, for
            // example, uses body 3, body2 4 and windshield 5.
            s.car_materials[i * 3] = Mat("car" + i + "_body", i == 0 ? Color.red : Color.blue);
            s.car_materials[i * 3 + 1] = Mat("car" + i + "_body2", Color.white);
            s.car_materials[i * 3 + 2] = Mat("car" + i + "_windshield", new Color(0.2f, 0.2f, 0.3f, 0.5f));
        }
        return s;
    }

    // ---- level 0 ----
    static void MenuIntro()
    {
        // Level 0 is the only level that builds RFC_Manager, and it points it at the address that
        // Register recorded.
        Session();
        var rfc = new GameObject("RFC_Manager").AddComponent<RFC_Manager>();
        rfc.server_address = serverHost;
        rfc.server_port = serverPort;
        var ui = UiRoot();
        var shared = Menu(ui);
        // MenuIntro shares MenuShared's object and reuses the fade screen that Menu built.
        var intro = shared.gameObject.AddComponent<MenuIntro>();
        intro.fade_screen = shared.fade_screen;
        intro.screen_home = Obj("screen_home", ui);
        Label("title", intro.screen_home.transform, "HIGHWAY RACER");
        // The stats screen starts inactive. Its eight labels go into MenuIntro's fields of the
        // same names through reflection, so each name must exist as a public field on MenuIntro.
        intro.screen_stats = Off(Obj("screen_stats", ui));
        Labels(intro, intro.screen_stats.transform, "st_distance_total", "st_distance_best", "st_demolitions_total",
            "st_demolitions_best", "st_overtakes_total", "st_overtakes_best", "st_jump_total", "st_jump_best");
    }

    // ---- level 1 ----
    static void MenuGarage()
    {
        // The garage has no RFC_Manager. It has a session, the menu UI, a plain box to show and a
        // camera that orbits it.
        Session();
        var shared = Menu(UiRoot());
        var show = new GameObject("car_show");
        Art("body", show.transform, new Vector3(0, 0.8f, 0), new Vector3(1.8f, 1f, 4.4f));
        var cam = new GameObject("GarageCamera");
        cam.transform.position = new Vector3(0, 2, -6);
        cam.transform.rotation = Quaternion.Euler(15, 0, 0);
        // Mask 1 is the Default layer, so this camera never draws the layer-5 UI, which has its
        // own camera.
        cam.AddComponent<Camera>().cullingMask = 1;
        var orbit = cam.AddComponent<DragMouseOrbit>();
        orbit.target = show.transform;
        orbit.cam_dummy = cam.transform;
        orbit.distance = 6f;
        orbit.distanceMin = 3f;
        orbit.distanceMax = 10f;
        // The orbit's home is the camera's starting world position, (0, 2, −6).
        orbit.home_pos = cam.transform.position;
        var garage = shared.gameObject.AddComponent<MenuGarage>();
        garage.fade_screen = shared.fade_screen;
        garage.orbit = orbit;
    }

    // ---- level 2 ----
    static void Highway()
    {
        // The order matters for the wiring. The managers must exist before PlayManager and the
        // other scripts receive references to them, and the world, traffic root and camera must
        // exist before the zones, pools and HUD that refer to them.
        Session();
        var sys = new GameObject("_System");
        var pm = sys.AddComponent<PlayManager>();
        var rm = Obj("RoadManager", sys.transform).AddComponent<RoadManager>();
        var tmap = Obj("TrafficMap", sys.transform).AddComponent<TrafficMap>();
        var tmod = Obj("TrafficModule", sys.transform).AddComponent<TrafficModule>();
        var copman = Obj("CopcarsManager", sys.transform).AddComponent<CopcarsManager>();
        var za = Obj("ZoneActivator", sys.transform).AddComponent<ZoneActivator>();
        var gfx = Obj("GfxManager", sys.transform).AddComponent<GfxManager>();
        var gear = Obj("CarGearFx", sys.transform).AddComponent<CarGearFx>();
        // PlayManager holds a reference to every manager created as a child of _System.
        pm.roadManager = rm; pm.trafficMap = tmap; pm.trafficModule = tmod; pm.copcarManager = copman;
        pm.gfxManager = gfx; pm.gearFx = gear;
        pm.busted_factor = 0.15f;

        var world = new GameObject("World");
        var traffic = new GameObject("TrafficRoot").transform;
        var skid = new GameObject("Skidmarks").AddComponent<Skidmarks>();
        // These root objects get a component each and are not wired to anything else here.
        new GameObject("GoogleAnalytics").AddComponent<GoogleAnalytics>();
        new GameObject("TouchSense").AddComponent<TouchSense>();
        new GameObject("gui_misc").AddComponent<gui_misc>();
        pm.road_root = world;
        pm.trfficRoot = traffic;

        var sun = new GameObject("Sun").AddComponent<Light>();
        // There are three colour presets. The sun starts with preset 0, and the fade triggers
        // below switch to preset 1.
        pm.global_color_preset = new[] { new Color(1f, 0.96f, 0.88f), new Color(1f, 0.6f, 0.35f), new Color(0.55f, 0.65f, 1f) };
        sun.color = pm.global_color_preset[0];
        pm.global_SUN = sun;

        var camGo = new GameObject("RaceCamera");
        // The camera is tagged MainCamera so that it can be looked up by that tag.
        camGo.tag = "MainCamera";
        // The position is set before parenting. Unity keeps the world position when parenting, and
        // the traffic root is at the origin, so the local position is also (0, 3, −7).
        camGo.transform.position = new Vector3(0, 3, -7);
        // In the traffic root's frame, with the car it follows: TrafficFlow measures its horizon from the
        // camera's localPosition and places its cars (under the root, at its origin) by localPosition.
        camGo.transform.parent = traffic;
        // The race camera sees only the Default layer. The HUD has its own UI camera.
        camGo.AddComponent<Camera>().cullingMask = 1;
        pm.carCamera = camGo.AddComponent<CarCamera>();

        // Zones: area 0 (A) and area 1 (B), laid far apart along z; the initial one begins at z = 0.
        za.palyManager = pm; za.traffic_root = traffic.gameObject; za.skidmarks = skid;
        // Zone 0 starts at z 0, with a dirty strip between local z 450 and 480. The station is at
        // 3000, outA at 6000, straightB at 9000 and outB at 12000.
        var straightA = Zone(world.transform, "zone_straight_A", 0, za, 450f, 480f);
        var station = Zone(world.transform, "zone_station_A", 1, za);
        var outA = Zone(world.transform, "zone_out_A", 2, za);
        var straightB = Zone(world.transform, "zone_straight_B", 3, za);
        var outB = Zone(world.transform, "zone_out_B", 4, za);
        za.zone_stright = new[] { straightA, straightB };
        za.zone_out = new[] { outA, outB };
        // Area B has no station, and the tunnel and waterbridge arrays hold two null entries each.
        // Both the desert-in and desert-out zones belong to area A.
        za.zone_station = new[] { station, null };
        za.zone_tonnel = new RoadZone[2];
        za.zone_waterbridge = new RoadZone[2];
        za.zone_desert_in = straightA; za.zone_desert_out = outA;
        pm.road_zone_initial = straightA;
        station.zone_station = true;
        // The two pumps stand beside the road at x ±7, inside its half-width of 8, at
        // station-local z 300 and 320.
        station.gasAutomats = new[] { Pump(station.transform, new Vector3(7f, 0, 300f), pm), Pump(station.transform, new Vector3(-7f, 0, 320f), pm) };
        // The no-obstacle markers at z 280 and 340 bracket the two pumps.
        station.noObstacle_p0 = new[] { Obj("noObstacle_p0", station.transform, new Vector3(0, 0, 280f)).transform };
        station.noObstacle_p1 = new[] { Obj("noObstacle_p1", station.transform, new Vector3(0, 0, 340f)).transform };
        var sign = Art("station_sign", station.transform, new Vector3(12f, 4f, 300f), new Vector3(3f, 1f, 0.2f));
        // The rotating sign is a plain renderer with no mesh. misc_rotate gets y = 30.
        sign.AddComponent<misc_rotate>().y = 30f;

        // Colour and camera triggers along the initial zone.
        var z0 = straightA.transform;
        // Along zone 0 in local z: fade in to preset 1 at 150, fade the top to colour 1 at 200,
        // camera path at 300 (off-centre at x 6 and 40 wide), fade out at 400, and fade the top
        // back to 0 at 500.
        var fadeIn = Trigger("trigger_fade_in", z0, new Vector3(0, 1, 150), 20f, "trigger_fade").AddComponent<TriggerFade>();
        fadeIn.direction_out = false; fadeIn.color_preset = 1;
        var fadeOut = Trigger("trigger_fade_out", z0, new Vector3(0, 1, 400), 20f, "trigger_fade").AddComponent<TriggerFade>();
        fadeOut.direction_out = true; fadeOut.color_preset = 1;
        Trigger("trigger_fadetop_1", z0, new Vector3(0, 1, 200), 20f, "trigger_fadetop").AddComponent<Fadetop>().target_color = 1;
        Trigger("trigger_fadetop_0", z0, new Vector3(0, 1, 500), 20f, "trigger_fadetop").AddComponent<Fadetop>().target_color = 0;
        // The camera-path trigger has no script. Only its tag and trigger box identify it.
        Trigger("trigger_campath", z0, new Vector3(6, 1, 300), 40f, "trigger_campath");
        var path = new GameObject("PathPoints").AddComponent<PathPoints>();
        path.transform.parent = world.transform;
        path.path = new Transform[4];
        // The path points alternate between x −3 and x +3 at z 100, 140, 180 and 220: path_0 at
        // (−3, 1, 100) through path_3 at (3, 1, 220).
        for (int i = 0; i < 4; i++) path.path[i] = Obj("path_" + i, path.transform, new Vector3(i % 2 == 0 ? -3 : 3, 1, 100 + i * 40)).transform;
        var trail = Obj("fx_smoketrail", world.transform, new Vector3(-12, 0, 250));
        // The emitter is added inside the assignment, then fetched back so that emission can be
        // turned off.
        trail.AddComponent<Fx_SmoketrailCombined>().emitter = trail.AddComponent<ParticleEmitter>();
        trail.GetComponent<ParticleEmitter>().emit = false;
        var weed = Obj("tumbleweed", world.transform, new Vector3(12, 0.5f, 100));
        var weedRb = weed.AddComponent<Rigidbody>();
        // Without gravity and with drag 1, the tumbleweed moves only under misc_move's force of 5.
        weedRb.useGravity = false; weedRb.drag = 1f;
        weed.AddComponent<misc_move>().force = 5f;
        // With a null parent, this emitter is a top-level object and not a child of World.
        pm.fx_obstacle_explodeSmoke = Emitter("fx_obstacle_explodeSmoke", null, Vector3.zero);

        // Obstacle pool: barriers, a road sign, exploding props, a gas pump, a ramp, a repair power-up.
        var obst = Obj("Obstacles", world.transform);
        // Obstacle places each pool item by its index at x = 40 + i × 6. Barriers 0 and 1 are at
        // 40 and 46, the sign at 52, props at 58 and 64, the gas pump at 70, repair at 76 and the
        // ramp at 82.
        pm.obstacle_root = obst;
        for (int i = 0; i < 2; i++)
        {
            var b = Obstacle(obst.transform, "obstacle_barrier_" + i, 2f, i);
            // Box returns the collider, and setting a component's tag sets its GameObject's tag.
            // The art and the collider share one object, so the zero center matches the art.
            Box(Art("barrier", b.transform, new Vector3(0, 0.75f, 1f), new Vector3(3f, 1.5f, 2f)), Vector3.zero, new Vector3(3f, 1.5f, 2f)).tag = "obstacle_solid";
        }
        var rs = Obstacle(obst.transform, "obstacle_roadsign", 1f, 2);
        Box(Art("sign", rs.transform, new Vector3(0, 1f, 0.5f), new Vector3(2.5f, 2f, 0.4f)), Vector3.zero, new Vector3(2.5f, 2f, 0.4f)).tag = "roadsign_avoid";
        for (int i = 0; i < 2; i++)
        {
            var p = Obstacle(obst.transform, "obstacle_props_" + i, 4f, 3 + i);
            // Each props obstacle gets three loose boxes at x −1, 0 and +1 and z 0, 1.5 and 3
            // under explodables_root. Each box has a gravity-free Rigidbody and
            // Obstacle_ExplodeMesh.
            p.explodables_root = Obj("explodables", p.transform).transform;
            for (int k = 0; k < 3; k++)
            {
                var prop = Art("prop_" + k, p.explodables_root, new Vector3(k - 1f, 0.5f, k * 1.5f), Vector3.one * 0.8f);
                Box(prop, Vector3.zero, Vector3.one * 0.8f);
                prop.AddComponent<Rigidbody>().useGravity = false;
                prop.AddComponent<Obstacle_ExplodeMesh>().playManager = pm;
            }
        }
        var gp = Obstacle(obst.transform, "obstacle_gaspump", 2f, 5);
        // The gas-pump obstacle reuses Pump, so its pump has the same trigger, mesh, rigid piece
        // and inactive explosion as the station pumps.
        gp.explosives = new[] { Pump(gp.transform, new Vector3(0, 0, 1f), pm) };
        // The ramp's length of 12 matches its steps. Step k is 2 long, centred at z = 2k + 1, and
        // rises from y 0 to 0.3(k + 1). Step 5, for example, spans z 10 to 12 and is 1.8 high.
        // Every step is tagged road_plane.
        var ramp = Obstacle(obst.transform, "obstacle_ramp", 12f, 7);
        ramp.tramplin_big = true;
        for (int k = 0; k < 6; k++)
            Box(Obj("ramp_step_" + k, ramp.transform, new Vector3(0, 0.15f * (k + 1), k * 2f + 1f), "road_plane"), Vector3.zero, new Vector3(3f, 0.3f * (k + 1), 2f));
        var rp = Obstacle(obst.transform, "obstacle_repair", 2f, 6);
        rp.powerup_repair = Obj("powerup_repair", rp.transform, new Vector3(0, 0, 1f));
        // The repair pick-up is a trigger box lifted 1 above its object, 2.6 wide, 2 high and 2
        // deep.
        Box(rp.powerup_repair, new Vector3(0, 1f, 0), new Vector3(2.6f, 2f, 2f), true);
        rp.powerup_repair.AddComponent<Player_Powerup>();

        // Traffic: RoadManager's pool and the cop pool live under the shifted traffic root.
        rm.playManeger = pm;
        // Clone gives RoadManager its own array, so a change to it does not reach Lanes or the
        // other copies.
        rm.road_lines = (float[])Lanes.Clone();
        rm.avtivation_hor_offcet = 0f;
        rm.traffic_hor_up_offcet = 80f; // past the longest pattern: a zigzag box 45 + 5 + up to 20 beyond the horizon
        rm.traffic_hor_down_offcet = -115f;
        var carMats = new[] { Mat("traffic_red", Color.red), Mat("traffic_white", Color.white), Mat("traffic_green", Color.green) };
        var sigMat = Mat("signal_side", Color.yellow);
        var stopMat = Mat("signal_stop", Color.red);
        // The RoadManager and cop pools sit under the traffic root, sharing the frame of the
        // camera parented above.
        rm.trafficPoolRoot = Obj("TrafficPool", traffic).transform;
        // Every fifth car (i % 5 == 4) is a truck, 8 + (i % 3) long and 1.9 wide: car 4 is 9, car
        // 9 is 8, car 14 is 10 and car 19 is 9. The other cars are 4.4, 4.6 or 4.8 long and 1.7
        // wide. All are parked at x 60, 15 apart.
        for (int i = 0; i < 20; i++)
            Traffic("tcar_" + i, rm.trafficPoolRoot, new Vector3(60, 0, i * 15), i % 5 == 4 ? 8f + (i % 3) : 4.4f + (i % 3) * 0.2f,
                i % 5 == 4 ? 1.9f : 1.7f, pm, rm, carMats, sigMat, stopMat);
        rm.copcarPoolRoot = Obj("CopPool", traffic).transform;
        // Four cops are parked at x −60, 15 apart in z, opposite the traffic pool.
        for (int i = 0; i < 4; i++) Cop("cop_" + i, rm.copcarPoolRoot, new Vector3(-60, 0, i * 15), rm);
        copman.roadManager = rm; copman.playManager = pm;
        // With a null RoadManager, Cop returns early: these two intro cops have no wheels, AI or
        // gravity. They sit on the inner lanes at z 45 and 35, and Hud gives them to GfxManager.
        var introCops = new[] { Cop("intro_cop_0", traffic, new Vector3(-1.75f, 0, 45), null),
            Cop("intro_cop_1", traffic, new Vector3(1.75f, 0, 35), null) };

        // The overtake trigger is a single root object turned into a prefab, with a 3.7 × 2 × 4.4
        // trigger box and tagged "trigget_overtake" exactly as written.
        var trig = new GameObject("trigger_overtake");
        trig.tag = "trigget_overtake";
        Box(trig, Vector3.zero, new Vector3(3.7f, 2f, 4.4f), true);
        Engine.MakePrefab(trig);
        pm.pfb_triggerOvertake = trig;

        tmap.playManager = pm; tmap.trafficModule = tmod; tmap.roadManager = rm;
        // The flow map texture comes from the PGM file that FlowMap reads, with a scale of 2000.
        tmap.flow_map = FlowMap(); tmap.flow_map_scale = 2000f;
        tmap.tcar_offcet_min = 10f; tmap.tcar_offcet_max = 25f;

        // TrafficModule uses the same pool root as RoadManager, so both work on the same 20 cars.
        tmod.playManager = pm; tmod.road_manager = rm; tmod.trafficPoolRoot = rm.trafficPoolRoot; tmod.traffic_root = traffic.gameObject;
        tmod.t_pattern_root = Obj("TrafficPatterns", sys.transform);
        // Slots are pairs of lane index and z. The block pattern puts lanes 0 and 1 at z 0 and
        // lane 2 at z 8. The zigzag puts lanes 0 to 3 at z 0, 15, 30 and 45, and its last box
        // moves one lane by −1. The trucks pattern puts lanes 1, 3 and 2 at z 0, 10 and 25.
        Pattern(tmod.t_pattern_root.transform, "pattern_block", rm, new[] { 0, 0, 1, 0, 2, 8 }, 0);
        Pattern(tmod.t_pattern_root.transform, "pattern_zigzag", rm, new[] { 0, 0, 1, 15, 2, 30, 3, 45 }, -1);
        Pattern(tmod.t_pattern_root.transform, "pattern_trucks", rm, new[] { 1, 0, 3, 10, 2, 25 }, 0);

        // Other traffic generators, inactive: OtherTraffic switches one on.
        var flow = Off(Obj("TrafficFlow", traffic)).AddComponent<TrafficFlow>();
        // Like RoadManager, TrafficFlow gets its own copy of the lane array.
        flow.traffic_root = traffic; flow.rLine_c = (float[])Lanes.Clone();
        flow.tcar_offcet_min = 10f; flow.tcar_offcet_max = 25f;
        // TrafficFlow has its own pool of six short cars, 4.4 × 1.7, at x 70. They sit under its
        // inactive object until OtherTraffic switches it on.
        flow.trafficPoolRoot = Obj("TrafficFlowPool", flow.transform).transform;
        for (int i = 0; i < 6; i++)
            Traffic("flow_tcar_" + i, flow.trafficPoolRoot, new Vector3(70, 0, i * 15), 4.4f, 1.7f, pm, rm, carMats, sigMat, stopMat);
        // The generator sits under _System and starts inactive. OtherTraffic looks for it there by
        // name.
        var gen = Off(Obj("TrafficGenerator", sys.transform)).AddComponent<TrafficGenerator>();
        gen.traffic_root = traffic; gen.rLine_c = (float[])Lanes.Clone();
        gen.tCarPack1 = new tCar[2];
        for (int i = 0; i < 2; i++)
        {
            // The two generator cars are built at the root with no parent and then passed to
            // MakePrefab. Car 0 is short (4.4 × 1.7) and car 1 is a truck (8 × 1.9).
            gen.tCarPack1[i] = Traffic("tcar_prefab_" + i, null, Vector3.zero, i == 0 ? 4.4f : 8f, i == 0 ? 1.7f : 1.9f, pm, rm, carMats, sigMat, stopMat);
            Engine.MakePrefab(gen.tCarPack1[i].gameObject);
        }
        gen.tWall_offcet = 80f; gen.tWall_h_min = 30f; gen.tWall_h_max = 40f; gen.tWall_int_min = 150f; gen.tWall_int_max = 250f;
        gen.safeDist_min = 5f; gen.safeDist_max = 10f; gen.tcar_offcet_min = 5f; gen.tcar_offcet_max = 12f;

        // There are two player car prefabs with ids 0 and 1, the same count as the car_prefs that
        // Session builds.
        pm.carPlayer_prfb = new[] { PlayerCar(0, za), PlayerCar(1, za) };

        // The HUD gets the race camera, the world root and the intro cops made above.
        Hud(pm, gfx, camGo.GetComponent<Camera>(), world, introCops);
    }

    // Once the race is built: hands TrafficFlow ("flow", lane queues) or TrafficGenerator ("walls",
    // car walls) the car PlayManager created and switches it on.
    public static MonoBehaviour OtherTraffic(string kind)
    {
        // GameObject.Find finds only active objects, and _System is active. Transform.Find also
        // finds inactive children, which both generators need because they are built switched off.
        var pm = GameObject.Find("_System").GetComponent<PlayManager>();
        // Any kind other than "flow" selects the TrafficGenerator.
        if (kind == "flow")
        {
            var flow = pm.trfficRoot.Find("TrafficFlow").GetComponent<TrafficFlow>();
            // The car is read from PlayManager at call time, so it must already be set for the
            // generator to follow a car.
            flow.car_player = pm.palyer_car;
            flow.gameObject.SetActive(true);
            return flow;
        }
        var gen = pm.transform.Find("TrafficGenerator").GetComponent<TrafficGenerator>();
        gen.car_player = pm.palyer_car;
        gen.gameObject.SetActive(true);
        return gen;
    }

    static GameObject Trigger(string name, Transform parent, Vector3 pos, float width, string tag)
    {
        // Every trigger is a 4-high, 2-deep box of the given width, centred on its tagged object.
        var g = Obj(name, parent, pos, tag);
        Box(g, Vector3.zero, new Vector3(width, 4f, 2f), true);
        return g;
    }

    // A zone from section_begin (its own z) to section_end; road planes from 100 before to 250 past,
    // pieces between the dirt marks tagged road_plane_dirty; borders at both sides.
    static RoadZone Zone(Transform world, string name, int k, ZoneActivator za, params float[] dirt)
    {
        // Zone k starts at z = k × 3000 in World. Its section runs from local 0 to 600, and the
        // ZoneTrigger box (16 × 4 × 4) sits at section_end.
        var g = Obj(name, world, new Vector3(0, 0, k * ZoneSpacing));
        var rz = g.AddComponent<RoadZone>();
        rz.section_begin = Obj("section_begin", g.transform).transform;
        rz.section_end = Obj("section_end", g.transform, new Vector3(0, 0, ZoneLength)).transform;
        var trig = Obj("ZoneTrigger", rz.section_end);
        Box(trig, new Vector3(0, 2f, 0), new Vector3(16f, 4f, 4f), true);
        rz.zone_trigger = trig.AddComponent<ZoneTrigger>();
        rz.zone_trigger.zone_activator = za;
        // Zones start with empty marker and pump arrays. Highway fills them only for the station.
        rz.noObstacle_p0 = new Transform[0];
        rz.noObstacle_p1 = new Transform[0];
        rz.gasAutomats = new Obstacle_gasPump[0];
        // The road runs from −100 to 850, cut at each dirt mark, and alternate pieces are dirty.
        // With dirt 450 and 480, for example: clean −100 to 450 (centre 175, length 550), dirty
        // 450 to 480 (centre 465, length 30), then clean 480 to 850 (centre 665, length 370). The
        // marks must rise and lie inside that range, or a piece gets a negative length.
        float from = -100f, end = ZoneLength + 250f;
        for (int i = 0; i <= dirt.Length; i++)
        {
            float to = i < dirt.Length ? dirt[i] : end;
            var road = Obj(i % 2 == 0 ? "road" : "road_dirty", g.transform, new Vector3(0, -0.5f, (from + to) / 2f), i % 2 == 0 ? "road_plane" : "road_plane_dirty");
            Box(road, Vector3.zero, new Vector3(16f, 1f, to - from));
            from = to;
        }
        // The two borders sit at x ±8.5, just outside the road's half-width of 8. Each is 950 long
        // and centred at 375, covering −100 to 850 like the road.
        for (int s = -1; s <= 1; s += 2)
            Box(Obj(s < 0 ? "border_L" : "border_R", g.transform, new Vector3(8.5f * s, 1f, (end - 100f) / 2f), "road_border"),
                Vector3.zero, new Vector3(1f, 2f, end + 100f));
        return rz;
    }

    static Obstacle_gasPump Pump(Transform parent, Vector3 pos, PlayManager pm)
    {
        var g = Obj("gas_pump", parent, pos);
        // The pump's own trigger box is 2.4 × 2.4 × 1.6, twice the size of its visible mesh in x
        // and z.
        Box(g, new Vector3(0, 1.2f, 0), new Vector3(2.4f, 2.4f, 1.6f), true);
        var p = g.AddComponent<Obstacle_gasPump>();
        p.playManager = pm;
        p.mesh = Art("mesh", g.transform, new Vector3(0, 1.2f, 0), new Vector3(1.2f, 2.4f, 0.8f));
        p.rigid = Art("rigid", g.transform, Vector3.zero, new Vector3(0.6f, 0.6f, 0.6f));
        // The small rigid piece has no gravity. The explosion object starts inactive.
        p.rigid.AddComponent<Rigidbody>().useGravity = false;
        p.fx_explosion = Off(Obj("fx_explosion", g.transform, new Vector3(0, 1f, 0)));
        return p;
    }

    static rObstacle Obstacle(Transform root, string name, float length, int i)
    {
        // Items are lined up at x = 40 + i × 6, away from the lanes. p0 is at the item's origin
        // and p1 is length further in z.
        var o = Obj(name, root, new Vector3(40f + i * 6f, 0, 0)).AddComponent<rObstacle>();
        o.p0 = Obj("p0", o.transform).transform;
        o.p1 = Obj("p1", o.transform, new Vector3(0, 0, length)).transform;
        // An obstacle starts with no explosives. Only the gas-pump item gets one.
        o.explosives = new Obstacle_gasPump[0];
        return o;
    }

    static tCar Traffic(string name, Transform parent, Vector3 pos, float len, float wid, PlayManager pm, RoadManager rm,
        Material[] mats, Material sig, Material stop)
    {
        // Traffic cars are tagged "car" and have a Rigidbody without gravity.
        var g = Obj(name, parent, pos, "car");
        var rb = g.AddComponent<Rigidbody>();
        rb.useGravity = false;
        // Cars longer than 6 count as trucks and get twice the mass: 800 against 400.
        rb.mass = len > 6f ? 800f : 400f;
        var col = Box(g, new Vector3(0, 0.85f, 0), new Vector3(wid, 1.3f, len));
        var t = g.AddComponent<tCar>();
        var d = g.AddComponent<tCar_Damage>();
        // The body is the only object given a mesh, so it is the mesh that tCar_Damage deforms.
        // Its size matches the collider.
        t.body_mesh = Art("body", g.transform, new Vector3(0, 0.85f, 0), new Vector3(wid, 1.3f, len), null, true).transform;
        d.DeformMeshes = new[] { t.body_mesh.GetComponent<MeshFilter>() };
        // Indicators start off: tCar switches them on to signal (it never turns off ones it did not use).
        t.signal_side_L = Off(Art("signal_L", g.transform, new Vector3(-wid / 2f, 0.8f, len / 2f), Vector3.one * 0.2f));
        t.signal_side_R = Off(Art("signal_R", g.transform, new Vector3(wid / 2f, 0.8f, len / 2f), Vector3.one * 0.2f));
        // The brake light is left active, unlike the indicators, and spans the car's width at the
        // rear.
        t.signal_stopBack = Art("stop_light", g.transform, new Vector3(0, 0.8f, -len / 2f), new Vector3(wid, 0.2f, 0.1f));
        // The colliders array holds only the body box made above.
        t.playManager = pm; t.road_manager = rm; t.tcarDamage = d; t.colliders = new Collider[] { col };
        t.body_mat = mats; t.signal_side_mat = sig; t.signal_stop_matInstance = stop;
        t.car_lenght = len; t.car_wight = wid;
        t.force_forward = 1000f; t.force_reloc = 500f;
        t.signal_side_fade = 10f;
        return t;
    }

    // A police car; with rm == null an intro cop: no wheels, no AI, no gravity (GfxManager sets its speed).
    static GameObject Cop(string name, Transform parent, Vector3 pos, RoadManager rm)
    {
        // Both intro and traffic cops get a 1200 mass, a body collider, white art and siren
        // materials, meshes, glows and a sound.
        var g = Obj(name, parent, pos);
        var rb = g.AddComponent<Rigidbody>();
        rb.mass = 1200f;
        Box(g, new Vector3(0, 0.85f, 0), new Vector3(1.7f, 1f, 4.6f));
        Art("body", g.transform, new Vector3(0, 0.85f, 0), new Vector3(1.7f, 1f, 4.6f), Mat("cop_body", Color.white));
        var siren = g.AddComponent<CopCarSiren>();
        siren.siren_red_on = Mat("siren_red_on", Color.red); siren.siren_red_off = Mat("siren_red_off", Color.gray);
        siren.siren_blue_on = Mat("siren_blue_on", Color.blue); siren.siren_blue_off = Mat("siren_blue_off", Color.gray);
        siren.siren_mesh_red = Art("siren_red", g.transform, new Vector3(-0.3f, 1.45f, 0), new Vector3(0.4f, 0.2f, 0.3f));
        siren.siren_mesh_blue = Art("siren_blue", g.transform, new Vector3(0.3f, 1.45f, 0), new Vector3(0.4f, 0.2f, 0.3f));
        siren.siren_glow_red = Obj("glow_red", g.transform, new Vector3(-0.3f, 1.6f, 0));
        siren.siren_glow_blue = Obj("glow_blue", g.transform, new Vector3(0.3f, 1.6f, 0));
        siren.siren_sound = Snd("siren_sound", g.transform);
        // Intro cops stop here, leaving a Rigidbody without gravity and nothing that drives it.
        if (rm == null) { rb.useGravity = false; return g; }
        // The wheels sit at x ±0.8 and z ±1.5, inside the 1.7 × 4.6 body.
        for (int i = 0; i < 4; i++) Wheel(g.transform, i, 0.8f, 1.5f);
        var cc = g.AddComponent<CarControl>();
        var dmg = g.AddComponent<tCar_Damage>();
        dmg.DeformMeshes = new MeshFilter[0];
        var ai = g.AddComponent<CopCarAI>();
        ai.road_manager = rm; ai.carDamage = dmg; ai.ccontrol = cc; ai.car_lenght = 4.6f; ai.car_wight = 1.7f;
        // The cop's trigger is 3.7 wide, wider than its 1.7 body, and tagged "trigget_copcar"
        // exactly as written.
        Box(Obj("trigger_copcar", g.transform, Vector3.zero, "trigget_copcar"), new Vector3(0, 1f, 0), new Vector3(3.7f, 2f, 4.6f), true);
        return g;
    }

    static WheelCollider Wheel(Transform car, int i, float x, float z)
    {
        // Even i goes to the left (−x) and i < 2 goes to the front (+z). Wheel 0 is front-left, 1
        // front-right, 2 rear-left and 3 rear-right, all at height 0.35 with radius 0.35.
        var w = Obj("wheel_" + i, car, new Vector3(i % 2 == 0 ? -x : x, 0.35f, i < 2 ? z : -z)).AddComponent<WheelCollider>();
        w.radius = 0.35f;
        w.suspensionDistance = 0.2f;
        return w;
    }

    // Lane and z offset pairs, one tBox each; the last box changes lane by relocLast.
    static void Pattern(Transform root, string name, RoadManager rm, int[] slots, int relocLast)
    {
        var p = Obj(name, root).AddComponent<TrafficPattern>();
        p.roadmaneger = rm;
        p.min_offcet_nearestCar = 30f;
        // The module length is the last slot's z plus 10, which assumes the last slot is the
        // furthest. It holds for all three patterns: block 18, zigzag 55, trucks 35.
        p.module_lenght = slots[slots.Length - 1] + 10f;
        p.removable_box = new int[0];
        p.t_box = new tBox[slots.Length / 2];
        for (int i = 0; i < p.t_box.Length; i++)
        {
            // The first number in each pair is a lane index into Lanes (0 to 3), and the second is
            // the box's z.
            var b = Obj("tbox_" + i, p.transform, new Vector3(Lanes[slots[i * 2]], 0, slots[i * 2 + 1])).AddComponent<tBox>();
            // && binds before ||, so every box in pattern_trucks is long, and in pattern_block
            // only box 0 is.
            b.long_vechicle = name == "pattern_trucks" || i == 0 && name == "pattern_block";
            b.lenght_add = 5f;
            b.speed_add = i == p.t_box.Length - 1 ? 2f : 0f;
            // Only the last box gets the extra speed of 2 and the lane change. It also halts when
            // relocLast is non-zero, as in the zigzag's −1.
            if (i == p.t_box.Length - 1) { b.reloc_line = relocLast; b.reloc_halt = relocLast != 0; }
            p.t_box[i] = b;
        }
    }

    static GameObject PlayerCar(int id, ZoneActivator za)
    {
        // Each player car is a root object tagged Player, with a 1500 mass and a 1.5 × 0.9 × 4.2
        // body collider, later turned into a prefab.
        var g = new GameObject("player_car_" + id);
        g.tag = "Player";
        var rb = g.AddComponent<Rigidbody>();
        rb.mass = 1500f;
        Box(g, new Vector3(0, 0.8f, 0), new Vector3(1.5f, 0.9f, 4.2f));
        var cp = g.AddComponent<CarPlayer>();
        var cc = g.AddComponent<CarControl>();
        var snd = g.AddComponent<CarSound>();
        var dmg = g.AddComponent<tCar_Damage>();
        var skid = g.AddComponent<TankSkidmark>();
        var t = g.transform;
        // The one CarControl is stored in both CarPlayer fields.
        cp.carControl = cp.ccontrol = cc;
        cp.carDamage = dmg;
        cp.car_lenght = 4.2f; cp.car_wight = 1.5f;
        cp.overtake_min_distance = 0.5f; cp.overtake_max_distance = 3f;

        cp.wheels_root = Obj("wheels", t).transform;
        cp.Wheels_Lp = new GameObject[4];
        cp.Wheels_Hp = new GameObject[4];
        // Each wheel collider carries a visible low wheel and an inactive high wheel as children,
        // placed at x ±0.7 and z ±1.3.
        for (int i = 0; i < 4; i++)
        {
            cp.wh_collider[i] = Wheel(cp.wheels_root, i, 0.7f, 1.3f);
            cp.Wheels_Lp[i] = Art("wheel_lp", cp.wh_collider[i].transform, Vector3.zero, new Vector3(0.3f, 0.7f, 0.7f));
            cp.Wheels_Hp[i] = Off(Art("wheel_hp", cp.wh_collider[i].transform, Vector3.zero, new Vector3(0.3f, 0.7f, 0.7f)));
        }
        var body = cp.body_root = Obj("body", t).transform;
        // body_mesh1 and the hood get meshes and are passed to tCar_Damage below. body_mesh2 and
        // the windshield are plain renderers.
        cp.body_mesh1 = Art("body_mesh1", body, new Vector3(0, 0.8f, 0), new Vector3(1.5f, 0.6f, 4.2f), null, true).transform;
        cp.body_mesh2 = Art("body_mesh2", body, new Vector3(0, 1.2f, -0.3f), new Vector3(1.4f, 0.4f, 2f)).transform;
        cp.hood_mesh = Art("hood", body, new Vector3(0, 1.12f, 1.5f), new Vector3(1.4f, 0.1f, 1.2f), null, true).transform;
        cp.windshield_mesh = Art("windshield", body, new Vector3(0, 1.3f, 0.6f), new Vector3(1.3f, 0.5f, 0.1f)).transform;
        cp.hood_wreckedpos = Obj("hood_wreckedpos", body, new Vector3(0, 1.4f, 1.3f)).transform;
        // The wrecked hood position is tilted −30° about x, above and slightly behind the normal
        // hood.
        cp.hood_wreckedpos.localEulerAngles = new Vector3(-30f, 0, 0);
        dmg.DeformMeshes = new[] { cp.body_mesh1.GetComponent<MeshFilter>(), cp.hood_mesh.GetComponent<MeshFilter>() };
        cp.comPos = Obj("com", t, new Vector3(0, 0.4f, 0)).transform;
        cp.com_top = Obj("com_top", t, new Vector3(0, 1.4f, 0)).transform;
        cp.hood_pos = Obj("hood_pos", t, new Vector3(0, 1.15f, 1.6f)).transform;
        cp.audio_listener = Obj("audio_listener", t, new Vector3(0, 1f, 0)).transform;
        cp.stoplight_gobo = Obj("stoplight_gobo", t, new Vector3(0, 0.9f, -2.2f));
        cp.fx_stoplightProjector = Obj("stoplight_projector", t, new Vector3(0, 1.3f, -2.5f));
        // These four unreferenced markers are the targets that Hud's flares follow by name, so
        // their names must match the strings passed to Flare.
        Obj("stoplight_pos_L", t, new Vector3(-0.6f, 0.9f, -2.15f));
        Obj("stoplight_pos_R", t, new Vector3(0.6f, 0.9f, -2.15f));
        Obj("nos_pos_L", t, new Vector3(-0.4f, 0.4f, -2.2f));
        Obj("nos_pos_R", t, new Vector3(0.4f, 0.4f, -2.2f));
        cp.hud_trg_hud_bonus_L = Obj("hud_bonus_L", t, new Vector3(-2f, 1.5f, 0)).transform;
        cp.hud_trg_hud_bonus_R = Obj("hud_bonus_R", t, new Vector3(2f, 1.5f, 0)).transform;
        cp.hud_trg_hud_bonus_Center = Obj("hud_bonus_Center", t, new Vector3(0, 2.5f, 0)).transform;

        var fx = cp.fx_particles_root = Obj("fx", t);
        // The fatal effects start inactive, while the smoke and NOS emitters start idle.
        cp.fx_engineExplosion = Off(Obj("fx_engine_explosion", fx.transform, new Vector3(0, 1f, 1.6f)));
        cp.fx_engineSmokeFatal = Off(Obj("fx_engine_smoke_fatal", fx.transform, new Vector3(0, 1f, 1.6f)));
        cp.fx_fatalCollision = Off(Obj("fx_fatal_collision", fx.transform, new Vector3(0, 1f, 0)));
        cp.fx_engineSmoke_stage1 = Emitter("fx_engine_smoke_1", fx.transform, new Vector3(0, 1f, 1.6f));
        cp.fx_engineSmoke_stage2 = Emitter("fx_engine_smoke_2", fx.transform, new Vector3(0, 1f, 1.6f));
        cp.fx_nos_trail = new[] { Emitter("fx_nos_trail_L", fx.transform, new Vector3(-0.4f, 0.4f, -2.3f)),
            Emitter("fx_nos_trail_R", fx.transform, new Vector3(0.4f, 0.4f, -2.3f)) };
        var exhaust = Obj("fx_exhaust", fx.transform, new Vector3(0.5f, 0.3f, -2.2f));
        exhaust.AddComponent<ParticleSystem>();
        // The exhaust gets a ParticleSystem and an fx_SmokeSystem, which holds a reference to the
        // zone activator.
        exhaust.AddComponent<fx_SmokeSystem>().zone_activator = za;

        var au = cp.audio_root = Obj("audio", t);
        snd.engine = Snd("engine", au.transform);
        // The scratch, danger and skid loops start at volume 0. The engine, overtake, NOS and
        // music loops start at full volume.
        cp.fx_sound_skratch = Snd("scratch", au.transform, 0f);
        cp.overtake_soundFx = Snd("overtake", au.transform);
        cp.fx_sound_NoS = Snd("nos", au.transform);
        cp.track_music = Snd("track_music", au.transform);
        cp.track_danger = Snd("track_danger", au.transform, 0f);
        skid.fx_sound_skid = Snd("skid", au.transform, 0f);
        skid.car_control = cp;
        // There are two skid points, left and right, behind the rear axle at z −1.3.
        skid.skid_pos = new[] { Obj("skid_pos_L", t, new Vector3(-0.7f, 0, -1.3f)).transform, Obj("skid_pos_R", t, new Vector3(0.7f, 0, -1.3f)).transform };
        Engine.MakePrefab(g);
        return g;
    }

    // Race camera's partner: the UI (HUD, buttons, pause, results, fade), the showroom and the bonus label prefab.
    static void Hud(PlayManager pm, GfxManager gfx, Camera cam, GameObject world, GameObject[] introCops)
    {
        // All HUD, pause, results and fade UI sits under a new UI root on layer 5, separate from
        // the race camera's Default layer.
        var ui = UiRoot();
        var main = Obj("gui_main", ui);
        var hud = Obj("hud", main.transform).transform;
        var adapt = hud.gameObject.AddComponent<gui_screenSizeAdapt>();
        adapt.gui_scale_min = 0.5f; adapt.gui_scale_max = 1.5f;
        // PlayManager reads the three on-screen buttons through these button_state components.
        pm.button_accel = Obj("button_accel", main.transform).AddComponent<button_state>();
        pm.button_brake = Obj("button_brake", main.transform).AddComponent<button_state>();
        pm.button_nos = Obj("button_nos", main.transform).AddComponent<button_state>();

        gfx.playManager = pm;
        gfx.cam_follow = cam;
        gfx.world = world;
        gfx.ui_root_guiMain = main;
        gfx.gameplay_gui = new[] { main };
        gfx.ui_root_pauseScreen = Off(Obj("pause_screen", ui));
        Label("paused", gfx.ui_root_pauseScreen.transform, "PAUSED");
        gfx.panel_hud = hud;
        gfx.dash_kmh = Obj("dash_kmh", hud).transform;
        gfx.dash_rpm = Obj("dash_rpm", hud).transform;
        gfx.dash_accel = Obj("dash_accel", hud).transform;
        gfx.dash_brake = Obj("dash_brake", hud).transform;
        // The broken-dial panels sit under their dials and start inactive.
        gfx.dash_kmh_broken = Panel("dash_kmh_broken", gfx.dash_kmh);
        gfx.dash_rpm_broken = Panel("dash_rpm_broken", gfx.dash_rpm);
        Off(gfx.dash_kmh_broken.gameObject); Off(gfx.dash_rpm_broken.gameObject);
        gfx.meterBox = new UILabel[5];
        // Five small labels under the speed dial serve as meter boxes, each starting with "o".
        for (int i = 0; i < 5; i++) gfx.meterBox[i] = Label("meter_" + i, gfx.dash_kmh, "o");
        gfx.nos_sprite = Sprite("nos_gauge", gfx.dash_rpm, new Color(0f, 1f, 1f));
        gfx.dashboard_trg = new UISprite[3];
        // The three damage signs and both cop flashes start fully transparent.
        for (int i = 0; i < 3; i++) { gfx.dashboard_trg[i] = Sprite("damage_sign_" + i, gfx.dash_rpm, new Color(1f, 0.76f, 0f)); gfx.dashboard_trg[i].alpha = 0f; }
        gfx.copfx = new[] { Sprite("copfx_red", hud, Color.red), Sprite("copfx_blue", hud, Color.blue) };
        gfx.copfx[0].alpha = gfx.copfx[1].alpha = 0f;
        // The busted panel starts both transparent and inactive, with its slider inside.
        gfx.basted_root = Panel("busted_root", hud, 0f);
        gfx.basted_bar = Obj("busted_bar", gfx.basted_root.transform).AddComponent<UISlider>();
        Off(gfx.basted_root.gameObject);
        gfx.fadetop_sprite = Sprite("fadetop", hud, Color.white);
        gfx.fadedonw_sprite = Sprite("fadedown", hud, Color.white);
        // Both colour arrays have three entries. Index 1 is used by the Fadetop trigger in Highway
        // that turns the tint on, and index 0 by the one that turns it back.
        gfx.fadetop_color = new[] { Color.white, new Color(1f, 0.7f, 0.4f), new Color(0.6f, 0.7f, 1f) };
        gfx.fadedonw_color = new[] { Color.white, new Color(0.8f, 0.6f, 0.4f), new Color(0.5f, 0.6f, 0.8f) };
        gfx.fx_stoplight_flares = new[] { Flare("flare_stop_L", hud, "stoplight_pos_L"), Flare("flare_stop_R", hud, "stoplight_pos_R") };
        gfx.fx_nos_flares = new[] { Flare("flare_nos_L", hud, "nos_pos_L"), Flare("flare_nos_R", hud, "nos_pos_R") };
        gfx.copcars_intro = introCops;

        gfx.showroom_gui = Off(Obj("showroom_gui", ui));
        var sg = gfx.showroom_gui.transform;
        var title = Label("results_title", sg, "RESULTS").gameObject.AddComponent<anim_pos>();
        title.start_pos = new Vector3(0, 200f, 0); title.pos_delta = new Vector3(0, -100f, 0); title.dump = 200f;
        // The nine results labels go into GfxManager's fields of the same names through
        // reflection. The total label exists only after this call, so the pulse is added
        // afterwards.
        Labels(gfx, sg, "st_distance_value", "st_distance_income", "st_overtakes_value", "st_overtakes_income", "st_jump_value",
            "st_jump_income", "st_demolitions_value", "st_demolitions_income", "st_money_income_total_lable");
        var pulse = gfx.st_money_income_total_lable.gameObject.AddComponent<anim_scale>();
        pulse.scale_trg = 1.2f; pulse.pingpong = true; pulse.scale_dump = 0.5f;
        gfx.showroom_panel_bottom = Panel("showroom_panel_bottom", sg, 0f);
        Off(gfx.showroom_panel_bottom.gameObject);
        gfx.fade_sprite = Panel("fade", ui);

        var show = Off(new GameObject("Showroom"));
        // The showroom is placed at z −3000, behind the road start, and starts inactive.
        show.transform.position = new Vector3(0, 0, -3000f);
        gfx.showroom = show;
        gfx.vechicle_pos_show = Obj("vechicle_pos_show", show.transform).transform;
        Box(Obj("showroom_floor", show.transform, new Vector3(0, -0.5f, 0), "road_plane"), Vector3.zero, new Vector3(20f, 1f, 20f));
        var scam = Obj("showroom_camera", show.transform, new Vector3(4f, 2f, -6f));
        // The showroom camera is aimed once, at build time, at the vehicle position at the
        // showroom's origin.
        scam.transform.LookAt(gfx.vechicle_pos_show);
        scam.AddComponent<Camera>().cullingMask = 1;

        var lab = new GameObject("hud_bonus_label");
        // The bonus label is a root object, so it has no parent to inherit layer 5 from and needs
        // it set directly.
        lab.layer = UI;
        lab.AddComponent<UI_SpawnAtPos>().lable = lab.AddComponent<UILabel>();
        Engine.MakePrefab(lab);
        gfx.hud_bonusLable = lab;

        // In pixels, as NGUI's UIRoot: the HUD scripts round local positions to whole units.
        ui.localScale = Vector3.one * (2f / Screen.height);
    }

    static UI_FollowOnScreen Flare(string name, Transform hud, string target)
    {
        // Each flare is a transparent panel that follows the named marker on the player car,
        // fading at speed 4.
        var g = Obj(name, hud);
        g.AddComponent<UIPanel>().alpha = 0f;
        var f = g.AddComponent<UI_FollowOnScreen>();
        f.targrt_name = target;
        f.fade_speed = 4f;
        return f;
    }

    static Texture2D FlowMap()
    {
        // The file is looked for beside the executable first, and then under src relative to the
        // working directory.
        string p = Path.Combine(AppContext.BaseDirectory, "flow_map.pgm");
        if (!File.Exists(p)) p = Path.Combine("src", "flow_map.pgm");
        var tok = new List<string>();
        foreach (string line in File.ReadAllLines(p))
        {
            // Anything after a '#' on a line is dropped, and the rest is split on whitespace. That
            // leaves the PGM header tokens (type, width, height, maximum) and then the pixel
            // values.
            int c = line.IndexOf('#');
            tok.AddRange((c >= 0 ? line.Substring(0, c) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }
        // The first token, the format marker, is skipped without being checked.
        int w = int.Parse(tok[1]), h = int.Parse(tok[2]);
        float max = float.Parse(tok[3]);
        var tex = new Texture2D(w, h);
        // Values are read row by row and scaled to 0–1 by the maximum. With a maximum of 255, for
        // example, 51 gives 0.2 grey. The file's first row goes to texture row y = 0.
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                float v = int.Parse(tok[4 + y * w + x]) / max;
                tex.SetPixel(x, y, new Color(v, v, v));
            }
        // Apply uploads the pixels set above. Without it, the texture would not show the values.
        tex.Apply();
        return tex;
    }
}
