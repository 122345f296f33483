/*
 * Serializable record of one player's progress: charm, energy, main level, relations under string
 * keys, owned avatar ids, current avatar, sign-in data, ad ids and a guide flag.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[Serializable]
public class Player {
    //属性
    public string NickName; //本地昵称,方便编辑器阅读
    public int Charm;
    public int Energy; //体力值
    public int MainLevel;

    public Dictionary<string, Relation> relations;

    public List<string> Avatars;

    public string CurrentAvatar;

    public TimeStamp currentTime;
    public float boxProgress;
    public int signNum;
    public string signData;

    public List<string> Advertising;

    public int RandomUnlockAvatarCount;

    public bool FinishedFriendGuide;
}
