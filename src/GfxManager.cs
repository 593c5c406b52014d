using System;
using UnityEngine;

// Token: 0x0200015A RID: 346
public class GfxManager : MonoBehaviour
{
    // Token: 0x04000664 RID: 1636
    public PlayManager playManager;

    // Token: 0x04000665 RID: 1637
    private CarPlayer carPlayer;

    // Token: 0x04000666 RID: 1638
    public Camera cam_follow;

    // Token: 0x04000667 RID: 1639
    public UI_FollowOnScreen[] fx_stoplight_flares = new UI_FollowOnScreen[2];

    // Token: 0x04000668 RID: 1640
    public UI_FollowOnScreen[] fx_nos_flares = new UI_FollowOnScreen[2];

    // Token: 0x04000669 RID: 1641
    public Transform panel_hud;

    // Token: 0x0400066A RID: 1642
    public GameObject hud_bonusLable;

    // Token: 0x0400066B RID: 1643
    public Transform hud_trg_hud_bonus_L;

    // Token: 0x0400066C RID: 1644
    public Transform hud_trg_hud_bonus_R;

    // Token: 0x0400066D RID: 1645
    public Transform hud_trg_hud_bonus_Center;

    // Token: 0x0400066E RID: 1646
    public UISprite[] dashboard_trg;

    // Token: 0x0400066F RID: 1647
    private ParticleEmitter[] fx_nos_trail = new ParticleEmitter[2];

    // Token: 0x04000670 RID: 1648
    private float fx_nos_trail_deactivetime;

    // Token: 0x04000671 RID: 1649
    public Transform fx_stoplightProjector;

    // Token: 0x04000672 RID: 1650
    public UIPanel dash_kmh_broken;

    // Token: 0x04000673 RID: 1651
    public UIPanel dash_rpm_broken;

    // Token: 0x04000674 RID: 1652
    public UIPanel basted_root;

    // Token: 0x04000675 RID: 1653
    public UISlider basted_bar;

    // Token: 0x04000676 RID: 1654
    public GameObject ui_root_guiMain;

    // Token: 0x04000677 RID: 1655
    public GameObject ui_root_pauseScreen;

    // Token: 0x04000678 RID: 1656
    public Transform dash_kmh;

    // Token: 0x04000679 RID: 1657
    public Transform dash_rpm;

    // Token: 0x0400067A RID: 1658
    public Transform dash_brake;

    // Token: 0x0400067B RID: 1659
    public Transform dash_accel;

    // Token: 0x0400067C RID: 1660
    public UILabel[] meterBox;

    // Token: 0x0400067D RID: 1661
    public UIPanel fade_sprite;

    // Token: 0x0400067E RID: 1662
    private float fade_sprite_alph;

    // Token: 0x0400067F RID: 1663
    private float fade_sprite_dump = 0.7f;

    // Token: 0x04000680 RID: 1664
    private bool fade_retry_animation;

    // Token: 0x04000681 RID: 1665
    private bool fade_home_animation;

    // Token: 0x04000682 RID: 1666
    public UISprite fadetop_sprite;

    // Token: 0x04000683 RID: 1667
    public UISprite fadedonw_sprite;

    // Token: 0x04000684 RID: 1668
    public Color[] fadetop_color;

    // Token: 0x04000685 RID: 1669
    public Color[] fadedonw_color;

    // Token: 0x04000686 RID: 1670
    private int fadetop_target;

    // Token: 0x04000687 RID: 1671
    public float fadetop_dump = 1f;

    // Token: 0x04000688 RID: 1672
    private bool fadetop_active;

    // Token: 0x04000689 RID: 1673
    private bool showroom_init;

    // Token: 0x0400068A RID: 1674
    private bool showroom_totals;

    // Token: 0x0400068B RID: 1675
    private float showroom_init_time;

    // Token: 0x0400068C RID: 1676
    public GameObject[] gameplay_gui;

    // Token: 0x0400068D RID: 1677
    public GameObject showroom_gui;

    // Token: 0x0400068E RID: 1678
    public GameObject showroom;

    // Token: 0x0400068F RID: 1679
    public UIPanel showroom_panel_bottom;

    // Token: 0x04000690 RID: 1680
    public GameObject world;

    // Token: 0x04000691 RID: 1681
    private bool stats_computed;

    // Token: 0x04000692 RID: 1682
    public UILabel st_distance_value;

    // Token: 0x04000693 RID: 1683
    public UILabel st_distance_income;

