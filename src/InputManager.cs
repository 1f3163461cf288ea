/*
 * Turns touches into gameplay. Each frame it raycasts every active touch point and explodes any
 * Firework hit on layer 8. While playing, it also moves one trail renderer per finger for up to
 * three fingers. During the tutorial, taps count only when TutorialManager.Instance.waitForTap is
 * set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class InputManager : MonoBehaviour
{   
    public TrailRenderer[] inputTrails;    

    void Update()
    {
        // && binds tighter than ||, so this reads as Playing, or Tutorial while waitForTap is
        // true.
        if(GameManager.Instance.currentState == GameState.Playing || GameManager.Instance.currentState == GameState.Tutorial && TutorialManager.Instance.waitForTap)
        {
            if(Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {       
                    if ((Input.GetTouch(i).phase == TouchPhase.Began) || (Input.GetTouch(i).phase == TouchPhase.Moved) || (Input.GetTouch(i).phase == TouchPhase.Stationary))
                    {
                        // A zero direction makes this a point test at the touch's world position
                        // rather than a cast along a ray.
                        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position), Vector2.zero);

                        if (hit.transform != null && hit.transform.gameObject.layer == 8)
                        {
                            // Layer 8 objects are assumed to carry a Firework component.
                            hit.transform.GetComponent<Firework>().Explode();
                        }
                    }                           
                }
            }
        }

        if (Input.touchCount > 0 && GameManager.Instance.currentState == GameState.Playing)
        {
            // Touch index i drives inputTrails[i], capped at three touches, so the array needs
            // three entries for three fingers to work.
            for (int i = 0; i < (Input.touchCount <= 3 ? Input.touchCount : 3); i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    // On a new touch, the trail is disabled, moved and cleared before being
                    // re-enabled, so it draws no streak from where the last finger lifted.
                    inputTrails[i].enabled = false;
                    // Using the near clip plane as z puts the trail just in front of the camera.
                    inputTrails[i].transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.GetTouch(i).position.x, Input.GetTouch(i).position.y, Camera.main.nearClipPlane));

                    inputTrails[i].Clear();
                    inputTrails[i].enabled = true;
                }
                else
                {
                    inputTrails[i].transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.GetTouch(i).position.x, Input.GetTouch(i).position.y, Camera.main.nearClipPlane));
                }              
            }      
        }
    }

    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
}
