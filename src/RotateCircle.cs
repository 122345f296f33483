/*
 * Rotates a wheel of level icons by horizontal touch drags and keeps the level nearest the current
 * angle as the static middleLevelIndex. Each frame UpdateNearLevelIndex reads the z angle and
 * clamps the index, setting edge flags that block further drags past either end. TouchRotate then
 * applies the drag, and UpdateLevelShow restyles the levels. On release AutoSlid tweens to the
 * middle level's exact angle and calls GenerateSun, which enlarges that level and gives it a "Sun"
 * child. All level data comes from LevelController statics: the visible level objects, one empty
 * holder per level, eachAngle, currentLevel and totalLevelNum.
 */
using UnityEngine;

public class RotateCircle : MonoBehaviour
{
    bool isTouch;
    /// <summary>
    /// Level objects are named "Level" plus their index, and that name is compared against this
    /// value to find the middle level.
    /// </summary>
    public static int middleLevelIndex;
    float currentAngle;
    float rotateSpeedAndroid = 3f;
    public float rotateSpeedUnity;
    public float sliderTime;
    /// <summary>
    /// nearStartEdge blocks drags with x ≥ 0 (turning backward). nearCurrentEdge blocks drags with
    /// x ≤ 0 (turning forward).
    /// </summary>
    bool nearStartEdge = false;
    bool nearCurrentEdge = false;

    public GameObject sun;
    public float scaleCoe = 3f;

    const float CIR = 360f;

    float angleTemp;
    bool doOneTime = true;

    public Texture2D middleLevelTex;
    public Texture2D originalTex;
    public Texture2D noExistTex;
    void Start()
    {
        // Turns the wheel from its scene rotation to the highest level allowed as the middle.
        middleLevelIndex = GetMiddleMaxLevel();
        transform.Rotate(0, 0, middleLevelIndex * LevelController.eachAngle);
    }

    private void Update()
    {
        UpdateNearLevelIndex();
        TouchRotate();
        UpdateLevelShow();
    }

    void LateUpdate()
    {
        // Runs once in the first LateUpdate, after every Update of that frame has run.
        if (doOneTime)
        {
            GenerateSun();
            doOneTime = false;
        }
    }

    void GenerateSun()
    {
        for (int i = 0; i < LevelController.currentShowLevelGameObjects.Count; i++)
        {
            GameObject level = LevelController.currentShowLevelGameObjects[i];
            // levelIndex is 1-based, while emptyPrefabList is 0-based.
            int currentLevelIndex = level.GetComponent<LevelClickHandler>().level.levelIndex - 1;
            GameObject empty = LevelController.emptyPrefabList[currentLevelIndex];

            if (level.name == "Level" + middleLevelIndex)
            {
                DataBind(middleLevelTex, level);
                iTween.ScaleTo(level, iTween.Hash("scale", (Vector3.one) * scaleCoe, "easeType", iTween.EaseType.linear, "time", 0.2f));

                // The Find check keeps one sun per holder. Sibling index 0 draws it behind the
                // holder's other UI children.
                if (!empty.transform.Find("Sun"))
                {
                    GameObject sunObj = Instantiate(sun);
                    sunObj.transform.SetParent(empty.transform);
                    sunObj.transform.SetSiblingIndex(0);
                    sunObj.transform.localPosition = Vector3.zero;
                    sunObj.transform.localEulerAngles = Vector3.zero;
                    sunObj.transform.localScale = Vector3.one;
                    sunObj.name = "Sun";
                }
            }
        }
    }
    /// <summary>
    /// Every frame the sun spins 1 degree, so its speed follows frame rate. Every other level gets
    /// its unlocked or locked texture and scale 1 back, where it lacks them, and loses its sun.
    /// </summary>
    void UpdateLevelShow()
    {
        for (int i = 0; i < LevelController.currentShowLevelGameObjects.Count; i++)
        {
            GameObject level = LevelController.currentShowLevelGameObjects[i];
            int currentLevelIndex = level.GetComponent<LevelClickHandler>().level.levelIndex - 1;
            GameObject empty = LevelController.emptyPrefabList[currentLevelIndex];
            // Only GenerateSun highlights a level, so during a drag the new middle stays plain
            // until release, while the old one is reset here.
            if (level.name == "Level" + middleLevelIndex)
            {
                if (empty.transform.Find("Sun"))
                {
                    RectTransform sun = empty.transform.Find("Sun").gameObject.GetComponent<RectTransform>();
                    sun.eulerAngles += new Vector3(0, 0, 1f);
                }
            }
            else
            {
                if (level.GetComponent<LevelClickHandler>().level.unLock)
                {
                    DataBind(originalTex, level);
                }
                else
                {
                    DataBind(noExistTex, level);
                }

                if (level.transform.localScale != Vector3.one)
                {
                    iTween.ScaleTo(level, iTween.Hash("scale", (Vector3.one), "easeType", iTween.EaseType.linear, "time", 0.2f));
                }

                if (empty.transform.Find("Sun"))
                {
                    Destroy(empty.transform.Find("Sun").gameObject);
                }
            }
        }
    }

