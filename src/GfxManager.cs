/*
 * Drives the race HUD and screen effects each frame from PlayManager and the player's CarPlayer:
 * distance digits, NOS gauge, damage signs, arrest meter, brake and NOS flares, music crossfade
 * and a full-screen fade. Start must run first, since it copies the NOS trails, bonus label
 * targets and music sources from the player car. A run passes through phases kept in flags. The
 * intro fades in, slides the dashboards in and drives the cop cars; the wreck slides the
 * dashboards out and fades to full; the showroom then counts up each category's earnings. Retry
 * and home requests fade to full and then hand control to PlayManager.
 */
using System;
using UnityEngine;

public class GfxManager : MonoBehaviour
{
    public PlayManager playManager;

    private CarPlayer carPlayer;

    public Camera cam_follow;

    public UI_FollowOnScreen[] fx_stoplight_flares = new UI_FollowOnScreen[2];

    public UI_FollowOnScreen[] fx_nos_flares = new UI_FollowOnScreen[2];

    public Transform panel_hud;

    public GameObject hud_bonusLable;

    public Transform hud_trg_hud_bonus_L;

    public Transform hud_trg_hud_bonus_R;

    public Transform hud_trg_hud_bonus_Center;

    public UISprite[] dashboard_trg;

    /// <summary>
    /// Filled from the player car in Start; Update switches their emission and deactivates them 0.3
    /// s after NOS ends.
    /// </summary>
    private ParticleEmitter[] fx_nos_trail = new ParticleEmitter[2];

    private float fx_nos_trail_deactivetime;

    public Transform fx_stoplightProjector;

    public UIPanel dash_kmh_broken;

    public UIPanel dash_rpm_broken;

    public UIPanel basted_root;

    public UISlider basted_bar;

    public GameObject ui_root_guiMain;

    public GameObject ui_root_pauseScreen;

    public Transform dash_kmh;

    public Transform dash_rpm;

    public Transform dash_brake;

    public Transform dash_accel;

    public UILabel[] meterBox;

    public UIPanel fade_sprite;

    /// <summary>
    /// Alpha of the full-screen fade panel, shared by the intro, wreck, showroom, retry and home
    /// phases; any value above 0 keeps the panel active.
    /// </summary>
    private float fade_sprite_alph;

    private float fade_sprite_dump = 0.7f;

    private bool fade_retry_animation;

    private bool fade_home_animation;

    public UISprite fadetop_sprite;

    public UISprite fadedonw_sprite;

    public Color[] fadetop_color;

    public Color[] fadedonw_color;

    /// <summary>
    /// Index into fadetop_color, set by OnFadetop.
    /// </summary>
    private int fadetop_target;

    public float fadetop_dump = 1f;

    private bool fadetop_active;

    private bool showroom_init;

    private bool showroom_totals;

    private float showroom_init_time;

    public GameObject[] gameplay_gui;

    public GameObject showroom_gui;

    public GameObject showroom;

    public UIPanel showroom_panel_bottom;

    public GameObject world;

    private bool stats_computed;

    public UILabel st_distance_value;

    public UILabel st_distance_income;

    private float st_distance_income_computing;

    private int st_distance_incomeTotal;

    public UILabel st_overtakes_value;

    public UILabel st_overtakes_income;

    private float st_overtakes_income_computing;

    private int st_overtakes_incomeTotal;

    public UILabel st_jump_value;

    public UILabel st_jump_income;

    private float st_jump_income_computing;

    private int st_jump_incomeTotal;

    public UILabel st_demolitions_value;

    public UILabel st_demolitions_income;

    private float st_demolitions_income_computing;

    private int st_demolitions_incomeTotal;

    private int st_money_income_total;

    public UILabel st_money_income_total_lable;

    /// <summary>
    /// Added to each counting-up income once per frame, not per second.
    /// </summary>
    private int stats_calc_speed = 15;

    public Transform vechicle_pos_show;

    public AudioSource track_danger;

    public AudioSource track_music;

    public UISprite nos_sprite;

    public UISprite[] copfx;

    /// <summary>
    /// Which of the two copfx sprites is flashing; copfx_count steps through five alpha targets
    /// before the other sprite takes over.
    /// </summary>
    private int copfx_active;

    private int copfx_count;

    public float copfx_dump = 5f;

    private bool intro = true;

