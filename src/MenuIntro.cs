/*
 * Handles the home menu buttons, using the MenuShared on the same object for the menu state. Race
 * and exit requests only set that state and start a 2 s fade; MenuShared acts on the state when
 * the fade calls back. The stats button swaps the home screen for a stats screen filled from
 * SessionManager's totals and bests.
 */
using UnityEngine;

public class MenuIntro : MonoBehaviour
{
    private MenuShared menuShared;

    public Fx_FadeSprite fade_screen;

    public GameObject screen_home;

    public GameObject screen_stats;

    public UILabel st_distance_total;

    public UILabel st_distance_best;

    public UILabel st_demolitions_total;

    public UILabel st_demolitions_best;

    public UILabel st_overtakes_total;

    public UILabel st_overtakes_best;

    public UILabel st_jump_total;

    public UILabel st_jump_best;

    private void Start()
    {
        this.menuShared = GetComponent<MenuShared>();
    }

    public void OnButtonRace()
    {
        // Only the first request counts; once a state is set, later race or exit presses are
        // ignored.
        if (this.menuShared.menuState != MenuShared.MenuState.NONE)
        {
            return;
        }
        this.menuShared.menuState = MenuShared.MenuState.GoRace;
        this.fade_screen.Fade(false, 2f);
    }

    public void OnButtonExit()
    {
        if (this.menuShared.menuState != MenuShared.MenuState.NONE)
        {
            return;
        }
        this.menuShared.menuState = MenuShared.MenuState.ExitApp;
        this.fade_screen.Fade(false, 2f);
    }

    public void OnButtonStats()
    {
        this.screen_home.SetActive(false);
        this.screen_stats.SetActive(true);
        // Values are read fresh from SessionManager every time the stats screen opens.
        this.st_distance_total.text = SessionManager.instance.totals_distance.ToString();
        this.st_distance_best.text = SessionManager.instance.best_distance.ToString();
        this.st_overtakes_total.text = SessionManager.instance.totals_overtakes.ToString();
        this.st_overtakes_best.text = SessionManager.instance.best_overtakes.ToString();
        this.st_demolitions_total.text = SessionManager.instance.totals_demolitions.ToString();
        this.st_demolitions_best.text = SessionManager.instance.best_demolitions.ToString();
        // Floored to one decimal. For example, a jump time of 12.79 gives 127 / 10 = 12.7.
        this.st_jump_total.text = (Mathf.FloorToInt(SessionManager.instance.totals_JumpTime * 10f) / 10f).ToString();
        this.st_jump_best.text = (Mathf.FloorToInt(SessionManager.instance.best_JumpTime * 10f) / 10f).ToString();
    }

    public void OnButtonStatsBack()
    {
        this.screen_home.SetActive(true);
        this.screen_stats.SetActive(false);
    }
}
