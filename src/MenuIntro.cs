using UnityEngine;

// Token: 0x02000170 RID: 368
public class MenuIntro : MonoBehaviour
{
    // Token: 0x040006FF RID: 1791
    private MenuShared menuShared;

    // Token: 0x04000700 RID: 1792
    public Fx_FadeSprite fade_screen;

    // Token: 0x04000701 RID: 1793
    public GameObject screen_home;

    // Token: 0x04000702 RID: 1794
    public GameObject screen_stats;

    // Token: 0x04000703 RID: 1795
    public UILabel st_distance_total;

    // Token: 0x04000704 RID: 1796
    public UILabel st_distance_best;

    // Token: 0x04000705 RID: 1797
    public UILabel st_demolitions_total;

    // Token: 0x04000706 RID: 1798
    public UILabel st_demolitions_best;

    // Token: 0x04000707 RID: 1799
    public UILabel st_overtakes_total;

    // Token: 0x04000708 RID: 1800
    public UILabel st_overtakes_best;

    // Token: 0x04000709 RID: 1801
    public UILabel st_jump_total;

    // Token: 0x0400070A RID: 1802
    public UILabel st_jump_best;

    // Token: 0x06000695 RID: 1685 RVA: 0x000561B5 File Offset: 0x000545B5
    private void Start()
    {
        // MenuShared must be on the same GameObject.
        this.menuShared = base.GetComponent<MenuShared>();
    }

    // Token: 0x06000696 RID: 1686 RVA: 0x000561C3 File Offset: 0x000545C3
    public void OnButtonRace()
    {
        // Once a transition has started, further button presses are ignored until the scene
        // changes.
        if (this.menuShared.menuState != MenuShared.MenuState.NONE)
        {
            return;
        }
        this.menuShared.menuState = MenuShared.MenuState.GoRace;
        // Fading out starts the transition. The scene load or quit happens later, in
        // MenuShared.OnFadeScreen, which is assumed to run when the fade ends.
        this.fade_screen.Fade(false, 2f);
    }

    // Token: 0x06000697 RID: 1687 RVA: 0x000561F4 File Offset: 0x000545F4
    public void OnButtonExit()
    {
        if (this.menuShared.menuState != MenuShared.MenuState.NONE)
        {
            return;
        }
        this.menuShared.menuState = MenuShared.MenuState.ExitApp;
        this.fade_screen.Fade(false, 2f);
    }

    // Token: 0x06000698 RID: 1688 RVA: 0x00056225 File Offset: 0x00054625
    public void OnButtonStats()
    {
        this.screen_home.SetActive(false);
        this.screen_stats.SetActive(true);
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

    // Token: 0x06000699 RID: 1689 RVA: 0x00056373 File Offset: 0x00054773
    public void OnButtonStatsBack()
    {
        this.screen_home.SetActive(true);
        this.screen_stats.SetActive(false);
    }
}
