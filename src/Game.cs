/*
 * The central controller, reached through the static instance. It fades in from a black curtain,
 * waits for the tutorial to close, then starts the first turn through TurnManager. When a bomb
 * finishes, SomeoneFinishAction flags the turn, and FixedUpdate switches turns once the ball is at
 * rest. A goal sends control through SomeoneScore instead, which animates the score, resets the
 * ball and either starts a new turn or shows the winner. The class also decays the Cinemachine
 * noise for camera shake and plays shared sounds and music.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;
using DG.Tweening.Plugins.Options;
using UnityEngine.SceneManagement;

public class Game : MonoBehaviour {
    public int winScore = 3;
    public static Game instance;

    public Ball ball;

    [Header("UI")]
    public Tutorial tutorialPanel;
    public Winner winnerPanel;

    public Text blueScore;
    private int blueScoreValue;
    public Text redScore;
    private int redScoreValue;
    public Image curtain;

    [Header("VCam shake")]
    public CinemachineVirtualCamera vcam;
    private CinemachineBasicMultiChannelPerlin noise;
    public float noiseDecayTime = 0.25f;
    private float noiseAmpli = 0;
    private float noiseTimer = 0;
    private float noiseDecayTimer = 0;

    [Header("Manager")]
    public TouchManager touchManager;
    public TurnManager turnManager;
    [HideInInspector]
    public bool turnInProgress = false;

    [Header("Sound")]
    public SoundEffect scoreSound;
    public SoundEffect clickSound;
    public SoundEffect victorySound;
    public BGM idleBGM;
    public AudioSource globalSoundEffectSource;
    public AudioSource globalBGMSource;

    private async void Awake() 
    {
        // Only the first Game survives; any later one destroys its own GameObject. A Game
        // destroyed by a scene reload compares equal to null under Unity's object equality, so the
        // new one takes over.
        if (instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        noise = vcam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        noise.m_AmplitudeGain = 0;

        curtain.color = Color.black;
        idleBGM.Play(globalBGMSource);
        await curtain.DOFade(0, 1).AsyncWaitForCompletion();
        curtain.gameObject.SetActive(false);

        tutorialPanel.Show();

        // Play begins only after the tutorial panel reports it has closed.
        await UniTask.WaitUntil(()=> tutorialPanel.isShowing == false);

        await turnManager.StartTurn(!TurnManager.isRedTurn);
    }

    private void Update()
    {
        // While noiseTimer runs, the decay timer is held full and the gain stays at noiseAmpli.
        // After that, the gain falls linearly to zero over noiseDecayTime, which is 0.25 s by
        // default.
        if(noiseTimer > 0)
        {
            noiseDecayTimer = noiseDecayTime;
            noiseTimer -= Time.deltaTime;
        }
        else
        {
            noiseTimer = 0;
            if(noiseDecayTimer > 0)
            {
                noiseDecayTimer -= Time.deltaTime;
            }
            else
            {
                noiseDecayTimer = 0;
            }
        }
        // Example: noiseAmpli 2 with 0.1 s of decay left out of 0.25 gives a gain of 0.8.
        noise.m_AmplitudeGain = noiseAmpli * noiseDecayTimer / noiseDecayTime;
    }

    private async void FixedUpdate()
    {
        if(turnInProgress)
        {
            if(ball.Speed == 0)
            {
                // Clearing the flag first stops later physics steps from starting the switch again
                // during the 0.8 s wait.
                turnInProgress = false;
                await UniTask.WaitForSeconds(0.8f);
                idleBGM.Play(globalBGMSource);
                await turnManager.StartTurn(!TurnManager.isRedTurn);
            }
        }
    }

    public void ShakeCamera(float ampli, float time)
    {
        // Taking the larger amplitude keeps a weak shake from cutting a strong one short.
        // Durations add up, so two 0.1 s shakes last 0.2 s.
        noiseAmpli = Mathf.Max(noise.m_AmplitudeGain, ampli);
        noiseTimer += time;
    }

    public void OnButtonClick()
    {
        clickSound.PlayOneShot(globalSoundEffectSource);
    }

    public async void Restart()
    {
        curtain.gameObject.SetActive(true);
        curtain.color = Color.clear;
        // The curtain fully covers the screen before the active scene is reloaded from scratch.
        await curtain.DOFade(1, 0.5f).AsyncWaitForCompletion();
        await SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
    }

    public void SomeoneFinishAction()
    {
        turnInProgress = true;
    }

    public void SomeoneScore(bool isRedScore)
    {
        // The collider goes off at once so the ball cannot score again during the animation, and
        // ResetBall turns it back on. Clearing turnInProgress keeps FixedUpdate from also
        // switching turns.
        ball.GetComponent<Collider2D>().enabled = false;
        scoreSound.PlayOneShot(globalSoundEffectSource);
        turnInProgress = false;
        Text someoneScore;
        int someoneScoreValue;
        if (isRedScore)
        {
            redScoreValue++;
            someoneScoreValue = redScoreValue;
            someoneScore = redScore;
        }
        else
        {
            blueScoreValue++;
            someoneScoreValue = blueScoreValue;
            someoneScore = blueScore;
        }

        // Touch input stays blocked until the sequence re-enables it, and it stays off for good if
        // this goal wins.
        touchManager.enabled = false;

        Sequence s = DOTween.Sequence();
        s.AppendInterval(1);
        // The score text shrinks to nothing, its number changes while hidden, then it grows back.
        // This takes about 2 s including the leading 1 s pause.
        s.Append(someoneScore.transform.DOScale(0, 0.5f).SetEase(Ease.InBack));
        s.AppendCallback(()=> { someoneScore.text = someoneScoreValue.ToString(); });
        s.Append(someoneScore.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack));

        // Sequence callbacks do not await async work, so the ball reset runs alongside the steps
        // that follow.
        s.AppendCallback(async () => await ball.ResetBall());

        // Example: with winScore 3, a side reaching 2 plays on, while reaching 3 shows the winner
        // and plays the victory sound 0.2 s later.
        if (someoneScoreValue < winScore)
        {
            s.AppendCallback(async () => await turnManager.StartTurn(!isRedScore));
            s.AppendCallback(() => idleBGM.Play(globalBGMSource));
            s.AppendCallback(() => { touchManager.enabled = true; });
        }
        else
        {
            s.AppendCallback(() => idleBGM.Play(globalBGMSource));
            s.AppendCallback(() => winnerPanel.Show(isRedScore));
            
            s.AppendInterval(0.2f);
            s.AppendCallback(() => victorySound.Play(globalSoundEffectSource));
        }
    }
}
