/*
 * Holds the settings of one road section: whether it is a bridge zone, its reserved lane, its
 * obstacle options, and whether it is a station. Ready sets up the gas pumps of a station zone.
 * When selected in the editor, the section is drawn as translucent boxes.
 */
using UnityEngine;

public class RoadZone : MonoBehaviour {

  public float zone_last_time;
  private const float obstacles_min_offcet = 100f;

  private float obstacles_min_z;
  private float obstacles_max_z;

  private const float road_wight = 16f;
  public const float road_section_lenght = 84f;

	public int reserved_line = -1;

  public bool brige_zone = false;
  public bool tramplin_limit;
  public Transform section_begin;
  public Transform section_end;
  public ZoneTrigger zone_trigger;
	public int obstacle_dirtyRoad = 100;
  public Transform[] noObstacle_p0;
  public Transform[] noObstacle_p1;

  //obstacles
  public float obstacles_density = 1f;
  //roadside dicorations
  public bool zone_forest = true;
  public bool zone_station;
	public Obstacle_gasPump[] gasAutomats;


  public void Ready() {
    // Gas pumps are only set up when the zone is a station.
    if (zone_station) {
			for (int i = 0; i < gasAutomats.Length; i++) {
				gasAutomats [i].Ready ();
      }
    }
  }

    void OnDrawGizmosSelected(){
        if (section_begin == null || section_end == null)
            return;

        Vector3 size = new Vector3(road_wight, 8f, 0f);

        Vector3 cube_pos = Vector3.zero;
        Color color = Color.magenta;
        color.a = 0.5f;
        Gizmos.color = color;

        // Each box is 16 wide, 8 high and one section length (84) deep. It starts at the begin or
        // end transform and reaches forward along +z.
        cube_pos = section_begin.position + Vector3.forward * road_section_lenght/2f;
        size.z = road_section_lenght;
        Gizmos.DrawCube(cube_pos, size);

				cube_pos = section_end.position + Vector3.forward * road_section_lenght/2f;
        Gizmos.DrawCube(cube_pos, size);
    }
}
