/*
 * Reads six JSON texts through ResourceInstance and parses them into lookup tables for dialogues,
 * friends, avatars, main levels and ads; the constants text is written into static Const fields
 * instead. Every table is a field of one shared instance. Each starts as null and is replaced
 * wholesale by its matching Load method, which accepts either a string or a TextReader. Dialogue
 * parsing nests: each dialogue splits into content groups and endings, and each content row splits
 * into questions and at most two answers. Avatar lookups by condition type and by level are built
 * lazily from the avatar table on their first call and reused afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// The shared instance is created on first access to Instance; the lookups below assume init or the
/// relevant Load methods have run, since unloaded tables are null.
/// </summary>
public class ConfigInstance {
    //对象属性
    private static ConfigInstance _instance;

    /// <summary>
    /// Keyed by each dialogue's own UUID field, not by the outer JSON key.
    /// </summary>
    private Dictionary<string, DialoguesConfig> _Dialogues;

    private Dictionary<string, AvatarConfig> _Avatars;

    /// <summary>
    /// Keyed by each friend's UUID field.
    /// </summary>
    private Dictionary<string, FriendInfoConfig> _FriendInfos;

    /// <summary>
    /// Keyed by the outer JSON object keys, since LitJson maps the whole object straight into this
    /// dictionary.
    /// </summary>
    private Dictionary<string, LevelConfig> _MainLevels;

    private Dictionary<string, AdvertisingConfig> _AdvertisingInfo;

    /// <summary>
    /// Index from an AvatarConditionEnum value cast to int to the avatars of that type; built once,
    /// on the first GetAvatarsMapByCondition call.
    /// </summary>
    private Dictionary<int, Dictionary<string, AvatarConfig>> _AvatarByType;

    /// <summary>
    /// MAIN_LEVEL avatars sorted ascending by numeric Condition.Value; built once, on the first
    /// GetAvatarConfigByLevel call.
    /// </summary>
    private List<AvatarConfig> LevelAvatars;
    //公共属性
    public static ConfigInstance Instance {
        get {
            if (_instance == null) {
                _instance = new ConfigInstance();
            }
            return _instance;
        }
    }

    public void init() {
        // Load returns the stored text as an object, or null for a key missing from the describe
        // map. A null makes the ToString below throw before any table is replaced, because all six
        // texts are fetched before parsing starts.
        ResourceInstance res = ResourceInstance.Instance;
        string dialogueMapString = res.Load("dialogue_json").ToString();
        string avatarsString = res.Load("playerAvatar_json").ToString();
        string friendsString = res.Load("friends_json").ToString();
        string levelString = res.Load("level_json").ToString();
        string advertisingString = res.Load("advertising_json").ToString();
        string constString = res.Load("const_json").ToString();

        // The parsers don't read each other's tables, so their order here is free; only the lazy
        // avatar caches need _Avatars loaded before their first use.
        LoadDialogueConfig(dialogueMapString);
        LoadFriendInfosConfig(friendsString);
        LoadAvatarsConfig(avatarsString);
        LoadMainLevelConfig(levelString);
        LoadAdvertisingConfig(advertisingString);
        LoadConstConfig(constString);
    }

    //通过字符流加载配置

    public void LoadDialogueConfig(TextReader reader) {
        // Each string and TextReader pair parses the same way, and every call replaces the old
        // table rather than merging into it.
        JsonData configData = JsonMapper.ToObject(reader);
        _Dialogues = ParseDialogue(configData);
    }

    public void LoadDialogueConfig(string data) {
        JsonData configData = JsonMapper.ToObject(data);
        _Dialogues = ParseDialogue(configData);
    }

    public void LoadAvatarsConfig(TextReader reader) {
        JsonData configData = JsonMapper.ToObject(reader);
        _Avatars = ParseAvatarInfos(configData);
    }

    public void LoadAvatarsConfig(string data) {
        JsonData configData = JsonMapper.ToObject(data);
        _Avatars = ParseAvatarInfos(configData);
    }

    public void LoadAdvertisingConfig(TextReader reader) {
        JsonData configData = JsonMapper.ToObject(reader);
        _AdvertisingInfo = ParseAdvertising(configData);
    }

    public void LoadAdvertisingConfig(string data) {
        JsonData configData = JsonMapper.ToObject(data);
        _AdvertisingInfo = ParseAdvertising(configData);
    }

    public void LoadFriendInfosConfig(TextReader reader) {
        JsonData configData = JsonMapper.ToObject(reader);
        _FriendInfos = ParseFriendsInfos(configData);
    }

    public void LoadFriendInfosConfig(string data) {
        JsonData configData = JsonMapper.ToObject(data);
        _FriendInfos = ParseFriendsInfos(configData);
    }

    public void LoadMainLevelConfig(TextReader reader) {
        // Level entries are mapped by field name straight onto LevelConfig's UUID, Level and
        // DialogId.
        _MainLevels = JsonMapper.ToObject<Dictionary<string, LevelConfig>>(reader);
    }

    public void LoadMainLevelConfig(string data) {
        _MainLevels = JsonMapper.ToObject<Dictionary<string, LevelConfig>>(data);
    }

    public void LoadConstConfig(TextReader reader) {
        // Constants have no table; parsing writes static Const fields, so the latest call sets
        // them for the whole program.
        JsonData configData = JsonMapper.ToObject(reader);
        ParseConstConfig(configData);
    }

    public void LoadConstConfig(string data) {
        JsonData configData = JsonMapper.ToObject(data);
        ParseConstConfig(configData);
    }

    public TextReader GetTextReader(string url) {
        // Opens the file at the given path; the caller owns the returned reader and should dispose
        // it after passing it to a Load method.
        return new StreamReader(url);
    }

    public DialoguesConfig GetDialogueByUUID(string UUID) {
        // TryGetValue leaves dialog null on a miss, so an unknown UUID is logged and returns null
        // rather than throwing.
        _Dialogues.TryGetValue(UUID, out DialoguesConfig dialog);
        if (dialog == null) {
            Debug.LogError("ConfigInstance GetDialogueByUUID error!UUID:" + UUID);
            return null;
        }
        return dialog;
    }

    public EndInfo GetEndInfo(string ContextUUID, string to) {
        EndInfo end = null;
        // Null comes back, with one log line, when either the dialogue or its EndId is missing.
        if (_Dialogues.TryGetValue(ContextUUID, out DialoguesConfig dialog)) {
            dialog.End.TryGetValue(to, out end);
        }
        if (end == null) {
            Debug.LogError("ConfigInstance GetEndInfo Error.ContextUUID:" + ContextUUID + " to:" + to);
            return null;
        }
        return end;
    }

    public DialoguesConfig GetDialogInfoByLevel(int level) {
        // Scans levels linearly and takes the first whose Level equals the argument; with
        // duplicate Level values, dictionary enumeration order picks the winner.
        foreach (string key in _MainLevels.Keys) {
            LevelConfig levelCfg = _MainLevels[key];
            if (levelCfg.Level == level) {
                // Direct indexing: a level whose DialogId is not a loaded dialogue throws
                // KeyNotFoundException instead of returning null.
                return _Dialogues[levelCfg.DialogId];
            }
        }

        // Reached only when no level has this number.
        return null;
    }

    public int MainLevelCount {
        // Counts level entries, which equals the highest level only when levels run from 1 without
        // gaps.
        get { return _MainLevels.Count; }
    }

    public Dictionary<string, AvatarConfig> Avatars {
        get {
            // Logs and returns null when the avatar table hasn't been loaded; the two properties
            // below follow the same rule.
            if (_Avatars != null) {
                return _Avatars;
            } else {
                Debug.LogError("ConfigInstance Error.Has not init ConfigInstance.");
                return null;
            }
        }
    }

    public Dictionary<string, AdvertisingConfig> Advertising {
        get {
            if (_AdvertisingInfo != null) {
                return _AdvertisingInfo;
            } else {
                Debug.LogError("ConfigInstance Error.Has not init ConfigInstance.");
                return null;
            }
        }
    }

    public Dictionary<string, FriendInfoConfig> FriendInfos {
        get {
            if (_FriendInfos != null) {
                return _FriendInfos;
            } else {
                Debug.LogError("ConfigInstance Error.Has not init ConfigInstance.");
                return null;
            }
        }
    }

    public FriendInfoConfig GetFriendInfoConfigByUUID(string UUID) {
        // Same miss handling as GetDialogueByUUID: the UUID is logged and null is returned.
        _FriendInfos.TryGetValue(UUID, out FriendInfoConfig info);
        if (info == null) {
            Debug.LogError("ConfigInstance GetFriendInfoConfigByUUID error!UUID:" + UUID);
            return null;
        }
        return info;
    }

    public Dictionary<string, AvatarConfig> GetAvatarsMapByCondition(AvatarConditionEnum conditionType) {
        if (_AvatarByType == null) {
            // An empty map is made for every enum value first, so any defined condition type
            // returns a dictionary, empty if no avatar uses it.
            _AvatarByType = new Dictionary<int, Dictionary<string, AvatarConfig>>();
            foreach (AvatarConditionEnum type in Enum.GetValues(typeof(AvatarConditionEnum))) {
                Dictionary<string, AvatarConfig> tmpDic = new Dictionary<string, AvatarConfig>();
                _AvatarByType.Add((int) type, tmpDic);
            }

            foreach (KeyValuePair<string, AvatarConfig> item in this.Avatars) {
                // Enum.ToObject in ParseAvatarInfos accepts any int, so an avatar whose type is
                // not a defined enum value finds no bucket here and the indexer throws.
                _AvatarByType[(int) item.Value.Condition.Type].Add(item.Key, item.Value);
            }
        }
        // Returns the cached dictionary itself, so changes a caller makes to it show up in later
        // calls.
        return _AvatarByType[(int) conditionType];
    }

    public AvatarConfig GetAvatarConfigByLevel(int level) {
        //排序
        if (LevelAvatars == null) {
            // Built from the MAIN_LEVEL bucket, so it reflects the avatar table as loaded when
            // this first runs.
            LevelAvatars = new List<AvatarConfig>();
            foreach (KeyValuePair<string, AvatarConfig> item in GetAvatarsMapByCondition(AvatarConditionEnum.MAIN_LEVEL)) {
                LevelAvatars.Add(item.Value);
            }
            // The comparer parses Condition.Value as an int, so a non-numeric value throws
            // FormatException; avatars without ConditionValue default to "0".
            LevelAvatars.Sort(delegate(AvatarConfig a, AvatarConfig b) {
                int la = int.Parse(a.Condition.Value);
                int lb = int.Parse(b.Condition.Value);
                return la - lb;
            });
        }

        // Returns the first avatar whose threshold is at or above the level. With thresholds 3, 5
        // and 10, level 4 and level 5 both give the 5 avatar, and level 11 gives null.
        for (int i = 0; i < LevelAvatars.Count; i++) {
            AvatarConfig cfg = LevelAvatars[i];
            if (level <= int.Parse(cfg.Condition.Value)) {
                return cfg;
            }
        }
        return null;
    }

    //解析对话
    public Dictionary<string, DialoguesConfig> ParseDialogue(JsonData dialogueData) {
        // Entries are keyed by each item's UUID and the outer keys are ignored; a duplicate UUID
        // makes Dictionary.Add throw ArgumentException.
        Dictionary<string, DialoguesConfig> dialogueMapping = new Dictionary<string, DialoguesConfig>();
        foreach (string key in dialogueData.Keys) {
            JsonData item = dialogueData[key];
            string UUID = item["UUID"].ToString();
            DialoguesConfig tmpDialog = ParseSingleDialogue(item);
            dialogueMapping.Add(UUID, tmpDialog);
        }
        return dialogueMapping;
    }

    public Dictionary<string, AdvertisingConfig> ParseAdvertising(JsonData advertisingConfigData) {
        // Each item needs a UUID. Blurry and Clear are read only when the item has more than one
        // key, so a UUID-only item leaves both as AdvertisingConfig sets them. An item with other
        // keys gets "" for whichever of the two is missing.
        Dictionary<string, AdvertisingConfig> advertisingMapping = new Dictionary<string, AdvertisingConfig>();
        foreach (string key in advertisingConfigData.Keys) {
            JsonData item = advertisingConfigData[key];
            string UUID = item["UUID"].ToString();
            AdvertisingConfig adv = new AdvertisingConfig();
            adv.UUID = UUID;
            if (item.Keys.Count > 1) {
                adv.BlurrySource = item.ContainsKey("Blurry") ? item["Blurry"].ToString() : "";
                adv.ClearSource = item.ContainsKey("Clear") ? item["Clear"].ToString() : "";
            }
            advertisingMapping.Add(UUID, adv);
        }
        return advertisingMapping;
    }

    //解析单个对话
    public DialoguesConfig ParseSingleDialogue(JsonData item) {
        // UUID, MyName, TargetName, Title, IsSingle, Content and End are required, since the
        // JsonData indexer throws on a missing key; only AnswerAvatar falls back to "". IsSingle
        // goes through bool.Parse of its text, so it must read as true or false. Content is null
        // when ParseContentInfos rejects the rows.
        DialoguesConfig tmpDialog = new DialoguesConfig() {
            UUID = item["UUID"].ToString(),
            MyName = item["MyName"].ToString(),
            TargetName = item["TargetName"].ToString(),
            Title = item["Title"].ToString(),
            AnswerAvatar = item.ContainsKey("AnswerAvatar") ? item["AnswerAvatar"].ToString() : "",
            IsSingle = bool.Parse(item["IsSingle"].ToString()),
            Content = ParseContentInfos(item),
            End = ParseEndInfos(item)
        };
        return tmpDialog;
    }

    private Dictionary<string, ContentInfo> ParseContentInfos(JsonData rawData) {
        // Consecutive Content rows with one AskId form a group: each row adds a QuestionInfo, and
        // the first row carrying answers closes the group and stores it under that AskId. Rows A,
        // A, A-with-answers give one ContentInfo with three questions. A-with-answers followed by
        // A is rejected, and so is A followed by B before A got answers.
        Dictionary<string, ContentInfo> Content = new Dictionary<string, ContentInfo>();

        // The open group; null means the last group was closed by an answer row.
        ContentInfo tmpContent = null;
        // Starts as "", so a first row whose AskId is empty is treated as repeating a closed group
        // and rejected.
        string tmpAskId = "";
        for (int i = 0; i < rawData["Content"].Count; i++) {
            JsonData item = rawData["Content"][i];
            //提问句信息
            string AskId = item["AskId"].ToString();
            string AskName = item.Keys.Contains("AskName") ? item["AskName"].ToString() : "";
            string AskAvatar = item.Keys.Contains("AskAvatar") ? item["AskAvatar"].ToString() : "";
            string AskStr = item.Keys.Contains("AskStr") ? item["AskStr"].ToString() : "";

            if (tmpContent == null) {
                // A new group must not reuse the AskId that just closed; the whole parse then
                // returns null.
                if (tmpAskId == AskId) {
                    Debug.LogError("对话解析错误!!! 上一句问句已有答案，但这次的AskId与上一句相同");
                    return null;
                }
                //创建新的content info
                tmpContent = new ContentInfo();
            } else {
                // Rows inside an open group must keep its AskId, or the whole parse returns null.
                if (AskId != tmpContent.AskId) {
                    Debug.LogError("对话解析错误!!! 问句提问id与上一句不一致!");
                    Debug.LogError("问句内容:"+item.ToJson());
                    return null;
                }
            }
            tmpContent.AskId = AskId;
            tmpAskId = AskId;
            //解析回答信息
            List<AnswerInfo> tmpAnswers = ParseAnswerInfos(item);

            QuestionInfo tmpQuestion = new QuestionInfo() {
                AskName = AskName,
                AskAvatar = AskAvatar,
                AskStr = AskStr
            };

            tmpContent.Question.Add(tmpQuestion);

            // Rows without answers only add questions and leave the group open, and a group still
            // open after the last row is never added. Repeating the AskId of an earlier,
            // non-adjacent group makes Content.Add throw.
            if (tmpAnswers != null) {
                tmpContent.Answer = tmpAnswers;
                Content.Add(AskId, tmpContent);
                tmpContent = null;
            }
        }
        return Content;
    }

    private Dictionary<string, EndInfo> ParseEndInfos(JsonData rawData) {
        Dictionary<string, EndInfo> End = new Dictionary<string, EndInfo>();
        // Each End row needs EndId, EndStr and IsGoodEnd; a repeated EndId makes Add throw
        // ArgumentException.
        for (int i = 0; i < rawData["End"].Count; i++) {
            JsonData item = rawData["End"][i];
            string EndId = item["EndId"].ToString();
            string str = item["EndStr"].ToString();
            bool good = bool.Parse(item["IsGoodEnd"].ToString());
            EndInfo tmp = new EndInfo() {
                Word = str,
                GoodEnd = good
            };
            End.Add(EndId, tmp);
        }
        return End;
    }

    private List<AnswerInfo> ParseAnswerInfos(JsonData rawData) {
        List<AnswerInfo> List = new List<AnswerInfo>();
        //读取 Answer 1,2
        for (int i = 1; i <= 2; i++) {
            string word = "Answer" + i;
            string to = "Answer" + i + "To";
            if (!rawData.ContainsKey(word) && !rawData.ContainsKey(to)) {
                break;
            }
            // A word without its target throws; a target without a word gives an answer whose Word
            // is "".
            if (rawData.ContainsKey(word) && !rawData.ContainsKey(to)) {
                throw new Exception("问句: `"+rawData[word].ToString()+"` 缺少 目标键值:"+to);
            }
            AnswerInfo tmp = new AnswerInfo();
            tmp.Word = rawData.ContainsKey(word) ? rawData[word].ToString() : "";
            tmp.To = rawData[to].ToString();
            List.Add(tmp);
        }
        //当帧对话暂时最大只能支持两个选项，这里强制赋值为空
        if (List.Count == 0) {
            // Null, not an empty list, tells ParseContentInfos that the row has no answers, so its
            // group stays open.
            return null;
        }
        return List;
    }

    //解析朋友列表信息
    private Dictionary<string, FriendInfoConfig> ParseFriendsInfos(JsonData rawData) {
        // Keyed by each friend's UUID. UUID, NickName, Visible, Dialogues and ConditionType are
        // required, while Source and ConditionValue fall back to "". Visible uses LitJson's int
        // cast, so it must be a JSON integer.
        Dictionary<string, FriendInfoConfig> FriendInfos = new Dictionary<string, FriendInfoConfig>();
        foreach (string key in rawData.Keys) {
            JsonData item = rawData[key];
            FriendInfoConfig info = new FriendInfoConfig();
            string UUID = info.UUID = item["UUID"].ToString();
            info.NickName = item["NickName"].ToString();
            info.Source = item.ContainsKey("Source") ? item["Source"].ToString() : "";
            info.Visible = (int) item["Visible"];
            string dialoguesVal = item["Dialogues"].ToString();
            // Comma split with empty entries dropped: "d1,,d2," gives d1 and d2.
            info.Dialogues = dialoguesVal.Split(new String[] {","}, StringSplitOptions.RemoveEmptyEntries);
            //解析好感度
            FriendCondition condition = new FriendCondition() {
                type = (FriendConditionEnum) Enum.ToObject(typeof(FriendConditionEnum), int.Parse(item["ConditionType"].ToString())),
                value = item.ContainsKey("ConditionValue") ? item["ConditionValue"].ToString() : ""
            };
            info.Condition = condition;

            FriendInfos.Add(UUID, info);
        }
        return FriendInfos;
    }

    //解析头像信息
    private Dictionary<string, AvatarConfig> ParseAvatarInfos(JsonData rawData) {
        // A missing ConditionType becomes "0", the enum value numbered 0. A missing ConditionValue
        // becomes "0", so the int parsing in GetAvatarConfigByLevel still works.
        Dictionary<string, AvatarConfig> AvatarInfos = new Dictionary<string, AvatarConfig>();
        foreach (string key in rawData.Keys) {
            JsonData item = rawData[key];
            AvatarConfig info = new AvatarConfig();
            string UUID = info.UUID = item["UUID"].ToString();
            info.Source = item["Source"].ToString();

            string conType = "0";
            if (item.ContainsKey("ConditionType")) {
                conType = item["ConditionType"].ToString();
            }
            AvatarCondition condition = new AvatarCondition {
                Type = (AvatarConditionEnum) Enum.ToObject(typeof(AvatarConditionEnum), int.Parse(conType)),
                Value = item.ContainsKey("ConditionValue") ? item["ConditionValue"].ToString() : "0"
            };
            info.Condition = condition;

            AvatarInfos.Add(UUID, info);
        }
        return AvatarInfos;
    }

    private void ParseConstConfig(JsonData rawData) {
        // Only the object under key "0" is read; every field below is required, and the int casts
        // need JSON integers.
        JsonData item = rawData["0"];
        Const.ENERGY_MAX = (int) item["ENERGY_MAX"];
        // A comma list turned into ints: "1,2,,5" gives [1, 2, 5], and a non-numeric entry throws
        // FormatException.
        Const.FAVOR_ADDS = Array.ConvertAll<string, int>(item["FAVOR_ADDS"].ToString().Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries), int.Parse);
        Const.RANDOM_UNLOCK_AVATAR_CHARM = (int) item["UNLOCK_AVATAR_CHARM"];
        Const.RANDOM_UNLOCK_AVATAR_ADD_CHARM = (int) item["UNLOCK_AVATAR_ADD_CHARM"];
        Const.RECOVER_ENERGY = (int) item["RECOVER_ENERGY"];
        Const.CHAT_WAIT_TIME = (long) item["CHAT_WAIT_TIME"];
        Const.LEVEL_REWARD_CHARM = (int) item["LEVEL_REWARD_CHARM"];
        Const.LEVEL_BAD_END_AD_REWARD = (int) item["LEVEL_BAD_END_AD_REWARD"];
        Const.LEVEL_NEED_ENERGY = (int) item["LEVEL_NEED_ENERGY"];
        Const.LOCKAVATAR_NEED_LEVEL = (int) item["LOCKAVATAR_NEED_LEVEL"];
        Const.ADV_NEED_LEVELNUM = (int) item["ADV_NEED_LEVELNUM"];
    }
}
