/*
 * Shows the end-of-game panel. It starts invisible at double scale, then is tinted and labelled
 * for the winning side, and zooms to full size while fading in.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Winner : MonoBehaviour
{
    private CanvasGroup group;
    public Text text;
    public Color redColor = Color.red;
    public Color blueColor = Color.blue;

    private void Awake()
    {
        group = GetComponent<CanvasGroup>();
        group.alpha = 0;
        transform.localScale = Vector3.one * 2;
        group.blocksRaycasts = false;
    }

    public void Show(bool redWin)
    {
        group.blocksRaycasts = true;
        if (redWin)
        {
            // The tint goes to this object's own graphic component, while the label goes to the
            // separately assigned text field.
            GetComponent<MaskableGraphic>().color = redColor;
            text.text = "红方胜利";
        }
        else
        {
            GetComponent<MaskableGraphic>().color = blueColor;
            text.text = "蓝方胜利";
        }
        transform.DOScale(1, 0.4f);
        group.DOFade(1, 0.4f);
    }
}
