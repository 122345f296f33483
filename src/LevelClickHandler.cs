/*
 * Handles a click on a level entry. Locked levels and indexes beyond the configured level count
 * only show a tip. Otherwise the level's dialogue opens if it is already cleared or the player has
 * LEVEL_NEED_ENERGY; other clicks show an energy tip.
 */
using UnityEngine;

public class LevelClickHandler : MonoBehaviour
{
    public Level level;

    public void OnClick()
    {
        TipsAnimation tips = GameObject.Find("TipUtil").GetComponent<TipsAnimation>() ;
        GameManager gm = GameManager.Instance;
        ConfigInstance configInstance = ConfigInstance.Instance;
        if (!level.unLock)
        {

            tips.InitTip("关卡未解锁");

            return;
        }
        if (level.levelIndex <= configInstance.MainLevelCount) //查看选择的关卡头有没有超过已经解决的
        {
            Debug.Log("当前选择的关卡是:" + level.levelIndex);
            // Levels at or below MainLevel replay without the energy check.
            if (level.levelIndex <= gm.player.MainLevel || gm.player.Energy >= Const.LEVEL_NEED_ENERGY)
            {
                FadeInOut.Instance.EndFadeAndLoadScene("Dialog");
                gm.dialog.Init(configInstance.GetDialogInfoByLevel(level.levelIndex), DialogueEnum.MAINLEVEL_DIALOGUE, level.levelIndex, "");
            }
            else
            {
                tips.InitTip("体力不足");
                Debug.Log("体力不足!");

            }
        }
        else
        {
            tips.InitTip("等待后续更新");
            Debug.Log("所选关卡数大于最大关卡数，当前最大关卡数为:" + configInstance.MainLevelCount);
        }

    }
}