    /// <summary>
    /// 数据绑定
    /// </summary>
    /// <param name="texture2D"></param>
    /// <param name="level"></param>
    void DataBind(Texture2D texture2D, GameObject level)
    {
        //已显示这张贴图时不再新建sprite
        Sprite shown = level.GetComponent<UnityEngine.UI.Image>().sprite;
        if (shown != null && shown.texture == texture2D)
        {
            return;
        }
        level.GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
    }

    void CalculateRotationValue(float rotateValue)
    {
        // Caps one drag step, not the total angle. E.g. max level 10, middle 6 and eachAngle 30
        // give max(8, 4)*30 = 240 degrees.
        //edge value
        float edgeValue = Mathf.Max(GetMiddleMaxLevel() - 2, middleLevelIndex - 2) * LevelController.eachAngle;


        if (Mathf.Abs(rotateValue) > edgeValue)
        {//限制当前旋转角度
            if (rotateValue > 0)
            {
                rotateValue = edgeValue;
            }
            else
            {
                rotateValue = -edgeValue;
            }
        }
        // Adds to the current z angle; the limit comes from UpdateNearLevelIndex and the edge
        // flags.
        transform.Rotate(0, 0, rotateValue);
    }
    void TouchRotate()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            // A zero-direction raycast tests whether the point lies on a collider. The wheel needs
            // a 2D collider and a main camera, and a release outside it skips AutoSlid.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch.position), Vector2.zero);
            if (hit.collider != null && hit.collider.gameObject == this.gameObject)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    isTouch = true;
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    if ((nearStartEdge && touch.deltaPosition.x >= 0) || (nearCurrentEdge && touch.deltaPosition.x <= 0)) return;
                    // Example: a 20-pixel move over 0.016 s at speed 3 rotates by −0.96 degrees.
                    float rotateValue = -touch.deltaPosition.x * Time.deltaTime * rotateSpeedAndroid;

                    CalculateRotationValue(rotateValue);
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    AutoSlid();
                    isTouch = false;
                }
            }
        }
    }

    void AutoSlid()
    {
        iTween.RotateTo(this.gameObject, iTween.Hash("z", (middleLevelIndex * LevelController.eachAngle), "easeType", iTween.EaseType.linear, "time", sliderTime));

        // Uses the index at release, before the tween finishes.
        GenerateSun();
    }

    int FindNearLevelIndex()
    {
        int nearLevelIndex = 0;

        // localEulerAngles.z lies in [0, 360), so this is normally 0.
        int circleNum = Mathf.FloorToInt(currentAngle / CIR);

        float currentLevelIndex = (currentAngle % CIR) / LevelController.eachAngle;

        int floorLevel = Mathf.FloorToInt(currentLevelIndex);

        int ceilLevel = Mathf.CeilToInt(currentLevelIndex);

        float deltaValue1 = Mathf.Abs(floorLevel - currentLevelIndex);

        float deltaValue2 = Mathf.Abs(ceilLevel - currentLevelIndex);

        // Example with eachAngle 30 and angle 100: 3.33 lies 0.33 from 3 and 0.67 from 4, giving
        // 3. An exact half picks the ceiling.
        if (deltaValue1 >= deltaValue2)
        {
            nearLevelIndex = ceilLevel;
        }
        else
        {
            nearLevelIndex = floorLevel;
        }

        nearLevelIndex += circleNum * LevelController.emptyPrefabList.Count;


        if (nearLevelIndex > LevelController.currentLevel)
        {
            nearLevelIndex = LevelController.currentLevel;
        }

        if (nearLevelIndex > LevelController.totalLevelNum - 3)
        {
            nearLevelIndex = LevelController.totalLevelNum - 3;
        }

        // Applied last, so 2 wins even when the upper limits fall below it.
        if (nearLevelIndex < 2)
        {
            nearLevelIndex = 2;
        }

        return nearLevelIndex;
    }

    void UpdateNearLevelIndex()
    {
        currentAngle = transform.localEulerAngles.z;

        middleLevelIndex = FindNearLevelIndex();

        // angleTemp keeps its default of 0, so this compares currentAngle itself with the middle
        // level's angle.
        if (middleLevelIndex <= 2 && (currentAngle - angleTemp) <= middleLevelIndex * LevelController.eachAngle)
        {
            middleLevelIndex = 2;

            nearStartEdge = true;
        }
        else
        {
            nearStartEdge = false;
        }

        if (middleLevelIndex >= GetMiddleMaxLevel())
        {
            middleLevelIndex = GetMiddleMaxLevel();

            nearCurrentEdge = true;

            // Turning past the highest allowed middle level snaps the wheel back to that level's
            // angle.
            if (currentAngle >= middleLevelIndex * LevelController.eachAngle)
            {
                transform.localEulerAngles = new Vector3(0, 0, middleLevelIndex * LevelController.eachAngle);
            }
        }
        else
        {
            nearCurrentEdge = false;
        }
    }

    /**
    *获取当前最大level数
    */
    int GetMiddleMaxLevel()
    {
        // Example: currentLevel 20 with 15 levels in total gives min(20, 12) = 12.
        return Mathf.Min(LevelController.currentLevel, LevelController.totalLevelNum - 3);
    }

    public void OnMouseDown()
    {
        isTouch = true;
    }
}
