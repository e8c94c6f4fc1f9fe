/*
 * Serializable set of five upgrade counters, read by short string key through
 * GetUpgradesValueForKey.
 */
using System;

[Serializable]
public class UpgradesData {

    public int T;//Themes
    public int C;//Cameras
    public int S;//Skins
    public int W;//"Worlds" - Designer Levels
    public int A;//"Achievements"

    public UpgradesData() {

    }
        
    public int GetUpgradesValueForKey(string key) {
        // Keys must match exactly and are case-sensitive: "cmr" returns C, and any other key, null
        // included, returns 0.
        if (key == "thm") {
            return T;
        } else if (key == "cmr") {
            return C;
        } else if (key == "stk") {
            return S;
        } else if (key == "wrt") {
            return W;
        } else if (key == "act") {
            return A;
        }

        return 0;
    }
}//UpgradesData
