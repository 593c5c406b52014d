/*
 * Holds the menu state shared by the menu screens and fades the screen in on start. When a fade
 * calls OnFadeScreen, the current state picks the scene to load or quits the app, and NONE does
 * nothing.
 */
using UnityEngine;

public class MenuShared : MonoBehaviour
{
    public GameObject load_lable;

    public Fx_FadeSprite fade_screen;

    public MenuState menuState;

    public float intro_speed = 1f;

    public enum MenuState
    {
        NONE,
        GoRace,
        StartRace,
        GoBack,
        ExitApp
    }

    private void Start()
    {
        this.fade_screen.Fade(true, this.intro_speed);
    }

    public void OnFadeScreen(bool state)
    {
        // The state argument is not read; only menuState decides.
        if (this.menuState == MenuState.GoRace)
        {
            this.load_lable.SetActive(true);
            Application.LoadLevel("menu_garage");
        }
        if (this.menuState == MenuState.StartRace)
        {
            this.load_lable.SetActive(true);
            Application.LoadLevel("higtway_nevada");
        }
        if (this.menuState == MenuState.GoBack)
        {
            Application.LoadLevel("menu_intro");
        }
        if (this.menuState == MenuState.ExitApp)
        {
            Application.Quit();
        }
    }
}
