/*
 * A short burst effect. It spawns collisionPieceNum child sprites fanned around the object and
 * pops the parent from zero to full scale in 0.1 s. It then fades all pieces together over 0.2 s
 * and destroys itself.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class Collision : MonoBehaviour {
    public Color color = Color.white;
    public Sprite collisionPiece;
    public int collisionPieceNum = 5;
    private List<SpriteRenderer> pieces = new List<SpriteRenderer>();

    private void Awake()
    {
        Generate();
    }

    public void Generate()
    {
        for (int i = 0; i < collisionPieceNum; i++)
        {
            GameObject collisionObject = new GameObject(string.Format("piece{0}", i));
            SpriteRenderer sr = collisionObject.AddComponent<SpriteRenderer>();
            sr.transform.parent = transform;
            sr.transform.localPosition = Vector3.zero;
            // Each piece gets a random angle inside its own slice of the circle. With 5 pieces
            // each slice is 72 degrees, so piece 2 lands between 144 and 216. Integer division
            // leaves a small gap when the count does not divide 360.
            float randomAngle = Random.Range(360 / collisionPieceNum * i, 360 / collisionPieceNum * (i + 1));
            sr.transform.Rotate(transform.forward, randomAngle);
            sr.transform.localScale = Vector3.one * Random.Range(0.6f, 1.2f);
            sr.sprite = collisionPiece;
            sr.sortingOrder = SpriteRenderConstant.vfxSortingOrder;
            sr.color = color;
            pieces.Add(sr);
        }

        transform.localScale = Vector3.zero;
        
        Sequence s1 = DOTween.Sequence();
        s1.Append(transform.DOScale(1, 0.1f));

        Sequence s2 = DOTween.Sequence();
        foreach(var p in pieces)
        {
            // Join runs every fade in parallel, so s2 lasts 0.2 s however many pieces there are.
            s2.Join(p.DOFade(0, 0.2f));
        }
        s1.Append(s2);
        s1.AppendCallback(() => { Destroy(gameObject); });
    }
}
