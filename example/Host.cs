// The host's part that Unity plays for the game: builds the scene in code with the game's own
// classes, runs the frame loop and feeds touches. Steps: wait:S, close, drag:X1,Y1:X2,Y2, restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the game without the editor: Main builds the scene once, then runs each argument as a
/// step and prints Status after it, stopping at the first step it cannot run.
/// </summary>
public static class Host
{
    /// <summary>
    /// Layer numbers that Make gives to objects. The masks below are built from them, so the ball's
    /// collisionLayer, 1 &lt;&lt; 9 | 1 &lt;&lt; 10, is 512 + 1024 = 1536, which covers towers and
    /// bombs.
    /// </summary>
    const int BallLayer = 8, TowerLayer = 9, BombLayer = 10;
    /// <summary>
    /// Top-level objects of the scene being built. Make adds each parentless object here while it
    /// is inactive, and Build activates them only after every field is set.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    public static int Main(string[] args)
    {
        Start();
        foreach (string step in args)
        {
            bool known;
            try
            {
                known = Step(step);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                // A number that fails to parse, or a drag point without a comma such as
                // drag:5:6,7, ends up here. It is reported as an unknown step instead of ending
                // the run with an exception.
                known = false;
            }
            if (!known)
            {
                Console.WriteLine("unknown step: " + step);
                // Exit code 2; the remaining steps are not run.
                return 2;
            }
            Console.WriteLine($"[{step}] {Status()}");
        }
        return 0;
    }

    /// <summary>Registers the scene as build index 0 and loads it on a fresh engine.</summary>
    public static void Start()
    {
        // Static state outlives a loaded scene, so the engine's queues and the turn flag are set
        // back before the scene is built.
        Engine.Reset();
        TurnManager.isRedTurn = false;
        SceneManager.builders[0] = Build;
        SceneManager.LoadSceneAsync(0);
    }

    /// <summary>
    /// Splits on ':'. A case matches only with its exact part count, so close:1, or wait with no
    /// seconds, falls through to false.
    /// </summary>
    public static bool Step(string step)
    {
        string[] parts = step.Split(':');
        switch (parts[0])
        {
            case "wait" when parts.Length == 2:
                // Runs Frames(seconds) frames. wait:0 or a negative time runs none.
                for (int i = Frames(parts[1]); i > 0; i--)
                {
                    Engine.Frame();
                }
                return true;
            case "close" when parts.Length == 1:
                // Both button steps call OnButtonClick first and then call the game directly
                // rather than going through a UI click.
                Game.instance.OnButtonClick();
                Game.instance.tutorialPanel.Hide();
                return true;
            case "restart" when parts.Length == 1:
                Game.instance.OnButtonClick();
                Game.instance.Restart();
                return true;
            case "drag" when parts.Length == 3:
                Vector2 from = Pixel(parts[1]), to = Pixel(parts[2]);
                // Seven frames in all: Began at the start point, five Moved touches at 1/5 to 5/5
                // of the way, then Ended at the end point. For drag:960,540:1060,540 the Moved
                // touches pass x 980, 1000, 1020, 1040 and 1060.
                Touch(from, TouchPhase.Began);
                for (int i = 1; i <= 5; i++)
                {
                    Touch(from + (to - from) * (i / 5f), TouchPhase.Moved);
                }
                Touch(to, TouchPhase.Ended);
                // No finger is down after the drag, so later wait frames see no touches.
                Input.touches = new Touch[0];
                return true;
        }
        return false;
    }

    /// <summary>
    /// Reads everything from Game.instance, so it needs a built scene. The towers, panels and ball
    /// it reports are the ones Build wired.
    /// </summary>
    public static string Status()
    {
        Game game = Game.instance;
        Tower red = game.turnManager.redTower, blue = game.turnManager.blueTower;
        // Red is checked first, so if both towers can be used this reports red.
        string usable = red.canUse ? "red" : blue.canUse ? "blue" : "none";
        float tutorial = game.tutorialPanel.GetComponent<CanvasGroup>().alpha;
        float winner = game.winnerPanel.GetComponent<CanvasGroup>().alpha;
        return $"blue {game.blueScore.text} red {game.redScore.text} | isRedTurn {TurnManager.isRedTurn} | usable {usable}"
            + $" | ball {(Vector2)game.ball.transform.position} | tutorial {tutorial:0.##} | winner {winner:0.##} {game.winnerPanel.text.text}";
    }

