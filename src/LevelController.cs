/*
 * Keeps a ring of level buttons in step with the player's progress. Awake fills the static level
 * list with 52 entries, unlocking those up to the player's MainLevel. It then builds a ring of
 * empty anchor objects around the tagged circle centre. Start, and every Update in which
 * RotateCircle.middleLevelIndex has changed, rebuilds the visible window. The window holds the
 * middle anchor's level and up to two levels on each side, and all other instances are destroyed.
 * The lists are static and shared, so OnDestroy empties them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelController : MonoBehaviour
{
	#region 定义变量
	/// <summary>
	/// 关卡列表
	/// </summary>
	public static List<Level> levels = new List<Level>();

	/// <summary>
	/// 空物体列表
	/// </summary>
	public static List<GameObject> emptyPrefabList = new List<GameObject>();

	/// <summary>
	/// 实例化出来的显示关卡物体列表
	/// </summary>
	public static List<GameObject> currentShowLevelGameObjects = new List<GameObject>();
	/// <summary>
	/// 当前关卡数组标号
	/// </summary>
	public static int currentLevel;
	/// <summary>
	/// 总共关卡数
	/// </summary>
	public static int totalLevelNum;
	/// <summary>
	/// 当前关卡比uiText
	/// </summary>
	public Text currentLevelText;
	/// <summary>
	/// 显示关卡物体
	/// </summary>
	public GameObject levelGameObj;
	/// <summary>
	/// 锁住的关卡贴图
	/// </summary>
	public Texture2D lockLevelTex;
	/// <summary>
	/// 解锁关卡贴图
	/// </summary>
	public Texture2D unlockLevelTex;

	/// <summary>
	/// 圆形空数组
	/// </summary>
	public GameObject empty;

	/// <summary>
	/// Middle index used by the last rebuild; Update compares it against
	/// RotateCircle.middleLevelIndex to decide whether to rebuild.
	/// </summary>
	private int lastIndex = 0;

	/// <summary>
	/// Degrees between neighbouring anchors, set once in InitCircle.
	/// </summary>
	public static float eachAngle;
	#endregion

	#region 各种函数
	void Awake ()
	{
		//初始化关卡数据
		InitLevelData ();

		//初始化圆圈
		InitCircle ();

		//根据游戏数据进度显示当前关卡号
		UpdateMainLevelText ();
	}

	void Start ()
	{
		//实例化多个关卡，循环游戏实现
		InstantiateMultiLevels ();
	}

	void Update ()
	{
		// Polls every frame, but only rebuilds when the middle index has moved since the last
		// rebuild.
		if (lastIndex != RotateCircle.middleLevelIndex) {
			InstantiateMultiLevels ();
		}
	}

	/// <summary>
	/// The static lists outlive this scene, so without clearing them a reload would append another
	/// 52 levels and keep references to destroyed anchors and instances.
	/// </summary>
	void OnDestroy ()
	{
		//切场景销毁数据
		levels.Clear ();
		emptyPrefabList.Clear ();
		currentShowLevelGameObjects.Clear ();
	}

	//更新主页面上的关卡展示，按照玩家的游戏进度显示
	void UpdateMainLevelText ()
	{
		if (currentLevelText == null) {
			Debug.Log ("未指定当前关卡text");
			// Fallback lookup by object name when the Text was not assigned in the inspector.
			currentLevelText = GameObject.Find ("CurrentLevel_Text").GetComponent<Text> ();
		}

		// Shows the next level, e.g. MainLevel 4 gives 5. Past the configured count it shows
		// MainLevel itself, so with 50 levels and MainLevel 50 it shows 50 rather than 51.
		int levelNum = GameManager.Instance.player.MainLevel + 1;

		//如果任务都完成，显示最后一关
		if (levelNum > ConfigInstance.Instance.MainLevelCount) {
			levelNum = GameManager.Instance.player.MainLevel;
		}

		if (currentLevelText.text != levelNum.ToString ()) {
			currentLevelText.text = "第" + levelNum.ToString () + "关";
		}
	}

	//根据游戏数据进度初始化关卡
	void InitLevelData ()
	{
		totalLevelNum = 52;
		// currentLevel is zero-based. With MainLevel 3, entries 0 to 3 (shown as 1 to 4) are
		// unlocked and entry 3 is current; at MainLevel equal to the level count it is pulled back
		// one, so the last level stays current.
		currentLevel = GameManager.Instance.player.MainLevel;

		if (GameManager.Instance.player.MainLevel == ConfigInstance.Instance.MainLevelCount) {
			currentLevel = GameManager.Instance.player.MainLevel - 1;
		}

		for (int i = 0; i < totalLevelNum; i++) {
			Level l = new Level ();
			// Entries are one-based for display while their list position is zero-based.
			l.levelIndex = i + 1;
			if (i <= currentLevel) {
				l.unLock = true;
			} else {
				l.unLock = false;
			}
			UpdateCurrentLevelBool (i, l);
			levels.Add (l);
		}
	}

	//更新当前关卡
	void UpdateCurrentLevelBool (int i, Level level)
	{
		if (i == currentLevel) {
			level.isCurrentLevel = true;
		} else {
			level.isCurrentLevel = false;
		}
	}

	//初始化圆圈
	void InitCircle ()
	{
		//忽略y轴，计算关卡宽度
		int height = Screen.height;
		int width = Screen.width;
		// Rescales the width to what it would be at a height of 1920 with the same aspect ratio. A
		// 1080x1920 screen keeps 1080, while 540x960 also gives 1080.
		float transformDifference = 1920.0f / height;
		width = (int)(width * transformDifference);
		//根据关卡总个数，计算出每一个关卡的旋转角度，生成圆圈数据
		int itemNum = Mathf.CeilToInt (48785f / width);
		Circle circle = new Circle {
			circleCenter = GameObject.FindGameObjectWithTag (Tags.CircleCenter).transform,
			radius = 1700,
			itemNum = itemNum
		};
		//生成实例化对象
		circle.GenerateCircle (empty);
		eachAngle = 360f / circle.itemNum;
	}

	//实例化一个关卡
	void InstantiateOneLevel (GameObject parent, int levelIndex)
	{
		// Skips a level whose object, named "Level" plus its index, already exists anywhere in the
		// scene, so repeated rebuilds never duplicate it.
		if (GameObject.Find ("Level" + levelIndex)) {
			return;
		}
		GameObject go = Instantiate (levelGameObj);
		DataBind (go, levels [levelIndex]);
		go.transform.SetParent (parent.transform, false);
		// Resets the local transform so the instance sits exactly on its anchor and takes the
		// anchor's rotation.
		go.transform.localPosition = Vector3.zero;
		go.transform.localEulerAngles = Vector3.zero;
		go.transform.localScale = Vector3.one;
		// The click handler gets the same Level instance as the list, not a copy of its fields.
		go.GetComponent<LevelClickHandler> ().level = levels [levelIndex];
		go.name = "Level" + levelIndex;
		currentShowLevelGameObjects.Add (go);
	}

	//实例化多个关卡，在中心转动的时候实现无限循环，在三个循环下保证只实例化5个关卡
	void InstantiateMultiLevels ()
	{
		int index = RotateCircle.middleLevelIndex;
		int max = ConfigInstance.Instance.MainLevelCount;

		lastIndex = index;

		//先把父节点除了指定的5个外的全部删除	
		for (int i = 0; i < emptyPrefabList.Count; i++) {
			// Destroys levels outside index-2 to index+2, or beyond the configured count. With
			// index 10, anchors 8 to 12 keep their levels.
			if (i >= index + 3 || i <= index - 3 || i > max) {
				Transform trans = emptyPrefabList [i].transform.Find ("Level" + i);
				if (trans) {
					currentShowLevelGameObjects.Remove (GameObject.Find ("Level" + i));
					Destroy (GameObject.Find ("Level" + i));
				}
			}
		}

		InstantiateOneLevel (emptyPrefabList [index], index);
		if (index >= 1)
			InstantiateOneLevel (emptyPrefabList [index - 1], index - 1);
		// Guards keep the lower neighbours from going below index 0.
		if (index >= 2)
			InstantiateOneLevel (emptyPrefabList [index - 2], index - 2);

		for (int i = 1; i <= 2; i++) {
			// The upper neighbours stop before max, so the highest level created has index max-1.
			if (i + index >= max) {
				break;
			}
			InstantiateOneLevel (emptyPrefabList [i + index], i + index);
		}

		//设为第一个祖先
		if (index == RotateCircle.middleLevelIndex) {
			// Moves the middle anchor to the first position among its siblings.
			emptyPrefabList [index].transform.SetAsFirstSibling ();
		}
	}

	//加载游戏数据到关卡实例化对象
	void DataBind (GameObject go, Level level)
	{
		Texture2D tex;
		// Locked levels get the lock texture; the index text is bound either way.
		if (level.unLock) {
			tex = unlockLevelTex;
		} else {
			tex = lockLevelTex;
		}
		AvatarAndFriendUtil.AssignTextureToImage (tex, go);
		//绑定文字
		go.transform.Find ("Level_Text").GetComponent<Text> ().text = level.levelIndex.ToString ();
	}
	#endregion

	#region 圆圈类
	//圆圈类
	class Circle
	{
		public Transform circleCenter;//圆心位置
		public float radius;//半径
		public int itemNum;//关卡位置数量
		public float eachItemAngle;//每个关卡的旋转度数

		//生成圆圈数据
		public void GenerateCircle (GameObject empty)
		{
			// eachItemAngle is computed before the loop so that SetCircleData can place every
			// anchor.
			eachItemAngle = 360f / itemNum;
			//生成空数组
			for (int i = 0; i < itemNum; ++i) {
				GameObject go = Instantiate (empty);
				SetCircleData (go, i);
				go.name = "empty" + i;
				// Appending in loop order makes each anchor's list index equal its ring position,
				// which InstantiateMultiLevels relies on.
				LevelController.emptyPrefabList.Add (go);
			}
		}

		//设置每个关卡的数据
		void SetCircleData (GameObject go, int i)
		{
			go.transform.SetParent (circleCenter, false);
			// Angle 0 lies at the top (x 0, y radius), and because x uses sine the positions
			// advance clockwise.
			float x = radius * Mathf.Sin (eachItemAngle * i * Mathf.Deg2Rad);
			float y = radius * Mathf.Cos (eachItemAngle * i * Mathf.Deg2Rad);
			go.transform.localPosition = new Vector3 (x, y, 0);
			// Z tilt is 360 minus the anchor's angle, e.g. anchor 1 at 7.83 degrees gets 352.17.
			go.transform.localEulerAngles = new Vector3 (0, 0, Mathf.Abs (eachItemAngle * i - 360));
			go.transform.localScale = new Vector3 (1, 1, 1);
		}
	}
	#endregion
}
