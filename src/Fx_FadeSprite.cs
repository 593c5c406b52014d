/*
 * Fades a UI sprite's alpha from 0 to 1, or 1 to 0 when reverse is set, at alpha_dump units per
 * second, then reports the finished direction to menuShared. A fade to 0 also deactivates the
 * object.
 */
using UnityEngine;

public class Fx_FadeSprite : MonoBehaviour {

	public MenuShared menuShared;
    public UISprite sprite;
    public float alpha_dump;

    private float alpha_trg;
    private bool animation;

    public void Fade(bool reverse,float speed) {
		if (!reverse) {
			sprite.alpha = 0;
			alpha_trg = 1;
		} else {
			sprite.alpha = 1;
			alpha_trg = 0;
        }
        alpha_dump = speed;
        animation = true;

        gameObject.SetActive(true);
	}

	void Update () {
        if (animation) {

            sprite.alpha = Mathf.MoveTowards(sprite.alpha, alpha_trg,
                                            Time.deltaTime * alpha_dump);

            // MoveTowards lands exactly on the target, so this equality ends the fade;
            // OnFadeScreen receives true after a fade-in and false after a fade-out.
            if (sprite.alpha == alpha_trg) {
                animation = false;

				if(alpha_trg==0){
					this.gameObject.SetActive(false);
				}

				menuShared.OnFadeScreen(alpha_trg!=0? true:false);
            }
        }
    }
}