    /// <summary>
    /// Counted down to 0 at distance_dump per second during the intro; at 30 and 10 that takes 3 s.
    /// </summary>
    public float intro_distance = 30f;

    public float distance_dump = 10f;

    private float copcar_y = 0.027f;

    public GameObject[] copcars_intro;

    private float[] copcars_speed;

    /// <summary>
    /// The single centre bonus label that type-2 calls keep rewriting; released after 0.2 s without
    /// an update.
    /// </summary>
    private UI_SpawnAtPos hud_bonusCenterInstance;

    private float hud_bonusCenter_lastUpdate;

    private void Start()
    {
        this.carPlayer = this.playManager.palyer_car;
        // Dashboards start 100 units to the side so the intro can slide them in, and the fade
        // starts at full so the intro clears it.
        this.dash_kmh.localPosition = new Vector3(100f, 0f, 0f);
        this.dash_rpm.localPosition = new Vector3(-100f, 0f, 0f);
        this.dash_accel.localPosition = new Vector3(100f, 0f, 0f);
        this.dash_brake.localPosition = new Vector3(-100f, 0f, 0f);
        this.fade_sprite_alph = 1f;
        // The first intro cop car gets a random speed from 18 to 20, the second a fixed 23.
        this.copcars_speed = new float[2];
        this.copcars_speed[0] = UnityEngine.Random.Range(18f, 20f);
        this.copcars_speed[1] = 23f;
        // These replace any inspector values with the player car's own targets and audio sources.
        this.hud_trg_hud_bonus_L = this.playManager.palyer_car.hud_trg_hud_bonus_L;
        this.hud_trg_hud_bonus_R = this.playManager.palyer_car.hud_trg_hud_bonus_R;
        this.hud_trg_hud_bonus_Center = this.playManager.palyer_car.hud_trg_hud_bonus_Center;
        this.track_danger = this.playManager.palyer_car.track_danger;
        this.track_music = this.playManager.palyer_car.track_music;
        this.fx_nos_trail[0] = this.playManager.palyer_car.fx_nos_trail[0];
        this.fx_nos_trail[1] = this.playManager.palyer_car.fx_nos_trail[1];
        this.fx_nos_trail[0].gameObject.SetActive(false);
        this.fx_nos_trail[1].gameObject.SetActive(false);
    }

    /// <summary>
    /// Type 1 spawns a new bonus label at the left or right target on every call; type 2 keeps one
    /// shared centre label; any other type does nothing.
    /// </summary>
    public void AddHudLable(int hud_type, int hud_side, string hud_text)
    {
        if (hud_type == 1)
        {
            GameObject label_obj = UnityEngine.Object.Instantiate(this.hud_bonusLable, Vector3.zero, Quaternion.identity) as GameObject;
            UI_SpawnAtPos label = label_obj.GetComponent<UI_SpawnAtPos>();
            label.text = hud_text;

            // Side 1 means right; every other value means left.
            if (hud_side == 1)
            {
                label.target = this.hud_trg_hud_bonus_R;
            }
            else
            {
                label.target = this.hud_trg_hud_bonus_L;
            }
            label_obj.transform.parent = this.panel_hud;
            // Assigning the parent keeps the world scale, so copying lossyScale into localScale
            // gives the label the same local scale under the panel that it had as a root object.
            label_obj.transform.localScale = label_obj.transform.lossyScale;
            label_obj.SetActive(true);
        }
        if (hud_type == 2)
        {
            // A centre label is created only when none is held; otherwise its text is replaced and
            // the 0.2 s timer restarts, so rapid bonuses update one label.
            if (this.hud_bonusCenterInstance == null)
            {
                GameObject label_obj = UnityEngine.Object.Instantiate(this.hud_bonusLable, Vector3.zero, Quaternion.identity) as GameObject;
                UI_SpawnAtPos label = label_obj.GetComponent<UI_SpawnAtPos>();
                label.text = hud_text;

                label_obj.transform.parent = this.panel_hud;
                label_obj.transform.localScale = label_obj.transform.lossyScale * 1.3f;
                label.follow = true;
                label.target = this.hud_trg_hud_bonus_Center;
                label_obj.SetActive(true);
                this.hud_bonusCenter_lastUpdate = Time.time;
                this.hud_bonusCenterInstance = label;
            }
            else
            {
                this.hud_bonusCenterInstance.text = hud_text;
                this.hud_bonusCenter_lastUpdate = Time.time;
            }
        }
    }

