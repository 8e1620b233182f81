/*
 * Moves the ball under 2D physics and raises its drag as it slows, so it comes to a full stop. It
 * spawns an effect and plays a sound when it hits objects on the chosen layers, and ResetBall
 * glides it back to the origin.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

public class Ball : MonoBehaviour {
    /// <summary>
    /// Game polls this value to tell when the ball has come to rest.
    /// </summary>
    public float Speed => GetComponent<Rigidbody2D>().velocity.magnitude;
    private Rigidbody2D rb;
    public LayerMask collisionLayer;
    public GameObject collisionPrefab;

    public SoundEffect collisionSound;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        rb.drag = 1;
    }

    private void FixedUpdate()
    {
        float speed = rb.velocity.magnitude;
        if(speed > 0)
        {
            // Below 0.25 units per second, drag becomes 1/speed. At 0.1 the drag is 10, and at
            // 0.01 it is 100, so braking grows until the ball stops. Epsilon prevents a divide by
            // zero, and the clamp caps drag at 100000.
            rb.drag = (speed > 0.25f) ? 1 : Mathf.Clamp(1 / (speed + Mathf.Epsilon),
                                                    0, 100000);
        }
        else
        {
            rb.drag = 1;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Layer test: shifts 1 left by the hit object's layer index and checks that bit in
        // collisionLayer.
        if (((1 << collision.collider.gameObject.layer) & collisionLayer.value) > 0)
        {
            Instantiate(
            collisionPrefab,
            transform.position,
            Quaternion.identity);
            collisionSound.PlayOneShot(GetComponent<AudioSource>());
        }
    }

    public async UniTask ResetBall()
    {
        // The collider stays off during the move, so the ball touches nothing on its way back to
        // the center.
        GetComponent<Collider2D>().enabled = false;
        await transform.DOMove(Vector3.zero, 1).AsyncWaitForCompletion();
        GetComponent<Collider2D>().enabled = true;
    }
}
