/*
 * A bomb that spins and slows over its fuse, then pushes nearby rigidbodies outward and destroys
 * itself. Contact with an explosion-layer object sets it off early. OnDestroy shows the explosion
 * sprite, plays the sound and shakes the camera. It also calls SomeoneFinishAction, which makes
 * Game start watching the ball to end the turn.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Bomb : MonoBehaviour {
    public float lifeTime = 1.5f;

    public LayerMask explosionLayer;

    public float explosionRadius = 0.5f;
    public float explosionForce = 15f;
    public Sprite explosionSprite;

    public SoundEffect fuseSound;
    public SoundEffect explosionSound;

    private Rigidbody2D rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        // The fuse sound plays on the bomb's own AudioSource.
        fuseSound.Play(GetComponent<AudioSource>());

        StartCoroutine(TimerForDeath());
    }

    private IEnumerator TimerForDeath()
    {
        float t = 0;
        while (t < lifeTime)
        {
            yield return null;
            t += Time.deltaTime;
            // Spin is 720 degrees per second scaled by the time left. With lifeTime 1.5 it starts
            // near 1080 degrees per second and winds down to zero.
            transform.Rotate(transform.forward, Time.deltaTime * 720 * (lifeTime - t));
            // Drag is the reciprocal of the time left: about 0.67 with 1.5 s left and 10 with 0.1
            // s left, so the bomb brakes harder near the end.
            rb.drag = 1 / (lifeTime - t + Mathf.Epsilon);
        }
        
        // Each collider within explosionRadius on explosionLayer gets an impulse of explosionForce
        // along the line from the bomb's center to its position.
        Collider2D[] touchedColliders = Physics2D.OverlapCircleAll(transform.position, explosionRadius, explosionLayer);

        foreach (Collider2D touchedCollider in touchedColliders)
        {
            Vector2 dir = (touchedCollider.transform.position - transform.position).normalized;
            touchedCollider.attachedRigidbody.AddForce(dir * explosionForce, ForceMode2D.Impulse);
        }
        Destroy(gameObject);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // The same layer-bit test as in Ball. A hit here skips the remaining fuse time.
        if(((1 << collision.collider.gameObject.layer) & explosionLayer.value) > 0)
        {
            Collider2D[] touchedColliders = Physics2D.OverlapCircleAll(transform.position, explosionRadius, explosionLayer);

            foreach (Collider2D touchedCollider in touchedColliders)
            {
                Vector2 dir = (touchedCollider.transform.position - transform.position).normalized;
                touchedCollider.attachedRigidbody.AddForce(dir * explosionForce, ForceMode2D.Impulse);
            }

            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        GameObject explosion = new GameObject("explosion");
        explosion.transform.position = transform.position;
        // The sprite starts at zero scale, grows to explosionRadius * 2 (1 at the default 0.5) in
        // 0.1 s, then fades for 0.1 s and is destroyed.
        explosion.transform.localScale = Vector3.zero;
        SpriteRenderer explosionRender = explosion.AddComponent<SpriteRenderer>();
        explosionRender.sprite = explosionSprite;
        explosionRender.sortingOrder = SpriteRenderConstant.vfxSortingOrder;
        explosionSound.PlayOneShot(Game.instance.globalSoundEffectSource);

        Sequence s = DOTween.Sequence();
        s.Append(explosion.transform.DOScale(explosionRadius * 2, 0.1f));
        s.Append(explosionRender.DOFade(0, 0.1f));
        s.AppendCallback(() => {Destroy(explosion);});

        Game.instance.ShakeCamera(2, 0.1f);
        Game.instance.SomeoneFinishAction();
    }
}
