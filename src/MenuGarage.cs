/*
 * Buttons of the garage menu. Race and back each set MenuShared's state and start a two-second
 * fade out, but only while the state is NONE, so the first of them wins. The car button steps
 * through the session's cars and returns the orbit camera to its home view.
 */
using UnityEngine;

public class MenuGarage : MonoBehaviour
{
    private MenuShared menuShared;

    public Fx_FadeSprite fade_screen;

    public DragMouseOrbit orbit;

    private Quaternion home_rot;

    private void Start()
    {
        // home_rot is the camera's rotation at Start, so orbit must be assigned before then.
        this.menuShared = GetComponent<MenuShared>();
        this.home_rot = this.orbit.cam_dummy.rotation;
    }

    public void OnButtonRace()
    {
        if (this.menuShared.menuState != MenuShared.MenuState.NONE)
        {
            return;
        }
        this.menuShared.menuState = MenuShared.MenuState.StartRace;
        this.fade_screen.Fade(false, 2f);
    }

    public void OnButtonBack()
    {
        if (this.menuShared.menuState != MenuShared.MenuState.NONE)
        {
            return;
        }
        this.menuShared.menuState = MenuShared.MenuState.GoBack;
        this.fade_screen.Fade(false, 2f);
    }

    /// <summary>
    /// The index wraps after the last car: with three car_prefs, id 2 becomes 0.
    /// </summary>
    public void OnButtonCar()
    {
        // The next car the session has tuning for, shown from the orbit's home view.
        SessionManager.instance.playerCar_id = (SessionManager.instance.playerCar_id + 1) % SessionManager.instance.car_prefs.Length;
        this.orbit.CamHome(this.orbit.home_pos, this.home_rot);
    }
}
