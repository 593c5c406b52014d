// Stand-in for the TouchSense haptics plugin (device not to be had here): records the effects played.
using System.Collections.Generic;
using UnityEngine;

public class TouchSense : MonoBehaviour
{
    public static TouchSense instance;
    public List<int> effects = new List<int>();

    void Awake() { instance = this; }

    public void playBuiltinEffect(int id) { effects.Add(id); }
}