    /// <summary>
    /// Converts seconds to frames at 0.02 s each, the step Engine.Frame uses. For example, 0.5
    /// gives 25 frames and 1 gives 50, while 0.01 gives 0.5, which Math.Round takes to 0.
    /// </summary>
    static int Frames(string seconds) => (int)Math.Round(float.Parse(seconds, CultureInfo.InvariantCulture) / 0.02f);

    static Vector2 Pixel(string xy)
    {
        // Invariant culture, so a decimal point parses the same on any machine. Values after the
        // second are ignored, and a missing second value throws IndexOutOfRangeException for Main
        // to catch.
        float[] p = xy.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        return new Vector2(p[0], p[1]);
    }

    static void Touch(Vector2 position, TouchPhase phase)
    {
        // Each touch gets its own frame, so a script reading Input.touches in Update sees one
        // phase per frame.
        Input.touches = new[] { new Touch { position = position, phase = phase, fingerId = 0 } };
        Engine.Frame();
    }

    /// <summary>The scene, wired as in the editor; roots stay inactive until all is wired, prefabs for good.</summary>
    public static void Build()
    {
        // Clears the roots of an earlier build, so the final activation wakes only this scene's
        // objects.
        roots.Clear();
        // One empty sprite serves every sprite field.
        var blank = new Sprite();
        Make<Camera>("Main Camera").orthographicSize = 5;
        var vcam = Make<CinemachineVirtualCamera>("CM vcam");
        vcam.noise = new CinemachineBasicMultiChannelPerlin();

        var hitEffect = Make<Collision>("Hit Effect");
        hitEffect.collisionPiece = blank;
        var bomb = Make<Rigidbody2D>("Bomb", null, 0, BombLayer).gameObject.AddComponent<Bomb>();
        // Once taken out of roots, the hit effect and bomb stay inactive for good and serve as
        // prefabs. Object.Instantiate makes active clones of them.
        roots.Remove(hitEffect.gameObject);
        roots.Remove(bomb.gameObject);
        Body(bomb, 0.25f);
        // Bomb explosions reach the ball layer only: 1 << 8 = 256.
        bomb.explosionLayer = 1 << BallLayer;
        bomb.explosionSprite = blank;
        bomb.fuseSound = Sound("fuse");
        bomb.explosionSound = Sound("explosion");

        var ball = Make<Rigidbody2D>("Ball", null, 0, BallLayer).gameObject.AddComponent<Ball>();
        Body(ball, 0.5f);
        ball.collisionLayer = 1 << TowerLayer | 1 << BombLayer;
        ball.collisionPrefab = hitEffect.gameObject;
        ball.collisionSound = Sound("hit");

        var turnManager = Make<AudioSource>("TurnManager").gameObject.AddComponent<TurnManager>();
        var bullets = Make<Transform>("Bullets").gameObject;
        SoundEffect shootSound = Sound("shoot");
        // Both towers share the bullet parent, the bomb prefab and one shoot sound; only the name
        // and x differ.
        Tower MakeTower(string name, float x)
        {
            var tower = Make<Tower>(name, null, x, TowerLayer);
            Body(tower, 0.75f);
            tower.cannon = Make<Cannon>("Cannon", tower.transform);
            tower.cannon.particle = tower.cannon.gameObject.AddComponent<ParticleSystem>();
            tower.shootTip = Make<LineRenderer>("ShootTip", tower.transform).gameObject.AddComponent<ShootTip>();
            tower.shootTip.detectionLayerMask = 1 << BallLayer;
            tower.useableMark = Make<SpriteRenderer>("Useable Mark", tower.transform).gameObject;
            // Starts at scale zero, as do the turn tips below.
            tower.useableMark.transform.localScale = Vector3.zero;
            tower.bulletParent = bullets;
            // The prefab is the bomb's Rigidbody2D, so Instantiate<T> returns the matching body on
            // the clone.
            tower.bulletPrefab = bomb.GetComponent<Rigidbody2D>();
            tower.shootSound = shootSound;
            return tower;
        }
        // Blue sits at x = -6 and red at x = 6, each with a 0.75 collider on the tower layer.
        turnManager.blueTower = MakeTower("Blue Tower", -6);
        turnManager.redTower = MakeTower("Red Tower", 6);

        // The goals sit at x = ±8.5 on layer 0 with radius-1 trigger circles. The ball's 0.5
        // circle touches a goal once the ball is less than 1.5 from that goal's centre.
        SpriteRenderer leftGoal = Make<SpriteRenderer>("Left Goal", null, -8.5f), rightGoal = Make<SpriteRenderer>("Right Goal", null, 8.5f);
        // Each goal's Gate gets references to both goals, not only its own.
        foreach (SpriteRenderer goal in new[] { leftGoal, rightGoal })
        {
            Circle(goal, 1).isTrigger = true;
            var gate = goal.gameObject.AddComponent<Gate>();
            gate.targetLayer = 1 << BallLayer;
            gate.leftGate = leftGoal;
            gate.rightGate = rightGoal;
        }

        Transform canvas = Make<Transform>("Canvas");
        turnManager.redTurnTip = Make<Image>("Red Turn Tip", canvas);
        turnManager.blueTurnTip = Make<Image>("Blue Turn Tip", canvas);
        turnManager.redTurnTip.transform.localScale = turnManager.blueTurnTip.transform.localScale = Vector3.zero;
        turnManager.changeTurnSound = Sound("turn-change");
        // CanvasGroup, Image and Winner all sit on one object; Status reads this CanvasGroup's
        // alpha.
        var winner = Make<CanvasGroup>("Winner", canvas).gameObject.AddComponent<Image>().gameObject.AddComponent<Winner>();
        winner.text = Make<Text>("Winner Text", winner.transform);

        var game = Make<Game>("Game");
        game.ball = ball;
        game.tutorialPanel = Make<CanvasGroup>("Tutorial", canvas).gameObject.AddComponent<Tutorial>();
        game.winnerPanel = winner;
        game.blueScore = Make<Text>("Blue Score", canvas);
        game.redScore = Make<Text>("Red Score", canvas);
        // Both scores start as the text 0, which Status prints.
        game.blueScore.text = game.redScore.text = "0";
        game.curtain = Make<Image>("Curtain", canvas);
        game.vcam = vcam;
        game.touchManager = Make<TouchManager>("TouchManager");
        game.turnManager = turnManager;
        game.scoreSound = Sound("score");
        game.clickSound = Sound("click");
        game.victorySound = Sound("victory");
        game.idleBGM = new BGM { bgm = new AudioClip { name = "idle-music" } };
        game.globalSoundEffectSource = game.gameObject.AddComponent<AudioSource>();
        game.globalBGMSource = game.gameObject.AddComponent<AudioSource>();
        // Activation comes last and in creation order. SetActive wakes each root and its active
        // children, so every Awake sees its fields already set.
        roots.ForEach(root => root.SetActive(true));
    }

    /// <summary>A new object holding a new T; a root stays inactive until the scene is wired.</summary>
    static T Make<T>(string name, Transform parent = null, float x = 0, int layer = 0) where T : Component, new()
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, 0, 0);
        // Only parentless objects become roots. A child stays active itself and wakes when its
        // root does.
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
        }
        // Every GameObject already holds a Transform, so Make<Transform> returns that one rather
        // than adding a second; other types are added.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static CircleCollider2D Circle(Component c, float radius)
    {
        var circle = c.gameObject.AddComponent<CircleCollider2D>();
        circle.radius = radius;
        return circle;
    }

    static void Body(Component c, float radius)
    {
        Circle(c, radius);
        c.gameObject.AddComponent<AudioSource>();
    }

    /// <summary>A sound asset with one blank clip, named after the sound so the console shows it.</summary>
    static SoundEffect Sound(string clip) =>
        new SoundEffect { effectVariants = new List<AudioClip> { new AudioClip { name = clip, length = 0.5f } } };
}
