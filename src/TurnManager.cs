/*
 * Plays the turn-change animation and hands control to the side whose turn begins. StartTurn locks
 * both towers, tints the main camera's background, scales that side's tip image up and back down
 * with a sound between, and unlocks only that side's tower as the sequence's last step. The static
 * isRedTurn flag updates only after the whole sequence has been awaited.
 */
using System;
using System.Diagnostics.Contracts;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// 回合管理
public class TurnManager : MonoBehaviour
{
    /// <summary>
    /// Keeps the previous turn's value for the whole animation, about 2.4 seconds (0.8 + 0.6 + 0.4
    /// + 0.6).
    /// </summary>
    public static bool isRedTurn;

	public Image redTurnTip;
	public Tower redTower;
	public Image blueTurnTip;
	public Tower blueTower;
	public Color redTurnColor = Color.red;
	public Color blueTurnColor = Color.blue;

	public SoundEffect changeTurnSound;

    public async UniTask StartTurn(bool isRedTurn)
    {
		redTower.SetUseable(false);
		blueTower.SetUseable(false);

		// 回合起始动画
		var start = DOTween.Sequence();
		if (isRedTurn)
        {
			start.Append(Camera.main.DOColor(redTurnColor, 0.8f));
			start.Append(redTurnTip.transform.DOScale(1, 0.6f));
			start.AppendCallback(() => { changeTurnSound.PlayOneShot(GetComponent<AudioSource>()); });
			start.AppendInterval(0.4f);
			start.Append(redTurnTip.transform.DOScale(0, 0.6f));
			start.AppendCallback(() => { redTower.SetUseable(true); });
        }
        else
        {
			start.Append(Camera.main.DOColor(blueTurnColor, 0.8f));
			start.Append(blueTurnTip.transform.DOScale(1, 0.6f));
			start.AppendCallback(() => { changeTurnSound.PlayOneShot(GetComponent<AudioSource>()); });
			start.AppendInterval(0.4f);
			start.Append(blueTurnTip.transform.DOScale(0, 0.6f));
			start.AppendCallback(() => { blueTower.SetUseable(true); });
		}
		await start.AsyncWaitForCompletion();

		TurnManager.isRedTurn = isRedTurn;
    }
}
