/*
 * Spawns cop cars through RoadManager when TryAddCop is called after a random delay has passed.
 * The lane is picked from the player car's x position, and when a second, independent timer has
 * also lapsed, a second cop is added in a neighbouring lane at half speed. The delays are
 * rescheduled only after the first spawn succeeds, so a refused spawn is retried on the next call.
 */
using UnityEngine;

public class CopcarsManager : MonoBehaviour {

    public RoadManager roadManager;
    public PlayManager playManager;

    int cops_passed = 0;

    private float next_cop_time = 0;
    private float next_cop_doubleTime = 0;

    public float speed_base = 15;

    // Use this for initialization
    void Start()
    {
        GetNextTime();
    }

    public void TryAddCop()
    {
        if (Time.time > next_cop_time)
        {
            int line = 0;
            // The checks run in order and later ones overwrite earlier ones, so the highest
            // threshold passed wins; e.g. x beyond road_lines[1] + 1.75 but not road_lines[2] +
            // 1.75 gives lane 2. road_lines needs at least three entries.
            if (playManager.palyer_car.transform.position.x > playManager.roadManager.road_lines[0] + 1.75f)
            {
                line = 1;
            }
            if (playManager.palyer_car.transform.position.x > playManager.roadManager.road_lines[1] + 1.75f)
            {
                line = 2;
            }
            if (playManager.palyer_car.transform.position.x > playManager.roadManager.road_lines[2] + 1.75f)
            {
                line = 3;
            }

            // Speed falls between speed_base and four thirds of it; with 15 that is 15 to 20.
            float speed = speed_base + Random.Range(0, speed_base / 3);

            if (roadManager.Copcar_to_Road(line, speed))
            {
                cops_passed++;
                if (Time.time > next_cop_doubleTime)
                {
                    // The partner cop goes one lane up, except from lane 3, which has no higher
                    // lane, so it goes one lane down.
                    if (line < 3)
                    {
                        line++;
                    }
                    else
                    {
                        line--;
                    }
                    if (roadManager.Copcar_to_Road(line, speed / 2))
                    {
                        cops_passed++;
                    }
                }
                GetNextTime();
            }
        }

    }

    void GetNextTime()
    {
        next_cop_time = Time.time + Random.Range(0.5f, 2f);
        // The double-spawn time is re-rolled only once it has passed, so a pending one is not
        // pushed further back by each single spawn.
        if (Time.time > next_cop_doubleTime)
        {
            next_cop_doubleTime = Time.time + Random.Range(0.5f, 2f);
        }
    }
}
