/*
 * A goal trigger. An object on targetLayer that enters is stopped dead, and a point goes to a side
 * based on which half of the field it is in. An object with x below 0 shakes the left gate and
 * passes true to SomeoneScore; any other passes false.
 */
using DG.Tweening;
using UnityEngine;

public class Gate : MonoBehaviour {
    public LayerMask targetLayer;
    public SpriteRenderer leftGate;
    public SpriteRenderer rightGate;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (((1 << collision.gameObject.layer) & targetLayer.value) > 0)
        {
            collision.attachedRigidbody.velocity = Vector3.zero;
            if (collision.transform.position.x < 0)
            {
                leftGate.transform.DOShakeRotation(0.6f, Vector3.forward * 10, 10, 90, true);
                Game.instance.SomeoneScore(true);
            }
            else
            {
                rightGate.transform.DOShakeRotation(0.6f, Vector3.forward * 10, 10, 90, true);
                Game.instance.SomeoneScore(false);
            }
        }
    }
}
