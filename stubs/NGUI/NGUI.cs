// Stand-in for the NGUI interface library (not to be had here): widgets hold their state only; button presses reach scripts by SendMessage from the host.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UISprite : UIWidget
{
    public float fillAmount = 1f;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public static class NGUITools
{
    public static Camera FindCameraForLayer(int layer)
    {
        int bit = 1 << layer;
        foreach (Camera c in Camera.allCameras)
            if ((c.cullingMask & bit) != 0) return c;
        return null;
    }
}