    // Token: 0x04000694 RID: 1684
    private float st_distance_income_computing;

    // Token: 0x04000695 RID: 1685
    private int st_distance_incomeTotal;

    // Token: 0x04000696 RID: 1686
    public UILabel st_overtakes_value;

    // Token: 0x04000697 RID: 1687
    public UILabel st_overtakes_income;

    // Token: 0x04000698 RID: 1688
    private float st_overtakes_income_computing;

    // Token: 0x04000699 RID: 1689
    private int st_overtakes_incomeTotal;

    // Token: 0x0400069A RID: 1690
    public UILabel st_jump_value;

    // Token: 0x0400069B RID: 1691
    public UILabel st_jump_income;

    // Token: 0x0400069C RID: 1692
    private float st_jump_income_computing;

    // Token: 0x0400069D RID: 1693
    private int st_jump_incomeTotal;

    // Token: 0x0400069E RID: 1694
    public UILabel st_demolitions_value;

    // Token: 0x0400069F RID: 1695
    public UILabel st_demolitions_income;

    // Token: 0x040006A0 RID: 1696
    private float st_demolitions_income_computing;

    // Token: 0x040006A1 RID: 1697
    private int st_demolitions_incomeTotal;

    // Token: 0x040006A2 RID: 1698
    private int st_money_income_total;

    // Token: 0x040006A3 RID: 1699
    public UILabel st_money_income_total_lable;

    // Token: 0x040006A4 RID: 1700
    private int stats_calc_speed = 15;

    // Token: 0x040006A5 RID: 1701
    public Transform vechicle_pos_show;

    // Token: 0x040006A6 RID: 1702
    public AudioSource track_danger;

    // Token: 0x040006A7 RID: 1703
    public AudioSource track_music;

    // Token: 0x040006A8 RID: 1704
    public UISprite nos_sprite;

    // Token: 0x040006A9 RID: 1705
    public UISprite[] copfx;

    // Token: 0x040006AA RID: 1706
    private int copfx_active;

    // Token: 0x040006AB RID: 1707
    private int copfx_count;

    // Token: 0x040006AC RID: 1708
    public float copfx_dump = 5f;

    // Token: 0x040006AD RID: 1709
    private bool intro = true;

    // Token: 0x040006AE RID: 1710
    public float intro_distance = 30f;

    // Token: 0x040006AF RID: 1711
    public float distance_dump = 10f;

    // Token: 0x040006B0 RID: 1712
    private float copcar_y = 0.027f;

    // Token: 0x040006B1 RID: 1713
    public GameObject[] copcars_intro;

    // Token: 0x040006B2 RID: 1714
    private float[] copcars_speed;

    // Token: 0x040006B3 RID: 1715
    private UI_SpawnAtPos hud_bonusCenterInstance;

    // Token: 0x040006B4 RID: 1716
    private float hud_bonusCenter_lastUpdate;

    // Token: 0x06000647 RID: 1607 RVA: 0x00053438 File Offset: 0x00051838
    private void Start()
    {
        // The car is cached once here, so Update assumes the play manager has its player car
        // assigned before this Start runs.
        this.carPlayer = this.playManager.palyer_car;
        // The four dashboard parts start 100 units off to each side and slide in during the intro;
        // the intro only ends once dash_kmh has reached x = 0.
        this.dash_kmh.localPosition = new Vector3(100f, 0f, 0f);
        this.dash_rpm.localPosition = new Vector3(-100f, 0f, 0f);
        this.dash_accel.localPosition = new Vector3(100f, 0f, 0f);
        this.dash_brake.localPosition = new Vector3(-100f, 0f, 0f);
        // The screen starts fully faded and the intro fades it in.
        this.fade_sprite_alph = 1f;
        this.copcars_speed = new float[2];
        // The two intro cop cars get different speeds, one random between 18 and 20 and one fixed
        // at 23, so they pull apart during the intro.
        this.copcars_speed[0] = UnityEngine.Random.Range(18f, 20f);
        this.copcars_speed[1] = 23f;
        this.hud_trg_hud_bonus_L = this.playManager.palyer_car.hud_trg_hud_bonus_L;
        this.hud_trg_hud_bonus_R = this.playManager.palyer_car.hud_trg_hud_bonus_R;
        this.hud_trg_hud_bonus_Center = this.playManager.palyer_car.hud_trg_hud_bonus_Center;
        this.track_danger = this.playManager.palyer_car.track_danger;
        this.track_music = this.playManager.palyer_car.track_music;
        this.fx_nos_trail[0] = this.playManager.palyer_car.fx_nos_trail[0];
        this.fx_nos_trail[1] = this.playManager.palyer_car.fx_nos_trail[1];
        // The trails start hidden; Update turns them on only while boost is active.
        this.fx_nos_trail[0].gameObject.SetActive(false);
        this.fx_nos_trail[1].gameObject.SetActive(false);
    }

