/*
 * Flashes a police siren by flipping between red and blue every siren_interval seconds. Each flip
 * swaps on/off materials on the two light meshes and enables the glow object of the lit colour
 * only. Start picks a random timer head start and a random sound start offset, so cars created
 * together do not flash or sound in step.
 */
using UnityEngine;

public class CopCarSiren : MonoBehaviour {

    public Material siren_red_on;
    public Material siren_blue_on;

    public Material siren_red_off;
    public Material siren_blue_off;

    float siren_timer = 0;
    float siren_interval = 0.15f;
    public GameObject siren_mesh_blue;
    public GameObject siren_mesh_red;
    public GameObject siren_glow_red;
    public GameObject siren_glow_blue;

    public AudioSource siren_sound;

    // Use this for initialization
	void Start () {

        // Since the interval is 0.15 s, this head start makes the first flip come after 0 to 0.15
        // s.
        siren_timer += Random.Range(0f, 0.15f);

        // The field defaults to false, but starting red here means the first flip in Update turns
        // the siren blue.
        state_red = true;

        siren_glow_red.SetActive(true);
        siren_glow_blue.SetActive(false);

        siren_mesh_blue.renderer.material = siren_blue_off;
        siren_mesh_red.renderer.material = siren_red_on;

        siren_sound.time = Random.Range(0f, 0.5f);
        siren_sound.Play();
	}
	
	// Update is called once per frame
    bool state_red = false;
	void Update () {


        siren_timer += Time.deltaTime;

        if (siren_timer > siren_interval)
        {


            state_red = !state_red;
            // Resetting to zero rather than subtracting the interval drops any overshoot, so at
            // low frame rates each phase lasts a little longer than 0.15 s.
            siren_timer = 0;

            if (state_red)
            {
                siren_mesh_blue.renderer.material = siren_blue_off;
                siren_mesh_red.renderer.material = siren_red_on;
            }
            else
            {
                siren_mesh_blue.renderer.material = siren_blue_on;
                siren_mesh_red.renderer.material = siren_red_off;
            }

            siren_glow_red.SetActive(state_red);
            siren_glow_blue.SetActive(!state_red);

        }
	}
}
