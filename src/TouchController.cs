using Lean.Touch;
using UnityEngine;

/// <summary>
/// Turns drags of mouse button 0, which is also how Unity reports touches by default, into four-way
/// swipe events.
/// </summary>
[RequireComponent(typeof(LeanTouch))]
public class TouchController : MonoBehaviour
{
    public delegate void MovementRegisteredAction(Direction dir);
    public static event MovementRegisteredAction OnMovementRegistered;

    bool dragging = false;
    Vector3 dragStartPos;
    Vector3 dragEndPos;

    LeanTouch leanTouchScript;

    // Start is called before the first frame update
    void Start()
    {
        leanTouchScript = GetComponent<LeanTouch>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Start dragging
            dragging = true;
            dragStartPos = Input.mousePosition;
            Debug.Log("Drag started.");
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Stop dragging
            dragging = false;
            dragEndPos = Input.mousePosition;
            Debug.Log("Drag ended.");
        }

        // Check if dragging is happening
        if (dragging)
        {
            // vec1 keeps only the x travel and vec2 only the y travel. For example, a start of
            // (100, 200) and a current position of (160, 230) give 60 along x and 30 along y.
            Vector3 dragCurrentPos = Input.mousePosition;

            // VECTOR 2 FROM VECTOR 3 NO Z-AXIS
            // CREATE 2 VECTOR 2
            // vec1 .x --> dragCurrent .x && dragStart .y
            // vec2 .y --> dragCurrent .y && dragStart .x
            var vec1 = new Vector2(dragCurrentPos.x, dragStartPos.y);
            var vec2 = new Vector2(dragStartPos.x, dragCurrentPos.y);

            // VEC1 => X-AXIS
            // VEC2 => Y-AXIS

            // the swipe threshold is taken from LeanTouch
            // x-axis

            if (Vector2.Distance(vec1, dragStartPos) > leanTouchScript.SwipeThreshold)
            {
                // Horizontal is tested first, so a diagonal past the threshold on both axes counts
                // as horizontal.
                Debug.Log("Distance x-axis");

                Direction dir;

                if (vec1.x < dragStartPos.x)
                {
                    dir = Direction.Left;
                }
                else
                {
                    dir = Direction.Right;
                }

                OnMovementRegistered?.Invoke(dir);

                // Restarting from here lets one long drag raise a new event for each further
                // threshold of travel.
                dragStartPos = Input.mousePosition;
            }
            else if (Vector2.Distance(vec2, dragStartPos) > leanTouchScript.SwipeThreshold)
            {
                Debug.Log("Distance y-axis");

                Direction dir;

                if (vec2.y < dragStartPos.y)
                {
                    dir = Direction.Down;
                }
                else
                {
                    dir = Direction.Up;
                }

                OnMovementRegistered?.Invoke(dir);

                dragStartPos = Input.mousePosition;
            }
        }
    }
}
