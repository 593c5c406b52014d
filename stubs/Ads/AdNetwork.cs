// Stand-in for the ad network SDK (not rebuilt): only records which interstitial or banner is showing.
public static class AdNetwork
{
    public static bool interstitial_showing, banner_showing;
    public static int interstitials_shown;

    public static void ShowInterstitial() { interstitial_showing = true; interstitials_shown++; }
    public static void ShowBanner() { banner_showing = true; }
    public static void HideAll() { interstitial_showing = false; banner_showing = false; }
    public static void Reset() { HideAll(); interstitials_shown = 0; }
}
