// Stand-in for the TalkingData analytics SDK's component (global namespace): keeps what it was
// given.
using UnityEngine;

public class TalkingDataDetection : MonoBehaviour
{
    public bool profileInited;
    public int level;

    public void initProfile() { profileInited = true; }

    public void SetLevel(int level) { this.level = level; }
}
