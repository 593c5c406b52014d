/*
 * Runs the game without a screen for a set number of seconds at 50 frames a second and prints what
 * happens. Main first reads the command line into a level, a duration and timed actions. It then
 * registers the levels with the server address, loads the level and steps the engine one frame at
 * a time. Before each step, the actions due on that frame run through Do, and the fingers they
 * hold down become that frame's touches. After each step it samples bonus labels, traffic patterns
 * and, on level 2, lights. Every 50 frames State and Labels print a snapshot, and the run ends
 * early if the game asks to quit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// The host: dotnet run --project example -- [level] [seconds] [t:action ...] [--seed N] [--server host:port] [--traffic flow|walls]
static class Program
{
    /// <summary>
    /// The --traffic choice, flow or walls. When it is null, level 2 keeps the traffic it loaded
    /// with and State skips the Others report.
    /// </summary>
    static string traffic;
    /// <summary>
    /// Each label's text as last printed, so Labels prints a label again only when its text
    /// changes.
    /// </summary>
    static readonly Dictionary<UILabel, string> labels = new Dictionary<UILabel, string>();
    /// <summary>
    /// Bonus labels already printed; when HashSet.Add returns false, the label has been seen before
    /// and is not printed again.
    /// </summary>
    static readonly HashSet<UI_SpawnAtPos> bonuses = new HashSet<UI_SpawnAtPos>();
    /// <summary>
    /// RoadManager's traffic cars as they stood at the end of the previous frame. Patterns treats
    /// any car missing from it as newly placed.
    /// </summary>
    static tCar[] road = new tCar[0];
    /// <summary>
    /// Light ranges gathered for each traffic car since the last print; cleared every second.
    /// </summary>
    static readonly Dictionary<tCar, Lit> lights = new Dictionary<tCar, Lit>();
    // Fingers on the screen (where the actions put them) and where the device last reported them.
    static readonly SortedDictionary<int, Vector2> fingers = new SortedDictionary<int, Vector2>();
    /// <summary>
    /// A key that is here but no longer in fingers marks a finger lifted since the last frame.
    /// </summary>
    static readonly Dictionary<int, Vector2> reported = new Dictionary<int, Vector2>();

    static int Main(string[] args)
    {
        // Invariant culture makes float.Parse of the arguments and every printed number use a dot,
        // whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string level = Levels.Names[0], server = "127.0.0.1:5127";
        float seconds = 30f;
        var actions = new List<KeyValuePair<int, string[]>>();
        int plain = 0;
        // --seed, --server and --traffic each consume the next argument. An argument containing a
        // colon is a timed action. Of the remaining plain arguments, the first is the level and
        // the second the seconds.
        for (int i = 0; i < args.Length; i++)
        {
            string a = args[i];
            if (a == "--seed") UnityEngine.Random.seed = int.Parse(args[++i]);
            else if (a == "--server") server = args[++i];
            else if (a == "--traffic") traffic = args[++i];
            else if (a.Contains(":"))
            {
                // Splitting into at most three parts lets the action's argument keep its own
                // colons: "2.5:touch:0@100,200" gives "2.5", "touch" and "0@100,200".
                string[] p = a.Split(new[] { ':' }, 3);
                // The time in seconds becomes a frame number, so 2.5 s × 50 gives frame 125. An
                // action whose frame the run never reaches never runs.
                actions.Add(new KeyValuePair<int, string[]>((int)Math.Round(float.Parse(p[0]) * 50f), p));
            }
            else if (plain++ == 0) level = a;
            else seconds = float.Parse(a);
        }
        int index;
        // The level may be given as an index or as a name. A name not in Levels.Names gives -1,
        // which the next check rejects.
        if (!int.TryParse(level, out index)) index = Array.IndexOf(Levels.Names, level);
        if (index < 0 || index >= Levels.Names.Length) { Console.WriteLine("unknown level " + level); return 1; }
        if (traffic != null && traffic != "flow" && traffic != "walls") { Console.WriteLine("unknown traffic " + traffic); return 1; }

        PlayerPrefs.path = "example.prefs";
        Engine.LevelLoaded += (i, name) => Console.WriteLine("[" + Clock() + "] level " + i + " " + name);
        // On each load of level 2, the race, the chosen generator is switched on.
        Engine.LevelLoaded += (i, name) => { if (i == 2 && traffic != null) Levels.OtherTraffic(traffic); };
        Levels.Register(server);
        Engine.LoadLevel(index);
        // The default of 30 seconds gives 1500 frames.
        int frames = (int)Math.Round(seconds * 50f);
        for (int f = 0; f < frames && !Application.quitRequested; f++)
        {
            // Several actions on the same frame run in command-line order.
            foreach (var a in actions) if (a.Key == f) Do(a.Value);
            Touches();
            Engine.Step();
            Bonuses();
            Patterns();
            if (Application.loadedLevel == 2) Lights(false);
            // Menus run in real time, so RFC_Manager's exchange with the server has the wall time it has in the game.
            if (Application.loadedLevel < 2) System.Threading.Thread.Sleep(20);
            // This fires after frames 49, 99 and so on, printing seconds 1, 2 and onward.
            if ((f + 1) % 50 == 0) { State((f + 1) / 50); Labels(); }
        }
        if (Application.quitRequested) Console.WriteLine("[" + Clock() + "] quit");
        return 0;
    }

    /// <summary>
    /// Game time from the engine's frame count at 50 frames a second; frame 125 prints "2.50".
    /// </summary>
    static string Clock() { return (Engine.frameCount / 50f).ToString("0.00"); }

    static void Do(string[] a)
    {
        // Echoes the action without its time, so "3:press:x" prints "press:x".
        Console.WriteLine("[" + Clock() + "] > " + string.Join(":", a, 1, a.Length - 1));
        if (a[1] == "press" || a[1] == "release")
        {
            GameObject b = GameObject.Find("button_" + a[2]);
            // The button's scripts get OnPress(true) for press and OnPress(false) for release.
            if (b != null) b.SendMessage("OnPress", a[1] == "press");
            else Console.WriteLine("no button_" + a[2]);
        }
        else if (a[1] == "touch")
        {
            // touch takes id@x,y: "0@100,200" puts finger 0 at (100, 200). A later touch with the
            // same id moves that finger.
            string[] p = a[2].Split('@', ',');
            fingers[int.Parse(p[0])] = new Vector2(float.Parse(p[1]), float.Parse(p[2]));
        }
        else if (a[1] == "lift") fingers.Remove(int.Parse(a[2]));
        else if (a[1] == "gizmos") DrawGizmos();
        else if (a[1] == "tilt") Input.acceleration = new Vector3(float.Parse(a[2]), 0, 0);
        else if (a[1] == "click") Engine.SendToAll(a[2]);
        else if (a[1] == "gui") GUI.Click(a[2]);
        else Console.WriteLine("unknown action " + a[1]);
    }

    // The editor's gizmo pass over the loaded level: each shape drawn (a line from centre to size).
    static void DrawGizmos()
    {
        // Clearing before and after means only this pass's shapes are printed and none carry over
        // into a later pass.
        Gizmos.Clear();
        Engine.DrawGizmos();
        // A line prints both ends, an icon its name, and any other shape its size.
        foreach (Gizmos.Shape g in Gizmos.drawn)
            Console.WriteLine("       gizmo " + g.kind + (g.kind == "Line" ? " from " + g.center + " to " + g.size : " at " + g.center +
                (g.kind == "Icon" ? " " + g.name : " size " + g.size)) + " colour " + g.color);
        Console.WriteLine("       gizmos: " + Gizmos.drawn.Count + " shapes");
        Gizmos.Clear();
    }

    // This frame's touches, as a device gives them: a finger put down Began, then Moved by its
    // deltaPosition since the last frame or Stationary; a lifted one Ended, once.
    static void Touches()
    {
        var touches = new List<Touch>();
        foreach (var f in fingers)
        {
            Vector2 last;
            // A finger missing from reported was put down this frame, so it gets Began and a zero
            // delta.
            bool down = reported.TryGetValue(f.Key, out last);
            Vector2 d = down ? f.Value - last : Vector2.zero;
            // A finger at (100, 200) last frame and (110, 200) now is Moved with a delta of (10,
            // 0); if it has not moved, it is Stationary.
            touches.Add(new Touch { fingerId = f.Key, position = f.Value, deltaPosition = d,
                phase = !down ? TouchPhase.Began : d != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary });
        }
        // A finger lifted since the last frame is reported Ended at its last position. It is
        // reported only once, because reported is rebuilt from fingers right after.
        foreach (var r in reported)
            if (!fingers.ContainsKey(r.Key)) touches.Add(new Touch { fingerId = r.Key, position = r.Value, phase = TouchPhase.Ended });
        reported.Clear();
        foreach (var f in fingers) reported[f.Key] = f.Value;
        Input.SetTouches(touches.ToArray());
    }

    /// <summary>
    /// Counts the filled slots of a road array, skipping null ones.
    /// </summary>
    static int Count(UnityEngine.Object[] list)
    {
        int n = 0;
        foreach (UnityEngine.Object o in list) if (o != null) n++;
        return n;
    }

    static void State(int second)
    {
        // The second is padded to three places, as in "[  5s] ".
        string head = "[" + second.ToString().PadLeft(3) + "s] " + Application.loadedLevelName;
        PlayManager pm = UnityEngine.Object.FindObjectOfType<PlayManager>();
        // In a race this prints one line about the player's run and returns; otherwise the menu
        // line below is printed.
        if (pm != null && pm.palyer_car != null)
        {
            CarPlayer c = pm.palyer_car;
            // shift is argument 14, the traffic root's z, even though it sits before wrecked and
            // intro in the text.
            Console.WriteLine(head + " car=" + pm.carId + string.Format(" t={0:0.0} dist={1:0} speed={2:0.0} x={3:0.00} cars={4} cops={5} overtakes={6}" +
                " demolitions={7} air={8:0.0} nos={9:0.00} busted={10:0.00} zone={11} shift={14:0} wrecked={12} intro={13}",
                pm.st_leveltime, pm.stats_distance, c.rigidbody.velocity.z, c.transform.position.x, Count(pm.roadManager.trafficRoad),
                Count(pm.roadManager.copcarRoad), pm.stats_overtake_count, pm.stats_destructions, pm.stats_airTime, c.nos_amount,
                pm.busted_value, pm.road_zone_current != null ? pm.road_zone_current.name : "-", c.wrecked, pm.intro_mode, pm.trfficRoot.position.z));
            // Prints the light ranges gathered since the last second, then starts them again.
            Lights(true);
            if (traffic != null) Others(pm);
            foreach (UI_FollowOnScreen f in UnityEngine.Object.FindObjectsOfType<UI_FollowOnScreen>())
                if (f.uiCamera != null) Console.WriteLine("       " + f.name + " " + OnScreen(f.transform, f.uiCamera, f.target, f.gameCamera));
            return;
        }
        MenuShared menu = UnityEngine.Object.FindObjectOfType<MenuShared>();
        DragMouseOrbit orbit = UnityEngine.Object.FindObjectOfType<DragMouseOrbit>();
        SessionManager s = SessionManager.instance;
        // Each part appears only when its object exists. DeltaAngle brings yaw and pitch into
        // -180..180, so 350° prints -10.0.
        Console.WriteLine(head + (menu != null ? " menu=" + menu.menuState + " fade=" + menu.fade_screen.sprite.alpha.ToString("0.00") : "") +
            (s != null ? string.Format(" ads interval={0} forced={1} banner={2}", s.ads_interestials_interval, s.ads_interestials_interval_forced, s.ads_banner_enabled) : "") +
            (orbit != null ? string.Format(" cam yaw={0:0.0} pitch={1:0.0} dist={2:0.00}", Mathf.DeltaAngle(0f, orbit.cam_dummy.eulerAngles.y),
                Mathf.DeltaAngle(0f, orbit.cam_dummy.eulerAngles.x), (orbit.cam_dummy.position - orbit.target.position).magnitude) : ""));
    }

    // Traffic cars' indicators and brake lights that show: each frame the range of their alpha is
    // kept; each second it is printed (lowest-highest) and begun again.
    static void Lights(bool print)
    {
        foreach (tCar t in UnityEngine.Object.FindObjectsOfType<tCar>())
        {
            bool l = t.signal_side_L.activeSelf, r = t.signal_side_R.activeSelf;
            float stop = t.signal_stopBack.renderer.sharedMaterial.color.a;
            // A car is skipped unless an indicator is on or its brake light is active with an
            // alpha of at least 0.01.
            if (!l && !r && !(t.signal_stopBack.activeSelf && stop >= 0.01f)) continue;
            Lit k;
            if (!lights.TryGetValue(t, out k)) lights[t] = k = new Lit();
            // With both indicators on, the car counts as hazard, and the left indicator's alpha
            // stands for the pair.
            if (l || r) k.Add(l && r ? "hazard" : l ? "left" : "right", t.signal_side_L.renderer.sharedMaterial.color.a, 0);
            if (t.signal_stopBack.activeSelf && stop >= 0.01f) k.Add("stop", stop, 2);
        }
        if (!print) return;
        var lit = new List<string>();
        // A car whose entry prints empty is left out, such as one whose indicator alpha stayed
        // under 0.01 with no stop light.
        foreach (var k in lights) if (k.Value.ToString() != "") lit.Add(k.Key.name + k.Value);
        if (lit.Count > 0) Console.WriteLine("       lights " + string.Join(", ", lit));
        lights.Clear();
    }

    class Lit
    {
        string side;
        bool stop;
        /// <summary>
        /// Lowest and highest alpha: slots 0 and 1 hold the indicator, slots 2 and 3 the stop
        /// light. Starting the low at 1 and the high at 0 lets the first Add set both.
        /// </summary>
        readonly float[] a = { 1f, 0f, 1f, 0f };
        public void Add(string kind, float alpha, int i)
        {
            if (i == 0) side = kind; else stop = true;
            a[i] = Math.Min(a[i], alpha); a[i + 1] = Math.Max(a[i + 1], alpha);
        }
        /// <summary>
        /// A spread under 0.005 prints as one value: 0.30 and 0.302 give "0.30", while 0.30 and
        /// 0.90 give "0.30-0.90".
        /// </summary>
        static string Range(float lo, float hi) { return lo.ToString("0.00") + (hi - lo >= 0.005f ? "-" + hi.ToString("0.00") : ""); }
        /// <summary>
        /// An indicator whose highest alpha stayed under 0.01 prints nothing.
        /// </summary>
        public override string ToString() { return (a[1] >= 0.01f ? " " + side + " " + Range(a[0], a[1]) : "") + (stop ? " stop " + Range(a[2], a[3]) : ""); }
    }

    // The cars of the generator --traffic switched on (those not RoadManager's): per lane, and how far from the player.
    static void Others(PlayManager pm)
    {
        var lanes = new int[4];
        float lo = float.MaxValue, hi = float.MinValue, z = pm.palyer_car.transform.position.z;
        foreach (tCar t in UnityEngine.Object.FindObjectsOfType<tCar>())
        {
            // Cars that RoadManager holds are skipped, leaving only the other generator's cars.
            if (Array.IndexOf(pm.roadManager.trafficRoad, t) >= 0) continue;
            int k = 0;
            // Each car goes to the nearest of the four x positions in Levels.Lanes; on a tie it
            // keeps the lower lane.
            for (int i = 1; i < 4; i++) if (Math.Abs(t.transform.position.x - Levels.Lanes[i]) < Math.Abs(t.transform.position.x - Levels.Lanes[k])) k = i;
            lanes[k]++;
            // Distances are along z from the player, positive ahead and negative behind.
            lo = Math.Min(lo, t.transform.position.z - z); hi = Math.Max(hi, t.transform.position.z - z);
        }
        int n = lanes[0] + lanes[1] + lanes[2] + lanes[3];
        // The format {0:+0;-0} signs both ends, as in "+120 to -35".
        Console.WriteLine("       " + traffic + ": " + n + " cars (lanes " + string.Join(" ", lanes) + ")" +
            (n > 0 ? string.Format(", {0:+0;-0} to {1:+0;-0} from the player", lo, hi) : ""));
    }

    // Where a HUD element and its world target show, in screen pixels.
    static string OnScreen(Transform ui, Camera uiCam, Transform target, Camera cam)
    {
        // Each point goes through its own camera into viewport space (0 to 1) and is then scaled
        // to pixels; an x of 0.5 on a 1280-wide screen is 640.
        Vector3 a = uiCam.WorldToViewportPoint(ui.position), b = cam.WorldToViewportPoint(target.position);
        var d = new Vector2((a.x - b.x) * Screen.width, (a.y - b.y) * Screen.height);
        return string.Format("at {0:0},{1:0} px, {2:0} px from {3}", a.x * Screen.width, a.y * Screen.height, d.magnitude, target.name);
    }

    // Each bonus label once, the frame its Start has placed it.
    static void Bonuses()
    {
        // A label whose uiCamera is still null has not been placed by Start yet, so it is tried
        // again on later frames.
        foreach (UI_SpawnAtPos s in UnityEngine.Object.FindObjectsOfType<UI_SpawnAtPos>())
            if (s.uiCamera != null && bonuses.Add(s))
                Console.WriteLine("[" + Clock() + "] bonus \"" + s.text + "\" " + OnScreen(s.transform, s.uiCamera, s.target, s.gameCamera));
    }

    // Each traffic pattern the frame it is placed, with its cars still on the road at the frame's end.
    static void Patterns()
    {
        PlayManager pm = UnityEngine.Object.FindObjectOfType<PlayManager>();
        if (pm == null || pm.trafficModule.t_pattern == null) return;
        foreach (TrafficPattern p in pm.trafficModule.t_pattern)
            if (p.last_time == Time.time)
            {
                var cars = new List<string>();
                foreach (tCar c in pm.roadManager.trafficRoad)
                    if (c != null && Array.IndexOf(road, c) < 0)
                        cars.Add("lane " + c.current_line + " +" + (c.transform.position.z - pm.palyer_car.transform.position.z).ToString("0"));
                Console.WriteLine("[" + Clock() + "] " + p.name + ": " + cars.Count + " of its " + p.t_box.Length + " cars on the road" +
                    (cars.Count > 0 ? ": " + string.Join(", ", cars) : ""));
            }
        // A copy, so that later changes to the array cannot alter this frame's snapshot.
        road = (tCar[])pm.roadManager.trafficRoad.Clone();
    }

    static void Labels()
    {
        foreach (UILabel l in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            string old;
            // Unchanged texts are skipped, while a label seen for the first time is always
            // printed.
            if (labels.TryGetValue(l, out old) && old == l.text) continue;
            labels[l] = l.text;
            Console.WriteLine("       label " + l.name + " = \"" + l.text + "\"");
        }
    }
}
