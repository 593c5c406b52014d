/*
 * Holds one traffic layout as a set of boxes, plus the spacing values TrafficModule checks before
 * using it. PatternNew sets every box enabled before a run. When the object is selected in the
 * editor, gizmos show each box as a car-sized cube, colored by type. Relocating boxes also get a
 * faint cube in the target lane, pushed forward by their speed. Optional extra length shows as a
 * yellow extension, and arrow icons show the sign of the speed change.
 */
using UnityEngine;

public class TrafficPattern : MonoBehaviour {
    public tBox[]   t_box;
    public float    module_lenght;
    public float    min_offcet_nearestCar;
    public float    min_offcet_Player;
    public int[]    removable_box;
    public float    last_time = -999f;
    
    public RoadManager roadmaneger;
    
    /// <summary>
    /// Car length used only for gizmo cubes.
    /// </summary>
    private const   float lenght_base = 4.9f;
    
    /// <summary>
    /// Scales how far forward the target-lane gizmo is drawn; reloc_line 1 with speed_add 2 shifts
    /// it 4.8.
    /// </summary>
    private const   float speed_add_factor = 2.4f;
    public void PatternNew () {
        for (int i=0; i<t_box.Length; i++) {
            t_box[i].enabled = true;
        }
    }
    
    void OnDrawGizmosSelected(){
        
        Color color_r = Color.green;
        color_r.a = 0.5f;
        
        Color color_y = Color.green;
        color_y.a = 0.15f;
        
        Color color_w = Color.white;
        color_w.a = 0.5f;
        
        Color color_rd = Color.red;
        color_rd.a = 0.5f;
        
        Color color_sl = Color.yellow;
        color_sl.a = 0.1f;
        
        for (int i=0; i<t_box.Length; i++) {
            
            Vector3 cube_scale      = new Vector3(1.85f,1.45f,lenght_base);
            Vector3 cube_position;
            
            // Non-relocating boxes are red for long vehicles and white otherwise.
            if(t_box[i].reloc_line == 0){
                if(t_box[i].long_vechicle){
                    Gizmos.color = color_rd;
                }else{
                    Gizmos.color = color_w;
                }
                cube_position           = t_box[i].transform.position;
                cube_position.y         += (cube_scale.y/2f);
                Gizmos.DrawCube(cube_position,cube_scale);
            }else{
                Gizmos.color = color_r;
                cube_position           = t_box[i].transform.position;
                cube_position.y         += (cube_scale.y/2f);
                Gizmos.DrawCube(cube_position,cube_scale);
                
                
                
                Vector3 cube_scale_y    = cube_scale;
                Vector3 cube_position_y = t_box[i].transform.position;
                cube_position_y.y       += (cube_scale.y/2f);
                
                int new_line=0;
                // Same lane test as TrafficModule.GenPattern: the box x against each lane centre
                // plus 1.75.
                if(cube_position.x>(roadmaneger.road_lines[0]+1.75f)){
                    new_line=1;
                }
                if(cube_position.x>(roadmaneger.road_lines[1]+1.75f)){
                    new_line=2;
                }
                if(cube_position.x>(roadmaneger.road_lines[2]+1.75f)){
                    new_line=3;
                }
                
                // The ghost cube moves to the target lane only when that index is below the lane
                // count; otherwise it keeps the box's x.
                if((new_line + t_box[i].reloc_line) < roadmaneger.road_lines.Length){
                    cube_position_y.x = roadmaneger.road_lines[new_line+t_box[i].reloc_line];
                }
                
                
                cube_position_y.z       += Mathf.Abs(t_box[i].reloc_line)*speed_add_factor*t_box[i].speed_add;
                
                Gizmos.color = color_y;
                Gizmos.DrawCube(cube_position_y,cube_scale_y);
            }
            
            if(t_box[i].lenght_add>0){
                Gizmos.color = color_sl;
                Vector3 cube_scale_x    = cube_scale;
                Vector3 cube_position_x = t_box[i].transform.position;
                
                // With both offsets the extension begins at the base cube's front face and runs
                // lenght_add forward.
                cube_position_x.z           += (t_box[i].lenght_add/2f);
                cube_position_x.z           += (lenght_base/2f);
                cube_position_x.y           += (cube_scale.y/2f);
                
                cube_scale_x.z              = t_box[i].lenght_add;
                
                Gizmos.DrawCube(cube_position_x,cube_scale_x);
            }
            
            
            Vector3 reloc_icon_pos    = t_box[i].transform.position;
            reloc_icon_pos.y +=(cube_scale.y/2f);
            
            if(t_box[i].speed_add>0){
                Gizmos.DrawIcon(reloc_icon_pos,"arrow_forward");
            }
            
            if(t_box[i].speed_add<0){
                Gizmos.DrawIcon(reloc_icon_pos,"arrow_backward");
                
            }
            
            
        }
    }
}
