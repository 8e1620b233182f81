/*
 * Fades a tutorial panel in and out with a zoom. Awake hides it at double scale, and Show and Hide
 * tween between that state and full size, with isShowing tracking visibility.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    private CanvasGroup group;
    [HideInInspector] public bool isShowing;

    private void Awake()
    {
        group = GetComponent<CanvasGroup>();
        group.alpha = 0;
        group.blocksRaycasts = false;
        transform.localScale = Vector3.one * 2;
    }

    public void Show()
    {
        isShowing = true;
        group.blocksRaycasts = true;
		transform.DOScale(1, 0.4f);
        group.DOFade(1, 0.4f);
    }

    public async void Hide()
    {
        transform.DOScale(2, 0.4f);
        // Raycasts stay blocked, and isShowing stays true, until the fade-out completes.
        await group.DOFade(0, 0.4f).AsyncWaitForCompletion();
        group.blocksRaycasts = false;
        isShowing = false;
    }
}
