/*
 * A player's cannon. While dragged, it aims away from the finger, squashes the cannon sprite and
 * lengthens the aiming line. On release it turns the drag into an impulse, spawns a bullet and
 * marks itself unusable. TouchManager calls OnDragStart, OnDrag and OnDragEnd in that order, and
 * SetUseable(true) re-arms the tower.
 */
using DG.Tweening;
using UnityEngine;

public class Tower : MonoBehaviour
{
    public bool canUse;
    public Cannon cannon;
    public ShootTip shootTip;
    public GameObject useableMark;
    private bool isDragging;
    private bool isMouseOnCollider;
    public GameObject bulletParent;
    public Rigidbody2D bulletPrefab;

    private Vector2 force;
    private float dragDistance;
    public float shootForceRatio = 16;
    public float shootMinForce = 16;
    public float shootMaxForce = 32;

    private float originScale;

    public SoundEffect shootSound;

    private void Awake()
    {
        isDragging = false;
        isMouseOnCollider = false;
        originScale = cannon.transform.localScale.y;
        shootTip.gameObject.SetActive(false);
        cannon.particle.Stop();
    }

    public void SetUseable(bool useable)
    {
        canUse = useable;
        if (useable)
        {
            useableMark.transform.DOScale(1, 0.2f);
        }
        else
        {
            useableMark.transform.DOScale(0, 0.2f);
        }
    }

    private void Shoot()
    {
        // A locked tower fires nothing, so a second finger on it cannot fire again. A weak drag
        // fires nothing and the tower stays usable.
        if (!canUse || force.magnitude < shootMinForce)
        {
            return;
        }

        shootSound.PlayOneShot(GetComponent<AudioSource>());
        // Firing fades out the idle music, and Game plays it again when the turn or score sequence
        // ends.
        Game.instance.idleBGM.Stop(Game.instance.globalBGMSource);

        Rigidbody2D clone = Instantiate(
            bulletPrefab,
            transform.position,
            Quaternion.identity,
            bulletParent.transform);

        // The impulse is applied once at spawn; its size was fixed in OnDragEnd.
        clone.AddForce(force, ForceMode2D.Impulse);

        SetUseable(false);
    }

    public void OnDragStart()
    {
        shootTip.gameObject.SetActive(true);
        shootTip.maxLength = 0;
        cannon.particle.Play();
    }

    public void OnDragEnd(Vector2 mousePoint)
    {
        dragDistance = Vector2.Distance(transform.position, mousePoint);
        // Slingshot aiming: the direction runs from the finger back through the tower.
        Vector2 dragDir = ((Vector2)transform.position - mousePoint).normalized;
        // Force grows 16 per unit dragged and is capped at 32. A 1.5-unit drag gives 24, which
        // passes the minimum of 16 in Shoot, while a drag under 1 unit fires nothing.
        force = Mathf.Clamp(shootForceRatio * dragDistance, 0, shootMaxForce) * dragDir;

        cannon.transform.DOScaleY(originScale, 0.1f);
        cannon.particle.Stop();
        Shoot();

        // The line is collapsed to zero length before it is hidden.
        shootTip.maxLength = 0;
        shootTip.gameObject.SetActive(false);
    }

    public void OnDrag(Vector2 mousePoint)
    {
        dragDistance = Vector2.Distance(transform.position, mousePoint);
        Vector2 dragDir = ((Vector2)transform.position - mousePoint).normalized;
        // The tower's up axis turns to point away from the finger.
        transform.up = dragDir;

        // The squash is e^(d/6)-1, capped at half the original Y scale. With originScale 1, a
        // 1.5-unit drag gives Y about 0.72, and a 3-unit drag hits the cap at 0.5.
        cannon.transform.localScale = new Vector3(1, originScale - Mathf.Clamp((Mathf.Exp(dragDistance / 6) - 1), 0, originScale * 0.5f), 1);

        // The aim line reaches three times the drag distance, so a 2-unit drag shows up to 6
        // units.
        shootTip.maxLength = dragDistance * 3;
    }
}
