using UnityEngine;

// Token: 0x02000175 RID: 373
public class MenuShared : MonoBehaviour
{
    // Token: 0x04000713 RID: 1811
    public GameObject load_lable;

    // Token: 0x04000714 RID: 1812
    public Fx_FadeSprite fade_screen;

    // Token: 0x04000715 RID: 1813
    public MenuShared.MenuState menuState;

    // Token: 0x04000716 RID: 1814
    public float intro_speed = 1f;

    // Token: 0x0200018F RID: 399
    public enum MenuState
    {
        // Token: 0x040007E6 RID: 2022
        NONE,
        // Token: 0x040007E7 RID: 2023
        GoRace,
        // Token: 0x040007E8 RID: 2024
        StartRace,
        // Token: 0x040007E9 RID: 2025
        GoBack,
        // Token: 0x040007EA RID: 2026
        ExitApp
    }

    // Token: 0x060006A4 RID: 1700 RVA: 0x00056573 File Offset: 0x00054973
    private void Start()
    {
        // The menu opens by fading in at intro_speed.
        this.fade_screen.Fade(true, this.intro_speed);
    }

    // Token: 0x060006A5 RID: 1701 RVA: 0x000565B8 File Offset: 0x000549B8
    public void OnFadeScreen(bool state)
    {
        // The handler ignores its argument and acts on menuState. When the state is NONE, which is
        // the case after the opening fade-in, nothing happens.
        if (this.menuState == MenuShared.MenuState.GoRace)
        {
            this.load_lable.SetActive(true);
            // The loading label is shown before the synchronous load, which blocks until the scene
            // is ready.
            Application.LoadLevel("menu_garage");
        }
        if (this.menuState == MenuShared.MenuState.StartRace)
        {
            this.load_lable.SetActive(true);
            Application.LoadLevel("higtway_nevada");
        }
        if (this.menuState == MenuShared.MenuState.GoBack)
        {
            Application.LoadLevel("menu_intro");
        }
        if (this.menuState == MenuShared.MenuState.ExitApp)
        {
            Application.Quit();
        }
    }
}
