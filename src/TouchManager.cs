/*
 * Routes multi-touch input to towers. A touch that begins on a usable Tower's collider starts a
 * drag keyed by finger id, and that finger's later moves and release go to the same tower. Several
 * fingers can therefore drag different towers at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TouchManager : MonoBehaviour
{
    public Text text;
    private Dictionary<int, Tower> touchTowers = new Dictionary<int, Tower>();

    private void Update()
    {
        foreach (Touch touch in Input.touches)
        {
            Vector3 point = Camera.main.ScreenToWorldPoint(touch.position);
            if (touch.phase == TouchPhase.Began)
            {
                // A zero-length ray at the touch point acts as a point test for the collider under
                // the finger.
                RaycastHit2D hit = Physics2D.Raycast(point, Vector2.zero);

                if (hit.collider != null && hit.collider.GetComponent<Tower>() is Tower tower && tower.canUse)
                {
                    tower.OnDragStart();

                    // Touches that begin elsewhere are never recorded, so their moves and releases
                    // are ignored.
                    touchTowers.Add(touch.fingerId, tower);
                }
            } else if ((touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) 
                        && touchTowers.TryGetValue(touch.fingerId, out Tower targetTower))
            {
                targetTower.OnDrag(point);
            } else if((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) 
                        && touchTowers.TryGetValue(touch.fingerId, out Tower releasedTower))
            {

                releasedTower.OnDragEnd(point);
                // Removing the entry frees the finger id for a later touch.
                touchTowers.Remove(touch.fingerId);
            }
        }
    }
}
