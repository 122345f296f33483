/*
 * Writes a signed charm change into the first child Text: 5 shows "+5", 0 shows "+0", and -3 shows
 * "-3" from the number's own sign.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 魅力值变化提示，显示带符号的变化量
/// </summary>
public class CharmAddEffect : MonoBehaviour
{
    public void SetEffect(int value)
    {
        GetComponentInChildren<Text>().text = (value >= 0 ? "+" : "") + value;
    }
}