    // Token: 0x06000648 RID: 1608 RVA: 0x00053598 File Offset: 0x00051998
    public void AddHudLable(int hud_type, int hud_side, string hud_text)
    {
        if (hud_type == 1)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate(this.hud_bonusLable, Vector3.zero, Quaternion.identity) as GameObject;
            UI_SpawnAtPos component = gameObject.GetComponent<UI_SpawnAtPos>();
            component.text = hud_text;

            // Side 1 picks the R target and any other value picks L.
            if (hud_side == 1)
            {
                component.target = this.hud_trg_hud_bonus_R;
            }
            else
            {
                component.target = this.hud_trg_hud_bonus_L;
            }
            gameObject.transform.parent = this.panel_hud;
            // Copying lossyScale into localScale after reparenting undoes the change in scale that
            // the panel's scale would otherwise add.
            gameObject.transform.localScale = gameObject.transform.lossyScale;
            gameObject.SetActive(true);
        }
        if (hud_type == 2)
        {
            // Only one type 2 label exists at a time. Calls made within 0.2 s of each other
            // rewrite its text instead of spawning a new label.
            if (this.hud_bonusCenterInstance == null)
            {
                GameObject gameObject2 = UnityEngine.Object.Instantiate(this.hud_bonusLable, Vector3.zero, Quaternion.identity) as GameObject;
                UI_SpawnAtPos component2 = gameObject2.GetComponent<UI_SpawnAtPos>();
                component2.text = hud_text;

                gameObject2.transform.parent = this.panel_hud;
                // The type 2 label is drawn 1.3 times larger and follows its target while it is
                // still being updated.
                gameObject2.transform.localScale = gameObject2.transform.lossyScale * 1.3f;
                component2.follow = true;
                component2.target = this.hud_trg_hud_bonus_Center;
                gameObject2.SetActive(true);
                this.hud_bonusCenter_lastUpdate = Time.time;
                this.hud_bonusCenterInstance = component2;
            }
            else
            {
                this.hud_bonusCenterInstance.text = hud_text;
                this.hud_bonusCenter_lastUpdate = Time.time;
            }
        }
    }

    // Token: 0x06000649 RID: 1609 RVA: 0x000536DC File Offset: 0x00051ADC
    private void Update()
    {
        // Distance is shown as stats_distance × 0.65, the same factor the results screen uses. For
        // example, 1000 gives 650.
        if (Mathf.FloorToInt((float)this.playManager.stats_distance * 0.65f) > 0)
        {
            string text = Mathf.FloorToInt((float)this.playManager.stats_distance * 0.65f).ToString();
            // The digits are filled from the right, so meterBox[0] holds the ones digit. If the
            // number has fewer digits than there are boxes, the loop stops and the higher boxes
            // keep their old text.
            for (int i = 0; i < this.meterBox.Length; i++)
            {
                if (text.Length - 1 - i < 0)
                {
                    break;
                }
                this.meterBox[i].text = text.Substring(text.Length - 1 - i, 1);
                if (this.meterBox[i].text == "0")
                {
                    // A zero digit is shown as the letter "o".
                    this.meterBox[i].text = "o";
                }
            }
        }
        // Boost below 0.2 shows an empty gauge, and full boost fills it to 0.65. For example, 0.6
        // gives 0.325.
        this.nos_sprite.fillAmount = GfxManager.Remap(this.carPlayer.nos_amount, 0.2f, 1f, 0f, 0.65f, true);
        if (this.fadetop_active)
        {
            Color a = this.fadetop_sprite.color;
            a = Color.Lerp(a, this.fadetop_color[this.fadetop_target], Time.deltaTime * this.fadetop_dump);
            this.fadetop_sprite.color = a;
            // The fade ends when red, green and blue are each within 0.01 of the preset.
            if (Mathf.Abs(a.r - this.fadetop_color[this.fadetop_target].r) < 0.01f && Mathf.Abs(a.g - this.fadetop_color[this.fadetop_target].g) < 0.01f && Mathf.Abs(a.b - this.fadetop_color[this.fadetop_target].b) < 0.01f)
            {
                this.fadetop_active = false;
            }
        }
        if (this.fade_sprite_alph > 0f)
        {
            this.fade_sprite.gameObject.SetActive(true);
            this.fade_sprite.alpha = this.fade_sprite_alph;
        }
        else
        {
            this.fade_sprite.gameObject.SetActive(false);
        }
        if (this.fade_retry_animation)
        {
            // The fade to retry or home runs 4 times faster than the intro fade. OnRetryScreen or
            // OnHomeScreen is then called on every frame while the alpha stays at or above 1.
            this.fade_sprite_alph += Time.deltaTime * this.fade_sprite_dump * 4f;
            if (this.fade_sprite_alph >= 1f)
            {
                this.playManager.OnRetryScreen();
            }
        }
        if (this.fade_home_animation)
        {
            this.fade_sprite_alph += Time.deltaTime * this.fade_sprite_dump * 4f;
            if (this.fade_sprite_alph >= 1f)
            {
                this.playManager.OnHomeScreen();
            }
        }
        if (this.intro)
        {
            this.fade_sprite_alph -= Time.deltaTime * this.fade_sprite_dump;
            if (this.fade_sprite_alph < 0f)
            {
                this.fade_sprite_alph = 0f;
            }
            if (this.intro_distance > 0f)
            {
                this.intro_distance = Mathf.MoveTowards(this.intro_distance, 0f, Time.deltaTime * this.distance_dump);
            }
            // Once the intro distance drops below 8, the dashboard slides in at 200 units per
            // second, which takes about half a second from 100.
            if (this.intro_distance < 8f && this.dash_kmh.localPosition.x != 0f)
            {
                this.dash_kmh.localPosition = Vector3.MoveTowards(this.dash_kmh.localPosition, Vector3.zero, Time.deltaTime * 200f);
                this.dash_rpm.localPosition = Vector3.MoveTowards(this.dash_rpm.localPosition, Vector3.zero, Time.deltaTime * 200f);
                this.dash_accel.localPosition = Vector3.MoveTowards(this.dash_accel.localPosition, Vector3.zero, Time.deltaTime * 200f);
                this.dash_brake.localPosition = Vector3.MoveTowards(this.dash_brake.localPosition, Vector3.zero, Time.deltaTime * 200f);
            }
            // The intro ends only when the countdown is exactly 0 and the dashboard is exactly
            // centered. MoveTowards lands on its target exactly, so the equality checks can
            // succeed.
            if (this.intro_distance == 0f && this.dash_kmh.localPosition.x == 0f)
            {
                this.intro = false;
                this.playManager.OnIntroDone();
                this.copcars_intro[0].SetActive(false);
                this.copcars_intro[1].SetActive(false);
            }
            // The velocity is still set on the frame the cop cars are deactivated. After that the
            // intro flag is false and this block no longer runs.
            this.copcars_intro[0].rigidbody.velocity = Vector3.forward * this.copcars_speed[0];
            this.copcars_intro[1].rigidbody.velocity = Vector3.forward * this.copcars_speed[1];
        }
        // After 0.2 s with no update, the center label stops following and is released, so the
        // next type 2 call creates a new label.
        if (Time.time - this.hud_bonusCenter_lastUpdate > 0.2f && this.hud_bonusCenterInstance != null)
        {
            this.hud_bonusCenterInstance.follow = false;
            this.hud_bonusCenterInstance = null;
        }
        this.DashboardSigns();
        this.BustedBar();
        this.SoundTrack();
        float num = 0f;
        // Negative forward input counts as braking, and the brake-light flares fade in.
        if (this.carPlayer.forward_value < 0f)
        {
            num = 1f;
        }
        this.fx_stoplight_flares[0].alpha_trg = num;
        this.fx_stoplight_flares[1].alpha_trg = num;
        // The flares are activated only outside intro mode. They are never deactivated here;
        // fading them out is left to the alpha target.
        if (num > 0f && !this.playManager.intro_mode)
        {
            if (!this.fx_stoplight_flares[0].gameObject.activeSelf)
            {
                this.fx_stoplight_flares[0].gameObject.SetActive(true);
            }
            if (!this.fx_stoplight_flares[1].gameObject.activeSelf)
            {
                this.fx_stoplight_flares[1].gameObject.SetActive(true);
            }
        }
        float num2 = 0f;
        if (this.carPlayer.nos_activated && !this.carPlayer.wrecked)
        {
            num2 = 1f;
        }
        this.fx_nos_flares[0].alpha_trg = num2;
        this.fx_nos_flares[1].alpha_trg = num2;
        if (num2 > 0f && !this.playManager.intro_mode)
        {
            if (!this.fx_nos_flares[0].gameObject.activeSelf)
            {
                this.fx_nos_flares[0].gameObject.SetActive(true);
            }
            if (!this.fx_nos_flares[1].gameObject.activeSelf)
            {
                this.fx_nos_flares[1].gameObject.SetActive(true);
            }
        }
        if (num2 > 0f)
        {
            this.fx_nos_trail[0].gameObject.SetActive(true);
            this.fx_nos_trail[1].gameObject.SetActive(true);
            this.fx_nos_trail[0].particleEmitter.emit = true;
            this.fx_nos_trail[1].particleEmitter.emit = true;
            this.fx_nos_trail_deactivetime = 0f;
        }
        else if (this.fx_nos_trail[0].gameObject.activeSelf)
        {
            this.fx_nos_trail[0].particleEmitter.emit = false;
            this.fx_nos_trail[1].particleEmitter.emit = false;
            // The trail objects stay active for 0.3 s after emission stops, so particles already
            // emitted can finish before the object is turned off.
            this.fx_nos_trail_deactivetime += Time.deltaTime;
            if (this.fx_nos_trail_deactivetime > 0.3f)
            {
                this.fx_nos_trail[0].gameObject.SetActive(false);
                this.fx_nos_trail[1].gameObject.SetActive(false);
            }
        }
        Vector3 localPosition = this.fx_stoplightProjector.transform.localPosition;
        // The projector target height is 0.3 while braking and 1.3 otherwise. It is hidden once it
        // rises above 1, which takes about 0.14 s at 5 units per second.
        float b = 1f - num + 0.3f;
        localPosition.y = Mathf.MoveTowards(localPosition.y, b, Time.deltaTime * 5f);
        this.fx_stoplightProjector.transform.localPosition = localPosition;
        if (localPosition.y > 1f)
        {
            this.fx_stoplightProjector.gameObject.SetActive(false);
        }
        else
        {
            this.fx_stoplightProjector.gameObject.SetActive(true);
        }
        if (this.carPlayer.wrecked && !this.showroom_init)
        {
            this.dash_rpm_broken.gameObject.SetActive(true);
            this.dash_kmh_broken.gameObject.SetActive(true);
            // The dashboard waits 1.3 s after the crash before sliding out and starting the fade
            // to black.
            if (this.carPlayer.wrecked_time >= 1.3f)
            {
                this.dash_kmh.localPosition = Vector3.MoveTowards(this.dash_kmh.localPosition, new Vector3(100f, 0f, 0f), Time.deltaTime * 100f);
                this.dash_rpm.localPosition = Vector3.MoveTowards(this.dash_rpm.localPosition, new Vector3(-100f, 0f, 0f), Time.deltaTime * 100f);
                this.dash_accel.localPosition = Vector3.MoveTowards(this.dash_accel.localPosition, new Vector3(100f, 0f, 0f), Time.deltaTime * 100f);
                this.dash_brake.localPosition = Vector3.MoveTowards(this.dash_brake.localPosition, new Vector3(-100f, 0f, 0f), Time.deltaTime * 100f);
                // If the fade sprite is inactive, the fade restarts from 0 and so does not pick up
                // a leftover alpha.
                if (!this.fade_sprite.gameObject.activeSelf)
                {
                    this.fade_sprite_alph = 0f;
                }
                this.fade_sprite_alph += Time.deltaTime * this.fade_sprite_dump;
            }
            // Both conditions must hold, so the showroom opens only after the dashboard is fully
            // out and the screen is fully black. After that, showroom_init blocks this branch.
            if (this.dash_kmh.localPosition.x == 100f && this.fade_sprite_alph >= 1f)
            {
                this.SwitchToShowroom();
            }
        }
        if (this.showroom_init && !this.showroom_totals)
        {
            // The showroom fades in 1.5 times faster than the intro, and the income count-up
            // starts when the fade is done.
            this.fade_sprite_alph -= Time.deltaTime * this.fade_sprite_dump * 1.5f;
            if (this.fade_sprite_alph <= 0f)
            {
                this.ShowroomTotals();
            }
        }
        if (this.playManager.suv_attackMode || this.intro)
        {
            this.copfx[0].gameObject.SetActive(true);
            this.copfx[1].gameObject.SetActive(true);
            float num3 = 0.5f;
            // Each light steps through 0.5 and 0 five times, starting at 0. It counts one step
            // each time the target is reached, and after five steps the other light takes over.
            if (this.copfx_count == 0 || this.copfx_count == 2 || this.copfx_count == 4)
            {
                num3 = 0f;
            }
            this.copfx[this.copfx_active].alpha = Mathf.MoveTowards(this.copfx[this.copfx_active].alpha, num3, Time.deltaTime * this.copfx_dump);
            if (this.copfx[this.copfx_active].alpha == num3)
            {
                this.copfx_count++;
            }
            if (this.copfx_count == 5)
            {
                if (this.copfx_active == 0)
                {
                    this.copfx_active = 1;
                }
                else
                {
                    this.copfx_active = 0;
                }
                this.copfx_count = 0;
            }
        }
        else
        {
            this.copfx[0].gameObject.SetActive(false);
            this.copfx[1].gameObject.SetActive(false);
        }
        if (this.showroom_totals)
        {
            bool flag = true;
            // Each line counts up by 15 per frame, so the speed depends on frame rate, and it is
            // clamped to its total. For example, a total of 100 takes 7 frames.
            if (this.st_distance_income_computing < (float)this.st_distance_incomeTotal)
            {
                flag = false;
                this.st_distance_income_computing += (float)this.stats_calc_speed;
                if (this.st_distance_income_computing > (float)this.st_distance_incomeTotal)
                {
                    this.st_distance_income_computing = (float)this.st_distance_incomeTotal;
                }
                this.st_distance_income.text = "+" + SessionManager.MoneyToString(Mathf.FloorToInt(this.st_distance_income_computing)) + "$";
            }
            if (this.st_overtakes_income_computing < (float)this.st_overtakes_incomeTotal)
            {
                flag = false;
                this.st_overtakes_income_computing += (float)this.stats_calc_speed;
                if (this.st_overtakes_income_computing > (float)this.st_overtakes_incomeTotal)
                {
                    this.st_overtakes_income_computing = (float)this.st_overtakes_incomeTotal;
                }
                this.st_overtakes_income.text = "+" + SessionManager.MoneyToString(Mathf.FloorToInt(this.st_overtakes_income_computing)) + "$";
            }
            if (this.st_jump_income_computing < (float)this.st_jump_incomeTotal)
            {
                flag = false;
                this.st_jump_income_computing += (float)this.stats_calc_speed;
                if (this.st_jump_income_computing > (float)this.st_jump_incomeTotal)
                {
                    this.st_jump_income_computing = (float)this.st_jump_incomeTotal;
                }
                this.st_jump_income.text = "+" + SessionManager.MoneyToString(Mathf.FloorToInt(this.st_jump_income_computing)) + "$";
            }
            if (this.st_demolitions_income_computing < (float)this.st_demolitions_incomeTotal)
            {
                flag = false;
                this.st_demolitions_income_computing += (float)this.stats_calc_speed;
                if (this.st_demolitions_income_computing > (float)this.st_demolitions_incomeTotal)
                {
                    this.st_demolitions_income_computing = (float)this.st_demolitions_incomeTotal;
                }
                this.st_demolitions_income.text = "+" + SessionManager.MoneyToString(Mathf.FloorToInt(this.st_demolitions_income_computing)) + "$";
            }

            // The total shown is the sum of the four lines as they count up, so it includes
            // demolition income.
            this.st_money_income_total = Mathf.FloorToInt(this.st_distance_income_computing + this.st_overtakes_income_computing + this.st_jump_income_computing + this.st_demolitions_income_computing);
            this.st_money_income_total_lable.text = "+" + SessionManager.MoneyToString(this.st_money_income_total) + "$";

        }
        if (this.showroom_totals && Time.time - this.showroom_init_time > 1.5f)
        {
            this.showroom_panel_bottom.gameObject.SetActive(true);
            this.showroom_panel_bottom.alpha = Mathf.MoveTowards(this.showroom_panel_bottom.alpha, 1f, Time.deltaTime);
        }
    }

    // Token: 0x0600064A RID: 1610 RVA: 0x00053F0A File Offset: 0x0005230A
    private void ShowroomTotals()
    {
        this.showroom_totals = true;
    }

    // Token: 0x0600064B RID: 1611 RVA: 0x00053F14 File Offset: 0x00052314
    private void SwitchToShowroom()
    {

        // Distance pays half of the shown metres. For example, a stats_distance of 1000 gives 650
        // m and 325$.
        this.st_distance_incomeTotal = Mathf.FloorToInt(0.5f * ((float)this.playManager.stats_distance) * 0.65f);
        this.st_distance_value.text = Mathf.FloorToInt((float)this.playManager.stats_distance * 0.65f).ToString() + " m.";

        this.st_overtakes_incomeTotal = Mathf.FloorToInt((float)this.playManager.stats_overtake_count * 15f);
        this.st_overtakes_value.text = Mathf.FloorToInt((float)this.playManager.stats_overtake_count).ToString();

        this.st_jump_incomeTotal = Mathf.FloorToInt((float)this.playManager.stats_airTime * 100f);
        // Floored to one decimal, for example 12.79 s shows 12.7 s.
        this.st_jump_value.text = (Mathf.FloorToInt((float)this.playManager.stats_airTime * 10f) / 10f).ToString() + " s.";

        this.st_demolitions_incomeTotal = Mathf.FloorToInt((float)this.playManager.stats_destructions * 50f);
        this.st_demolitions_value.text = Mathf.FloorToInt((float)this.playManager.stats_destructions).ToString();
        Debug.Log((float)this.playManager.stats_destructions * 50f);

        // The amount passed to SessionManager is the total shown on screen, demolitions included.
        int moneyIncome = Mathf.FloorToInt(this.st_distance_incomeTotal + this.st_overtakes_incomeTotal + ((float)this.playManager.stats_airTime * 100f)) + this.st_demolitions_incomeTotal;
        SessionManager.instance.RaceStatsCompleted(moneyIncome, Mathf.FloorToInt((float)this.playManager.stats_distance * 0.65f), this.playManager.stats_overtake_count, 0, this.playManager.stats_destructions, this.playManager.stats_airTime);

        for (int i = 0; i < this.gameplay_gui.Length; i++)
        {
            this.gameplay_gui[i].SetActive(false);
        }
        this.cam_follow.gameObject.SetActive(false);
        this.world.SetActive(false);
        this.showroom.SetActive(true);
        this.showroom_gui.SetActive(true);
        // The car is stopped, silenced and moved to the showroom spot so that it can be shown
        // there. Control, sound and damage are disabled first.
        this.carPlayer.GetComponent<CarControl>().enabled = false;
        this.carPlayer.rigidbody.velocity = Vector3.zero;
        this.carPlayer.rigidbody.angularVelocity = Vector3.zero;
        this.carPlayer.GetComponent<CarSound>().enabled = false;
        this.carPlayer.GetComponent<tCar_Damage>().enabled = false;
        this.carPlayer.audio_root.SetActive(false);
        this.carPlayer.fx_particles_root.SetActive(false);
        this.carPlayer.transform.position = this.vechicle_pos_show.position;
        this.carPlayer.transform.rotation = this.vechicle_pos_show.rotation;
        this.carPlayer.SwichWheelsMesh(true);
        this.showroom_init = true;
        if (GoogleAnalytics.instance != null)
        {
            GoogleAnalytics.instance.LogScreen("race_time: " + Mathf.FloorToInt(this.playManager.st_leveltime));
        }
        this.showroom_init_time = Time.time;
        // If an ad is shown, the bottom panel appears 2 s later.
        bool flag = SessionManager.instance.AdsTryShow(true, false);
        if (flag)
        {
            this.showroom_init_time += 2f;
        }
        Debug.Log("ads here");
    }

    // Token: 0x0600064C RID: 1612 RVA: 0x00054381 File Offset: 0x00052781
    public void ScreenRetryStart()
    {
        Debug.Log("ScreenRetryStart");
        this.fade_retry_animation = true;
        this.fade_sprite_alph = 0f;
    }

    // Token: 0x0600064D RID: 1613 RVA: 0x000543A0 File Offset: 0x000527A0
    public void ScreenHomeStart()
    {
        Debug.Log("ScreenHomeStart");
        this.fade_home_animation = true;
        this.fade_sprite_alph = 0f;
    }

    // Token: 0x0600064E RID: 1614 RVA: 0x000543BF File Offset: 0x000527BF
    public void OnFadetop(int trg_color)
    {
        this.fadetop_target = trg_color;
        this.fadetop_active = true;
    }

    // Token: 0x0600064F RID: 1615 RVA: 0x000543D0 File Offset: 0x000527D0
    public void OnGamePause(bool state)
    {
        this.ui_root_guiMain.SetActive(!state);
        this.ui_root_pauseScreen.SetActive(state);
    }

    // Token: 0x06000650 RID: 1616 RVA: 0x000543F0 File Offset: 0x000527F0
    private void BustedBar()
    {
        float to = 0f;
        // The meter shows while busted_gravity is positive and the car is not wrecked. It fades in
        // at 1 per second and out at 0.5 per second.
        if (this.playManager.busted_gravity > 0f && !this.carPlayer.wrecked)
        {
            to = 1f;
        }
        float num = 1f;
        if (to == 0f)
        {
            num = 0.5f;
        }
        this.basted_root.alpha = Mathf.MoveTowards(this.basted_root.alpha, to, Time.deltaTime * num);
        this.basted_bar.value = this.playManager.busted_value;
        if (this.basted_root.alpha == 0f)
        {
            this.basted_root.gameObject.SetActive(false);
        }
        else
        {
            this.basted_root.gameObject.SetActive(true);
        }
    }

    // Token: 0x06000651 RID: 1617 RVA: 0x000544BC File Offset: 0x000528BC
    private void SoundTrack()
    {
        float to = 1f;
        float to2 = 0f;
        // The danger track plays when the arrest value is above 0.65 and the meter is visible, or
        // during SUV attack mode or the intro. The to2 > 0 term is always false at this point.
        if (this.playManager.busted_value > 0.65f && this.basted_root.alpha > 0f || this.playManager.suv_attackMode || this.intro || (to2 > 0f && this.basted_root.gameObject.activeSelf))
        {
            to = 0f;
            to2 = 1f;
        }
        if (this.carPlayer.wrecked)
        {
            to = 0f;
            to2 = 1f;
        }
        // The crossfade runs at 2 per second toward danger and 1 per second back toward music.
        float num = 2f;
        if (to2 == 0f)
        {
            num = 1f;
        }
        this.track_music.volume = Mathf.MoveTowards(this.track_music.volume, to, Time.deltaTime * num);
        this.track_danger.volume = Mathf.MoveTowards(this.track_danger.volume, to2, Time.deltaTime * num);
    }

    // Token: 0x06000652 RID: 1618 RVA: 0x000545B0 File Offset: 0x000529B0
    private void DashboardSigns()
    {
        float num = 0f;
        float t = 10f;
        for (int i = 0; i < 3; i++)
        {
            float num2 = 0f;
            float num3 = 0f;
            switch (i)
            {
                case 0:
                    num2 = 300f;
                    num3 = 500f;
                    break;
                case 1:
                    num2 = 500f;
                    num3 = 700f;
                    break;
                case 2:
                    num2 = 700f;
                    num3 = 1000f;
                    break;
            }
            // Each sign has its own damage band: 300–500, 500–700 and 700–1000. Past the lower
            // bound, green drops from about 0.76 to 0 as the upper bound is reached. For example,
            // 400 on sign 0 gives about 0.38.
            if (this.carPlayer.damage_velox > num2)
            {
                num = GfxManager.Remap(this.carPlayer.damage_velox, num3, num2, 0f, 0.7607843f, true);
                if (this.dashboard_trg[i].alpha < 1f)
                {
                    this.dashboard_trg[i].alpha = Mathf.MoveTowards(this.dashboard_trg[i].alpha, 1f, Time.deltaTime * t);
                }
                // Red is compared but green is written, so the color is reassigned on every frame
                // where the two differ.
                if (this.dashboard_trg[i].color.r != num)
                {
                    Color color = this.dashboard_trg[i].color;
                    color.g = num;
                    this.dashboard_trg[i].color = color;
                }
            }
            else
            {
                num = 0.7607843f;
                if (this.dashboard_trg[i].alpha > 0f)
                {
                    this.dashboard_trg[i].alpha = Mathf.MoveTowards(this.dashboard_trg[i].alpha, 0f, Time.deltaTime * t);
                }
                if (this.dashboard_trg[i].color.r != num)
                {
                    Color color2 = this.dashboard_trg[i].color;
                    color2.g = num;
                    this.dashboard_trg[i].color = color2;
                }
            }
        }
    }

    // Token: 0x06000653 RID: 1619 RVA: 0x000547AC File Offset: 0x00052BAC
    public static float Remap(float value, float from1, float to1, float from2, float to2, bool calmp)
    {
        // This is a linear map from [from1, to1] to [from2, to2]. When clamping, from2 must not be
        // greater than to2. If from1 equals to1, the division gives infinity or NaN.
        float num = (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        if (calmp)
        {
            num = Mathf.Clamp(num, from2, to2);
        }
        return num;
    }
}
