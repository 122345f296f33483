/*
 * Test helper. In Awake it parses the "dialogue_json" resource into the static config map, and if
 * the component is enabled and has a non-empty UUID it starts that dialogue on the shared
 * controller. This happens in Awake, which Unity runs before any Start, including Dialog's.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// 对话测试：挂在 Main Camera 上并启用时，播放 UUID 指定的任意对话，结束后不结算、循环
/// </summary>
public class DialogSceneTest : MonoBehaviour
{
    public static Dictionary<string, DialoguesConfig> DialogConfigs = new Dictionary<string, DialoguesConfig>();

    public string UUID;

    void Awake()
    {
        string dialogueString = ResourceInstance.Instance.Load("dialogue_json").ToString();
        DialogConfigs = ConfigInstance.Instance.ParseDialogue(JsonMapper.ToObject(dialogueString));
        if (enabled && !string.IsNullOrEmpty(UUID))
        {
            GameManager.Instance.dialog.InitByUUID(UUID);
        }
    }
}
