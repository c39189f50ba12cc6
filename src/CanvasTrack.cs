using UnityEngine;
using DG.Tweening;
using TMPro;

/// <summary>
/// Canvas tracker is used for managing the position of the linked object onto the canvas
/// </summary>
public class CanvasTrack : MonoBehaviour
{
    public RectTransform rect;
    public GameObject displayIcon;

    public GameObject linkedObject;

    bool isOutsideCamera = false;

    private void LateUpdate()
    {
        // Runs in LateUpdate so the marker uses positions after this frame's movement and camera
        // updates.
        Track();
    }

    /// <summary>
    /// Tracks objects anchor to canvas and sets it to edge to only appear on the edge troughout the game
    /// </summary>
    public void Track()
    {
        // If no object assigned, or the assigned object is disabled.
        if (linkedObject == null || linkedObject.gameObject.activeInHierarchy == false)
        {
            return;
        }

        // pos holds the position of the linnked object inside its normalized range
        Vector3 pos = Camera.main.WorldToViewportPoint(linkedObject.transform.position);

        // Always top to ensure correct enabling and disabling
        isOutsideCamera = false;

        // Check x, place it with in the normalized position limts
        if (pos.x < 0)
        {
            // Clamping to 0 or 1 pins the marker to the nearest screen edge or corner.
            pos.x = 0;
            isOutsideCamera = true;
        }
        else if (pos.x > 1)
        {
            pos.x = 1;
            isOutsideCamera = true;
        }

        // Check y, place it with in the normalized position limts
        if (pos.y < 0)
        {
            pos.y = 0;
            isOutsideCamera = true;
        }
        else if (pos.y > 1)
        {
            pos.y = 1;
            isOutsideCamera = true;
        }

        // If at any point the object was outside the camera, place and enable the icon,
        // else disable it!
        if (isOutsideCamera) 
        {
            // Equal min and max anchors place the marker at a point relative to its parent rect.
            rect.anchorMin = pos;
            rect.anchorMax = pos;
            
            // SetActive is called only when the state changes.
            if (!displayIcon.activeInHierarchy)
            {
                displayIcon.SetActive(true);
            }
        }
        else
        {
            if (displayIcon.activeInHierarchy)
            {
                displayIcon.SetActive(false);
            }
        }
    }
}
