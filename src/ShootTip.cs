/*
 * Draws the aiming line from this object along its up axis, stopping at the first collider on
 * detectionLayerMask or at maxLength. Tower sets maxLength while dragging, and a value of 0
 * collapses the line to a point.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class ShootTip : MonoBehaviour
{
    LineRenderer lineRenderer;
    public LayerMask detectionLayerMask;
    [HideInInspector]
    public float maxLength;

    private void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.positionCount = 2;
        lineRenderer.startWidth = 0.6f;
        lineRenderer.SetPosition(0, transform.position);
        lineRenderer.SetPosition(1, transform.position);
        maxLength = 0;
    }

    private void FixedUpdate()
    {
        if(gameObject.activeInHierarchy == false)
        {
            return;
        }

        Vector2 dir = transform.up;
        // With maxLength 0 the ray hits nothing, and the end point sits on the start.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, dir, maxLength, detectionLayerMask);
        if(hit.collider != null)
        {
            lineRenderer.SetPosition(1, (Vector2)transform.position + dir * hit.distance);
        }
        else
        {
            lineRenderer.SetPosition(1, (Vector2)transform.position + dir * maxLength);
        }
    }
}
