// Stand-in for the Google Analytics plugin (service not to be had here): records the screens logged.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
    public static GoogleAnalytics instance;
    public List<string> screens = new List<string>();

    void Awake() { instance = this; }

    public void LogScreen(string name) { screens.Add(name); }
}