    private void Update()
    {
        // Distance times 0.65 is written one digit per box from the right: 1204 gives box 0 "4",
        // box 1 "o", box 2 "2", box 3 "1". Boxes past the number's length keep their old text, and
        // nothing is written while the value floors to 0.
        if (Mathf.FloorToInt(this.playManager.stats_distance * 0.65f) > 0)
        {
            string text = Mathf.FloorToInt(this.playManager.stats_distance * 0.65f).ToString();
            for (int i = 0; i < this.meterBox.Length; i++)
            {
                if (text.Length - 1 - i < 0)
                {
                    break;
                }
                this.meterBox[i].text = text.Substring(text.Length - 1 - i, 1);
                if (this.meterBox[i].text == "0")
                {
                    this.meterBox[i].text = "o";
                }
            }
        }
        // NOS at or below 0.2 shows an empty gauge and 1 shows 0.65 fill; 0.6 gives (0.4 / 0.8) *
        // 0.65 = 0.325.
        this.nos_sprite.fillAmount = Remap(this.carPlayer.nos_amount, 0.2f, 1f, 0f, 0.65f, true);
        if (this.fadetop_active)
        {
            Color color = this.fadetop_sprite.color;
            // Lerp by deltaTime * fadetop_dump closes a share of the remaining gap each frame, so
            // the colour eases toward the preset instead of arriving at a fixed time.
            color = Color.Lerp(color, this.fadetop_color[this.fadetop_target], Time.deltaTime * this.fadetop_dump);
            this.fadetop_sprite.color = color;
            // The fade ends when red, green and blue are each within 0.01 of the preset.
            if (Mathf.Abs(color.r - this.fadetop_color[this.fadetop_target].r) < 0.01f && Mathf.Abs(color.g - this.fadetop_color[this.fadetop_target].g) < 0.01f && Mathf.Abs(color.b - this.fadetop_color[this.fadetop_target].b) < 0.01f)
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
            // Retry and home fades rise four times faster than the intro fade, reaching 1 from 0
            // in about 0.36 s at the default 0.7.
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
            // The intro fade clears at fade_sprite_dump per second, about 1.4 s from full at 0.7.
            this.fade_sprite_alph -= Time.deltaTime * this.fade_sprite_dump;
            if (this.fade_sprite_alph < 0f)
            {
                this.fade_sprite_alph = 0f;
            }
            if (this.intro_distance > 0f)
            {
                this.intro_distance = Mathf.MoveTowards(this.intro_distance, 0f, Time.deltaTime * this.distance_dump);
            }
            // The dashboards start sliding in once fewer than 8 distance units remain, at 200
            // units per second, so 100 units take 0.5 s.
            if (this.intro_distance < 8f && this.dash_kmh.localPosition.x != 0f)
            {
                this.dash_kmh.localPosition = Vector3.MoveTowards(this.dash_kmh.localPosition, Vector3.zero, Time.deltaTime * 200f);
                this.dash_rpm.localPosition = Vector3.MoveTowards(this.dash_rpm.localPosition, Vector3.zero, Time.deltaTime * 200f);
                this.dash_accel.localPosition = Vector3.MoveTowards(this.dash_accel.localPosition, Vector3.zero, Time.deltaTime * 200f);
                this.dash_brake.localPosition = Vector3.MoveTowards(this.dash_brake.localPosition, Vector3.zero, Time.deltaTime * 200f);
            }
            // The intro ends only when the countdown is exactly 0 and the dashboards are back at x
            // = 0; MoveTowards lands exactly on its target, so both tests are reached.
            if (this.intro_distance == 0f && this.dash_kmh.localPosition.x == 0f)
            {
                this.intro = false;
                this.playManager.OnIntroDone();
                this.copcars_intro[0].SetActive(false);
                this.copcars_intro[1].SetActive(false);
            }
            // The cop cars' velocity is forced on every intro frame, holding them at constant
            // speed whatever the physics does.
            this.copcars_intro[0].rigidbody.velocity = Vector3.forward * this.copcars_speed[0];
            this.copcars_intro[1].rigidbody.velocity = Vector3.forward * this.copcars_speed[1];
        }
        // After 0.2 s without a type-2 call the centre label stops following and is let go, so the
        // next call creates a fresh one.
        if (Time.time - this.hud_bonusCenter_lastUpdate > 0.2f && this.hud_bonusCenterInstance != null)
        {
            this.hud_bonusCenterInstance.follow = false;
            this.hud_bonusCenterInstance = null;
        }
        this.DashboardSigns();
        this.BustedBar();
        this.SoundTrack();
        float stoplight_alpha = 0f;
        // Any negative forward input counts as braking and drives both the brake flares and the
        // projector.
        if (this.carPlayer.forward_value < 0f)
        {
            stoplight_alpha = 1f;
        }
        this.fx_stoplight_flares[0].alpha_trg = stoplight_alpha;
        this.fx_stoplight_flares[1].alpha_trg = stoplight_alpha;
        // This block only switches flares on; they are never deactivated here, only given alpha
        // target 0.
        if (stoplight_alpha > 0f && !this.playManager.intro_mode)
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
        float nos_alpha = 0f;
        if (this.carPlayer.nos_activated && !this.carPlayer.wrecked)
        {
            nos_alpha = 1f;
        }
        this.fx_nos_flares[0].alpha_trg = nos_alpha;
        this.fx_nos_flares[1].alpha_trg = nos_alpha;
        if (nos_alpha > 0f && !this.playManager.intro_mode)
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
        // When NOS stops, emission ends at once but the trail objects stay active for another 0.3
        // s of frames; only the first trail's state is checked for both.
        if (nos_alpha > 0f)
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
            this.fx_nos_trail_deactivetime += Time.deltaTime;
            if (this.fx_nos_trail_deactivetime > 0.3f)
            {
                this.fx_nos_trail[0].gameObject.SetActive(false);
                this.fx_nos_trail[1].gameObject.SetActive(false);
            }
        }
        Vector3 localPosition = this.fx_stoplightProjector.transform.localPosition;
        // Target height is 0.3 while braking and 1.3 otherwise; at 5 units per second the
        // projector passes 1 about 0.14 s after release and is then hidden.
        float projector_y = 1f - stoplight_alpha + 0.3f;
        localPosition.y = Mathf.MoveTowards(localPosition.y, projector_y, Time.deltaTime * 5f);
        this.fx_stoplightProjector.transform.localPosition = localPosition;
        if (localPosition.y > 1f)
        {
            this.fx_stoplightProjector.gameObject.SetActive(false);
        }
        else
        {
            this.fx_stoplightProjector.gameObject.SetActive(true);
        }
        // showroom_init stops this wreck sequence once the showroom has been entered.
        if (this.carPlayer.wrecked && !this.showroom_init)
        {
            this.dash_rpm_broken.gameObject.SetActive(true);
            this.dash_kmh_broken.gameObject.SetActive(true);
            // For the first 1.3 s of a wreck only the broken overlays appear; after that the
            // dashboards slide out at 100 units per second and the fade rises.
            if (this.carPlayer.wrecked_time >= 1.3f)
            {
                this.dash_kmh.localPosition = Vector3.MoveTowards(this.dash_kmh.localPosition, new Vector3(100f, 0f, 0f), Time.deltaTime * 100f);
                this.dash_rpm.localPosition = Vector3.MoveTowards(this.dash_rpm.localPosition, new Vector3(-100f, 0f, 0f), Time.deltaTime * 100f);
                this.dash_accel.localPosition = Vector3.MoveTowards(this.dash_accel.localPosition, new Vector3(100f, 0f, 0f), Time.deltaTime * 100f);
                this.dash_brake.localPosition = Vector3.MoveTowards(this.dash_brake.localPosition, new Vector3(-100f, 0f, 0f), Time.deltaTime * 100f);
                // The panel was set inactive earlier this frame only when alpha was at most 0, so
                // the alpha is reset to 0 before rising.
                if (!this.fade_sprite.gameObject.activeSelf)
                {
                    this.fade_sprite_alph = 0f;
                }
                this.fade_sprite_alph += Time.deltaTime * this.fade_sprite_dump;
            }
            // The switch waits for both: the slide-out takes 1 s and the fade from 0 at 0.7 per
            // second about 1.43 s.
            if (this.dash_kmh.localPosition.x == 100f && this.fade_sprite_alph >= 1f)
            {
                this.SwitchToShowroom();
            }
        }
        // In the showroom the fade clears at 1.5 times the base rate, then the income count-up
        // starts.
        if (this.showroom_init && !this.showroom_totals)
        {
            this.fade_sprite_alph -= Time.deltaTime * this.fade_sprite_dump * 1.5f;
            if (this.fade_sprite_alph <= 0f)
            {
                this.ShowroomTotals();
            }
        }
        // The cop light sprites flash during SUV attack mode and the intro; otherwise both are
        // hidden.
        if (this.playManager.suv_attackMode || this.intro)
        {
            this.copfx[0].gameObject.SetActive(true);
            this.copfx[1].gameObject.SetActive(true);
            float copfx_alpha = 0.5f;
            // Counts 0, 2 and 4 aim at alpha 0 and counts 1 and 3 at 0.5, so each sprite pulses
            // twice; at count 5 the other sprite takes over and the count restarts.
            if (this.copfx_count == 0 || this.copfx_count == 2 || this.copfx_count == 4)
            {
                copfx_alpha = 0f;
            }
            // At the default copfx_dump of 5, each 0.5 alpha step takes 0.1 s.
            this.copfx[this.copfx_active].alpha = Mathf.MoveTowards(this.copfx[this.copfx_active].alpha, copfx_alpha, Time.deltaTime * this.copfx_dump);
            if (this.copfx[this.copfx_active].alpha == copfx_alpha)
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
            // Each income rises by stats_calc_speed per frame and is clamped at its total: a total
            // of 100 shows 15, 30, and so on up to 90, then 100 on the seventh frame.
            if (this.st_distance_income_computing < this.st_distance_incomeTotal)
            {
                this.st_distance_income_computing += this.stats_calc_speed;
                if (this.st_distance_income_computing > this.st_distance_incomeTotal)
                {
                    this.st_distance_income_computing = this.st_distance_incomeTotal;
                }
                this.st_distance_income.text = "+" + SessionManager.MoneyToString(Mathf.FloorToInt(this.st_distance_income_computing)) + "$";
            }
            if (this.st_overtakes_income_computing < this.st_overtakes_incomeTotal)
            {
                this.st_overtakes_income_computing += this.stats_calc_speed;
                if (this.st_overtakes_income_computing > this.st_overtakes_incomeTotal)
                {
                    this.st_overtakes_income_computing = this.st_overtakes_incomeTotal;
                }
                this.st_overtakes_income.text = "+" + SessionManager.MoneyToString(Mathf.FloorToInt(this.st_overtakes_income_computing)) + "$";
            }
            if (this.st_jump_income_computing < this.st_jump_incomeTotal)
            {
                this.st_jump_income_computing += this.stats_calc_speed;
                if (this.st_jump_income_computing > this.st_jump_incomeTotal)
                {
                    this.st_jump_income_computing = this.st_jump_incomeTotal;
                }
                this.st_jump_income.text = "+" + SessionManager.MoneyToString(Mathf.FloorToInt(this.st_jump_income_computing)) + "$";
            }
            if (this.st_demolitions_income_computing < this.st_demolitions_incomeTotal)
            {
                this.st_demolitions_income_computing += this.stats_calc_speed;
                if (this.st_demolitions_income_computing > this.st_demolitions_incomeTotal)
                {
                    this.st_demolitions_income_computing = this.st_demolitions_incomeTotal;
                }
                this.st_demolitions_income.text = "+" + SessionManager.MoneyToString(Mathf.FloorToInt(this.st_demolitions_income_computing)) + "$";
            }

            // The total label sums the running counters, so it rises with them and ends at the sum
            // of the four totals.
            this.st_money_income_total = Mathf.FloorToInt(this.st_distance_income_computing + this.st_overtakes_income_computing + this.st_jump_income_computing + this.st_demolitions_income_computing);
            this.st_money_income_total_lable.text = "+" + SessionManager.MoneyToString(this.st_money_income_total) + "$";

        }
        // The bottom panel fades in over 1 s once 1.5 s have passed since the switch, or 3.5 s if
        // an ad was shown.
        if (this.showroom_totals && Time.time - this.showroom_init_time > 1.5f)
        {
            this.showroom_panel_bottom.gameObject.SetActive(true);
            this.showroom_panel_bottom.alpha = Mathf.MoveTowards(this.showroom_panel_bottom.alpha, 1f, Time.deltaTime);
        }
    }

    private void ShowroomTotals()
    {
        this.showroom_totals = true;
    }

    /// <summary>
    /// Runs once the wreck fade completes. It fixes each category's income, fills the value labels
    /// and reports the run to SessionManager. It then swaps the gameplay scene for the showroom and
    /// parks the frozen player car on the show spot.
    /// </summary>
    private void SwitchToShowroom()
    {

        // Rates are 0.5 per metre (distance * 0.65), 15 per overtake, 100 per second of air time
        // and 50 per demolition; a distance of 1000 gives 650 m and 325 income.
        this.st_distance_incomeTotal = Mathf.FloorToInt(0.5f * this.playManager.stats_distance * 0.65f);
        this.st_distance_value.text = Mathf.FloorToInt(this.playManager.stats_distance * 0.65f).ToString() + " m.";

        this.st_overtakes_incomeTotal = Mathf.FloorToInt(this.playManager.stats_overtake_count * 15f);
        this.st_overtakes_value.text = Mathf.FloorToInt(this.playManager.stats_overtake_count).ToString();

        this.st_jump_incomeTotal = Mathf.FloorToInt(this.playManager.stats_airTime * 100f);
        // Floored to one decimal, for example 12.79 s shows 12.7 s.
        this.st_jump_value.text = (Mathf.FloorToInt(this.playManager.stats_airTime * 10f) / 10f).ToString() + " s.";

        this.st_demolitions_incomeTotal = Mathf.FloorToInt(this.playManager.stats_destructions * 50f);
        this.st_demolitions_value.text = Mathf.FloorToInt(this.playManager.stats_destructions).ToString();
        Debug.Log(this.playManager.stats_destructions * 50f);

        // The amount passed to SessionManager is the total shown on screen, demolitions included.
        int moneyIncome = Mathf.FloorToInt(this.st_distance_incomeTotal + this.st_overtakes_incomeTotal + (this.playManager.stats_airTime * 100f)) + this.st_demolitions_incomeTotal;
        // After the income come the metres, overtakes, a literal 0, demolitions and air time in
        // seconds.
        SessionManager.instance.RaceStatsCompleted(moneyIncome, Mathf.FloorToInt(this.playManager.stats_distance * 0.65f), this.playManager.stats_overtake_count, 0, this.playManager.stats_destructions, this.playManager.stats_airTime);

        for (int i = 0; i < this.gameplay_gui.Length; i++)
        {
            this.gameplay_gui[i].SetActive(false);
        }
        this.cam_follow.gameObject.SetActive(false);
        this.world.SetActive(false);
        this.showroom.SetActive(true);
        this.showroom_gui.SetActive(true);
        // Control, sound and damage components are disabled and both velocities zeroed, so the car
        // stays where it is placed below.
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
        // Setting showroom_init keeps the wreck block in Update from calling this again.
        this.showroom_init = true;
        if (GoogleAnalytics.instance != null)
        {
            GoogleAnalytics.instance.LogScreen("race_time: " + Mathf.FloorToInt(this.playManager.st_leveltime));
        }
        // showroom_init_time anchors the bottom panel delay in Update; a shown ad pushes it 2 s
        // later.
        this.showroom_init_time = Time.time;
        if (SessionManager.instance.AdsTryShow(true, false))
        {
            this.showroom_init_time += 2f;
        }
        Debug.Log("ads here");
    }

    /// <summary>
    /// Restarts the fade from 0; Update raises it and calls PlayManager.OnRetryScreen once it
    /// reaches 1.
    /// </summary>
    public void ScreenRetryStart()
    {
        Debug.Log("ScreenRetryStart");
        this.fade_retry_animation = true;
        this.fade_sprite_alph = 0f;
    }

    /// <summary>
    /// Same fade as retry, ending in PlayManager.OnHomeScreen.
    /// </summary>
    public void ScreenHomeStart()
    {
        Debug.Log("ScreenHomeStart");
        this.fade_home_animation = true;
        this.fade_sprite_alph = 0f;
    }

    /// <summary>
    /// trg_color must be a valid index into fadetop_color; Update eases the top sprite toward that
    /// colour until it is close enough.
    /// </summary>
    public void OnFadetop(int trg_color)
    {
        this.fadetop_target = trg_color;
        this.fadetop_active = true;
    }

    public void OnGamePause(bool state)
    {
        this.ui_root_guiMain.SetActive(!state);
        this.ui_root_pauseScreen.SetActive(state);
    }

    /// <summary>
    /// The arrest meter shows while busted_gravity is positive and the car is intact. It fades in
    /// over 1 s, fades out over 2 s and is deactivated at alpha 0, while its fill tracks
    /// busted_value.
    /// </summary>
    private void BustedBar()
    {
        float to = 0f;
        if (this.playManager.busted_gravity > 0f && !this.carPlayer.wrecked)
        {
            to = 1f;
        }
        float speed = 1f;
        if (to == 0f)
        {
            speed = 0.5f;
        }
        this.basted_root.alpha = Mathf.MoveTowards(this.basted_root.alpha, to, Time.deltaTime * speed);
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

    /// <summary>
    /// Crossfades the music and danger tracks; switching to danger takes 0.5 s at speed 2, and
    /// switching back to music takes 1 s.
    /// </summary>
    private void SoundTrack()
    {
        float music_volume = 1f;
        float danger_volume = 0f;
        // The danger track plays when the arrest value is above 0.65 and the meter is visible, or
        // during SUV attack mode or the intro. The danger_volume > 0 term is always false at this
        // point.
        if (this.playManager.busted_value > 0.65f && this.basted_root.alpha > 0f || this.playManager.suv_attackMode || this.intro || (danger_volume > 0f && this.basted_root.gameObject.activeSelf))
        {
            music_volume = 0f;
            danger_volume = 1f;
        }
        // A wreck forces the danger track regardless of the test above.
        if (this.carPlayer.wrecked)
        {
            music_volume = 0f;
            danger_volume = 1f;
        }
        float speed = 2f;
        if (danger_volume == 0f)
        {
            speed = 1f;
        }
        this.track_music.volume = Mathf.MoveTowards(this.track_music.volume, music_volume, Time.deltaTime * speed);
        this.track_danger.volume = Mathf.MoveTowards(this.track_danger.volume, danger_volume, Time.deltaTime * speed);
    }

    /// <summary>
    /// The three warning signs cover damage_velox bands of 300 to 500, 500 to 700 and 700 to 1000.
    /// Past a band's lower bound a sign fades in at 10 per second and its green falls with damage.
    /// </summary>
    private void DashboardSigns()
    {
        float green = 0f;
        float alpha_speed = 10f;
        for (int i = 0; i < 3; i++)
        {
            float damage_from = 0f;
            float damage_to = 0f;
            switch (i)
            {
                case 0:
                    damage_from = 300f;
                    damage_to = 500f;
                    break;
                case 1:
                    damage_from = 500f;
                    damage_to = 700f;
                    break;
                case 2:
                    damage_from = 700f;
                    damage_to = 1000f;
                    break;
            }
            if (this.carPlayer.damage_velox > damage_from)
            {
                // from1 and to1 are swapped so green falls as damage rises: 400 in the first band
                // gives (400 - 500) / (300 - 500) * 0.7607843, about 0.38, and 500 or more clamps
                // to 0.
                green = Remap(this.carPlayer.damage_velox, damage_to, damage_from, 0f, 0.7607843f, true);
                if (this.dashboard_trg[i].alpha < 1f)
                {
                    this.dashboard_trg[i].alpha = Mathf.MoveTowards(this.dashboard_trg[i].alpha, 1f, Time.deltaTime * alpha_speed);
                }
                if (this.dashboard_trg[i].color.r != green)
                {
                    Color color = this.dashboard_trg[i].color;
                    color.g = green;
                    this.dashboard_trg[i].color = color;
                }
            }
            else
            {
                // Below its band a sign fades out and its green returns to 0.7607843.
                green = 0.7607843f;
                if (this.dashboard_trg[i].alpha > 0f)
                {
                    this.dashboard_trg[i].alpha = Mathf.MoveTowards(this.dashboard_trg[i].alpha, 0f, Time.deltaTime * alpha_speed);
                }
                if (this.dashboard_trg[i].color.r != green)
                {
                    Color color = this.dashboard_trg[i].color;
                    color.g = green;
                    this.dashboard_trg[i].color = color;
                }
            }
        }
    }

    /// <summary>
    /// Maps value linearly from from1..to1 onto from2..to2; with calmp set the result is clamped to
    /// from2..to2, which needs from2 not above to2, and equal from1 and to1 give a zero divisor.
    /// </summary>
    public static float Remap(float value, float from1, float to1, float from2, float to2, bool calmp)
    {
        float result = (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        if (calmp)
        {
            result = Mathf.Clamp(result, from2, to2);
        }
        return result;
    }
}
