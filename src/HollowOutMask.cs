/*
 * While StartUpdate is set and a target has been given, each frame recomputes Hole from the
 * target's position, rect size and pivot.
 */
using UnityEngine;

/// <summary>
/// 新手引导的镂空遮罩，StartUpdate 时镂空区域跟随目标
/// </summary>
public class HollowOutMask : MonoBehaviour
{
    public bool StartUpdate = false;
    //镂空区域(世界坐标)
    public Rect Hole;
    private RectTransform target;

    public void SetTarget(RectTransform target)
    {
        this.target = target;
    }

    void Update()
    {
        if (!StartUpdate || target == null)
        {
            return;
        }
        Vector2 size = target.rect.size;
        Vector3 position = target.position;
        // Moves from the pivot to the bottom-left corner. A 200x100 target with pivot (0.5, 0.5)
        // at (300, 400) gives Rect(200, 350, 200, 100).
        Hole = new Rect(position.x - size.x * target.pivot.x, position.y - size.y * target.pivot.y, size.x, size.y);
    }
}
