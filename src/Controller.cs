/*
 * Runs a tap-to-turn runner on a chain of pooled rope segments. Init builds every pool and calls
 * Restart, which hands normal and endless play to BuildLevel and lays out intro or tutorial ropes
 * itself. BuildLevel reads PathChunk data that GenerateLevel writes into currentLevel, then places
 * ropes, obstacles, coins, pillars, arrows and the teleport that ends the level. Each frame Update
 * moves the player along its rope's local x axis and uses the distance to the rope's out point to
 * start turns, tutorial prompts, level completion or a kill. Turn moves the player onto the next
 * rope and, past half the pool, recycles the front rope to the back through ConnectLast. Paint
 * strips and spill quads trail the player through AddNewPaint and AddSpill, which share
 * lastSpillXpos as the rope-local x where the next spill starts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;
using System;
using HandyUtilities;
using HandyUtilities.PoolSystem;
using UnityEngine.UI;

public class Controller : MonoBehaviour
{
    /// <summary>
    /// Chance per PlaceCoin call that a coin is placed, tested against UnityEngine.Random.value; at
    /// 0.3 about three ropes in ten get a coin attempt.
    /// </summary>
    [Range(0, 1f)]
    public float coinDropChance = 0.3f;

    /// <summary>
    /// Copied into currentObstacleSpawnChance only on intro and tutorial restarts; each successful
    /// turn raises that copy by 0.02.
    /// </summary>
    [Range(0, 1f)]
    public float obstacleSpawnChance = 0.3f;

    /// <summary>
    /// Passed to the tutorial screen's Tap animation on level 2 once the player is within
    /// tutorialObstacleDelay of an obstacle.
    /// </summary>
    public float tutorialFingerTapSpeed = 20f;
    public float tutorialTurnDelay = 0.3f;
    /// <summary>
    /// Distance to an obstacle, in the units IsCloseToObstacle takes, at which the level 2 finger
    /// tap animation starts.
    /// </summary>
    public float tutorialObstacleDelay = 1f;
    /// <summary>
    /// When set, Update calls Turn as soon as the player comes within half a rope width of the out
    /// point, the same as in intro and tutorial.
    /// </summary>
    public bool autoTurn;
    public Transform spillForwardPrefab;

    /// <summary>
    /// Tutorial runs are laid out by Restart, skip coins and collisions, and turn and teleport
    /// automatically.
    /// </summary>
    public bool isShowingTutorial;
    /// <summary>
    /// Intro runs use a 5000-long first rope, introCamOffset for the camera, and restart once the
    /// player passes local x 4000.
    /// </summary>
    public bool isShowingIntro;
    /// <summary>
    /// Sampled over jumpTimer from 0 to 1; its value is the height added above the player's resting
    /// height during a jump.
    /// </summary>
    public AnimationCurve jumpCurve;
    /// <summary>
    /// Squash-and-stretch curve for landing; Init caches the time of its last key as the length of
    /// that animation.
    /// </summary>
    public AnimationCurve jumpScaleCurve;
    /// <summary>
    /// Sets how many ropes and arrows are created; half of it is the closestRope index at which
    /// Turn starts recycling, and endless mode builds level ropePoolSize - 1.
    /// </summary>
    public int ropePoolSize = 10;
    /// <summary>
    /// Units per second along the rope's local x, scaled by damp. Init saves it as defSpeed and
    /// BuildLevel adds a level bonus on top of that.
    /// </summary>
    public float speed = 10f;
    public float maxSpeed = 15f;
    /// <summary>
    /// Multiplies Time.deltaTime for both jump timers, so a jump lasts 1 / jumpSpeed seconds.
    /// </summary>
    public float jumpSpeed = 1f;

    /// <summary>
    /// Random rope lengths for generated chunks and intro or tutorial ropes; Restart restores its
    /// min from the value Init captured.
    /// </summary>
    public RandomFloatRange lengthRange;
    /// <summary>
    /// Number of ropes between teleport-in placements; sampled again after each one.
    /// </summary>
    public RandomIntRange teleportSpawnRate;

    /// <summary>
    /// Length of ropePool[0] outside the intro; the player starts at 60% of it.
    /// </summary>
    public float firstPathLenght = 40f;

    /// <summary>
    /// Layer mask for the per-frame overlap test; Update tells obstacles and coins apart by layer,
    /// so both layers need to be in it.
    /// </summary>
    public LayerMask obstacleMask;
    public Color[] backgroundColors;
    public Material paintMat;
    public Transform[] pillarPrefabs;

    /// <summary>
    /// Number of spill transforms created and the cap on live spill animations; the transforms are
    /// reused in round-robin order.
    /// </summary>
    public int spillAmount = 75;
    public Transform spillPrefab;
    /// <summary>
    /// Shapes how each spill grows from zero to its full length.
    /// </summary>
    public AnimationCurve spillCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    /// <summary>
    /// Random ranges used whenever AddSpill gets zero for width or length; width.max also sets how
    /// near the rope end Update stops adding spills.
    /// </summary>
    public SpillSettings spillSettings = new SpillSettings();

    public Transform howToPlayText;
    public Transform hintText;
    public Transform paintPrefab;

    public bool increaseSpeedOverTimer;

    public Transform arrowPrefab;
    /// <summary>
    /// Scaled to the main camera's size in Init.
    /// </summary>
    public Transform overlayPlane;
    public GameObject title;

    /// <summary>
    /// Offset that replaces camOffset while the intro is showing.
    /// </summary>
    public Vector3 introCamOffset;
    /// <summary>
    /// Ranges sampled once per spill: base length before the flow multiplier, growth speed, and
    /// width along the rope.
    /// </summary>
    [System.Serializable]
    public class SpillSettings
    {
        public RandomFloatRange length;
        public RandomFloatRange speed;
        public RandomFloatRange width;
    }

    public Player player;
    public Transform camTransform;
    public Transform ropeContainer;
    public HighscoreFlag flag;
    public Material teleportMat;
    public Text debugText;
    public ProceduralGround ground;
    public ParticleSystem confetti;
    public Material groundMat;

    public RopeBase ropePrefab;
    public Coin coinPrefab;
    public Teleport teleportPrefab;
    public Obstacle[] obstaclePrefabs;
    public LevelManager levelManager;

    public ParticleEffect turnSplash;
    public ParticleEffect killSplash;
    public ParticleEffect coinSplash;

    /// <summary>
    /// Pooled transform that Update parents to the current rope and aligns with the player while
    /// sliding; Jump picks a new one, and drops and kills hide it.
    /// </summary>
    Transform currentSpillForward;
    /// <summary>
    /// Rope-local x from the player to the current rope's out point: positive before the end,
    /// negative once the player has overshot it.
    /// </summary>
    [SerializeField, ReadOnly]
    float distance;

    PoolSystem.Pool<Coin> coinPool;
    /// <summary>
    /// Fixed array indexed round-robin by spillOrder instead of a pick-and-return pool.
    /// </summary>
    SpillTransform[] spillTransformPool;
    TransformPool paintTransformPool;
    TransformPool spillForwardPool;
    PoolSystem.Pool<Teleport> teleportPool;
    /// <summary>
    /// One pool per obstacle prefab; a PathChunk's obstacleIndex selects the pool.
    /// </summary>
    PoolSystem.Pool<Obstacle>[] obstaclePool;
    /// <summary>
    /// Ordered chain of ropes: index 0 is the oldest and ConnectLast moves it to the back, so
    /// closestRope indexes this list rather than a fixed rope.
    /// </summary>
    List<RopeBase> ropePool;
    /// <summary>
    /// Rope the player was on when Turn or Kill last ran; ProcessJumping checks it for obstacles
    /// before a second jump.
    /// </summary>
    RopeBase lastRope;
    float jumpTimer;
    float postJumpTimer;
    /// <summary>
    /// Time of the last jumpScaleCurve key, which ends the landing squash.
    /// </summary>
    float jumpCurveLastKey;
    /// <summary>
    /// Base height of a jump arc, zeroed at each jump while doubleJumped is false.
    /// </summary>
    float jumpStartPoint;
    /// <summary>
    /// Starting speed that BuildLevel and Restart reset speed to.
    /// </summary>
    float defSpeed;
    /// <summary>
    /// Index in ropePool of the rope the player is currently on.
    /// </summary>
    int closestRope;
    Vector2 teleportMatOffset;
    public Vector3 camOffset;
    Vector3 cameraVel;
    int lastBGColorIndex;
    /// <summary>
    /// Ropes laid since the last teleport; PlaceTeleportIn and PlaceTeleportOut reset it.
    /// </summary>
    int ropesSpawnedSinceLastTeleport;
    /// <summary>
    /// True between placing an in-teleport and its out-teleport in Restart.
    /// </summary>
    bool teleportInPlaced;
    bool flagPlaced;
    bool m_active;
    /// <summary>
    /// Holds at most 10 hits, so the overlap test reads at most 10 colliders per frame.
    /// </summary>
    Collider[] colliderCache = new Collider[10];
    /// <summary>
    /// Live spill animations; AddSpill caps the count at spillAmount.
    /// </summary>
    List<Spill> spills = new List<Spill>(50);

    /// <summary>
    /// Gates Turn and the movement part of Update; BuildLevel and Restart clear it while laying out
    /// ropes and set it when done.
    /// </summary>
    public bool active
    {
        get { return m_active; }
        set
        {
            m_active = value;
        }
    }

    /// <summary>
    /// Recomputed each frame from the player's sideways offset on the rope, kept between 0.1 and 1,
    /// and multiplied into each new spill's length.
    /// </summary>
    public float paintFlowLenghtMultipiller;

    public bool isJumping;
    /// <summary>
    /// Set by a tap during a jump outside intro and tutorial; on landing the player jumps again if
    /// an obstacle is still near.
    /// </summary>
    public bool waitingForJumpAgain;
    /// <summary>
    /// True while the landing squash animation runs; it runs apart from isJumping.
    /// </summary>
    bool postJumping;
    private bool doubleJumped;
    /// <summary>
    /// In level mode this is set nowhere in the shown code; the remaining turns are kept in
    /// Game.score instead.
    /// </summary>
    public int turnsLeft { get; private set; }
    const string mainTex = "_MainTex";
    int nextTeleportIn;
    float paintStartPoint;

    /// <summary>
    /// Next index into spillTransformPool; AddSpill and AddStartSpill wrap it to 0 at the end of
    /// the array.
    /// </summary>
    int spillOrder;
    float touchDelta;
    float camShakeTimer;
    bool camIsShaking;
    float currentObstacleSpawnChance;
    /// <summary>
    /// lengthRange.min as it was at Init, restored by Restart.
    /// </summary>
    float defaultMinRopeLength;
    /// <summary>
    /// Blocks tap-driven turns until Update, near the out point, schedules a Turn itself.
    /// </summary>
    bool justRessurected;
    int obstacleLayer;
    int coinLayer;
    TransformPool pillarPool;
    Transform currentPaint;
    /// <summary>
    /// Rope-local x where the next spill starts; each AddSpill moves it forward by that spill's
    /// width, and it is reset to 0 or the player's back edge on a new rope or on landing.
    /// </summary>
    float lastSpillXpos;
    /// <summary>
    /// Rope-local x where the current paint strip starts; Update limits the strip so it ends at the
    /// rope end.
    /// </summary>
    float currentPaintLocalX;
    /// <summary>
    /// Cubes falling each frame until they drop below y -50.
    /// </summary>
    List<Transform> droppingCubes = new List<Transform>();
    /// <summary>
    /// Set when a level is completed; Update then only shrinks the player and skips movement and
    /// collisions.
    /// </summary>
    bool fadingOut;
    public float ropeWidth = 1f;
    bool newLevel;
    /// <summary>
    /// Speed factor from 0 to 1, moved each frame toward 0 while slowDown is set and toward 1
    /// otherwise.
    /// </summary>
    public float damp;
    /// <summary>
    /// One arrow per rope slot; ConnectLast moves the front arrow to the back along with its rope.
    /// </summary>
    List<Transform> arrows = new List<Transform>();
    public Level currentLevel;
    /// <summary>
    /// Index of the next chunk in currentLevel.paths; compared with currentLevel.index to place the
    /// teleport that ends the level.
    /// </summary>
    public int pathIndex;
    /// <summary>
    /// Rope that AddSpillWithDelay fills up to near its end.
    /// </summary>
    RopeBase delayedRope;
    /// <summary>
    /// Set by the tutorial prompts to slow the player to a stop through damp.
    /// </summary>
    public bool slowDown;
    int obstaclesSpawned;
    /// <summary>
    /// Builds every pool before Restart, which needs them, lays out the first run. It picks
    /// currentSpillForward last, so the first Update has one to move.
    /// </summary>
    public void Init()
    {
        obstacleLayer = LayerMask.NameToLayer("Obstacle");
        coinLayer = LayerMask.NameToLayer("Coin");
        // Time of the last key, not 1, ends the landing squash.
        jumpCurveLastKey = jumpScaleCurve.keys.LastItem().time;
        defaultMinRopeLength = lengthRange.min;

        overlayPlane.localScale = Camera.main.GetSize();
        arrows = new List<Transform>();
        // One arrow per rope slot, matching ropePoolSize.
        for (int i = 0; i < ropePoolSize; i++)
        {
            arrows.Add(Instantiate(arrowPrefab));
        }
        paintTransformPool = new TransformPool(paintPrefab, 25);
        pillarPool = new TransformPool(pillarPrefabs, 50);
        // Spill transforms are created directly so AddSpill can index them in round-robin order.
        spillTransformPool = new SpillTransform[spillAmount];
        for (int i = 0; i < spillAmount; i++)
        {
            spillTransformPool[i] = new SpillTransform(Instantiate(spillPrefab));
        }
        spillForwardPool = new TransformPool(spillForwardPrefab, 30);
        // Captured before any level bonus changes speed.
        defSpeed = speed;
        flag.Init();
        InitPools();
        Application.targetFrameRate = 60;

        // Measured from the scene layout before Restart moves anything; from then on the camera is
        // placed at the player's position minus this offset.
        camOffset = ropeContainer.position - camTransform.position;
        Restart();
        SetCam();

        Game.sound.PlaySlide();
        spillForwardPrefab.gameObject.SetActive(false);

        currentSpillForward = spillForwardPool.Pick();
    }

    /// <summary>
    /// Scales the main camera's first child to the camera's view size.
    /// </summary>
    void SetCam()
    {
        var cam = Camera.main.transform;
        var camPlane = cam.GetChild(0);
        camPlane.localScale = Camera.main.GetSize();
    }

    /// <summary>
    /// Ropes are instantiated once, initialised and parented to ropeContainer. currentLevel starts
    /// with 1000 default chunks and index -1, so the first BuildLevel always sees a level change
    /// and calls GenerateLevel.
    /// </summary>
    void InitPools()
    {
        coinPool = new PoolSystem.Pool<Coin>(coinPrefab, ropePoolSize);
        teleportPool = new PoolSystem.Pool<Teleport>(teleportPrefab, 20);
        ropePool = new List<RopeBase>(ropePoolSize);
        obstaclePool = new PoolSystem.Pool<Obstacle>[obstaclePrefabs.Length];
        for (int i = 0; i < obstaclePool.Length; i++)
        {
            obstaclePool[i] = new PoolSystem.Pool<Obstacle>(obstaclePrefabs[i], 20);
        }
        for (int i = 0; i < ropePoolSize; i++)
        {
            var p = Instantiate(ropePrefab);
            p.Init();
            ropePool.Add(p);
            p.cachedTransform.SetParent(ropeContainer);
        }
        currentLevel = new Level()
        {
            paths = new List<PathChunk>(new PathChunk[1000]),
            index = -1
        };
    }

    RopeBase GetClosestRope()
    {
        return ropePool[closestRope];
    }

    public void HideRopes()
    {
        for (int i = 0; i < ropePool.Count; i++)
        {
            ropePool[i].SetActive(false);
        }
    }

    /// <summary>
    /// Resets jump state and puts the player back at the in point of its current rope, with
    /// obstacles on that rope hidden and spill and paint restarted from the rope's start.
    /// </summary>
    public void Ressurect()
    {
        justRessurected = true;
        flagPlaced = false;
        isJumping = false;
        waitingForJumpAgain = false;
        postJumping = false;

        player.Prepare();

        var r = GetClosestRope();
        r.HideObstacles();

        var s = r.inPoint.position;
        // Height is set to meshSize.y so the player rests on the rope surface instead of at the in
        // point's own height.
        s.y = player.meshSize.y;
        player.cachedTransform.position = s;
        player.cachedTransform.rotation = r.cachedTransform.rotation;

        // The spill chain restarts at rope-local 0, and the paint starts half a rope width before
        // the in point.
        lastSpillXpos = 0f;

        AddSpill(r, 0f, 0f, 0f);
        AddNewPaint(r, -r.meshSize.z * 0.5f);
        Game.instance.eventSystem.gameObject.SetActive(true);

        // Arrows are parked far away, not deactivated.
        foreach (var a in arrows)
        {
            a.position = new Vector3(1000, 1000);
        }
    }

    /// <summary>
    /// Parks every pooled object far below or away from the scene instead of deactivating it, and
    /// cancels any pending delayed spill from a tutorial prompt. Also resets ropeWidth to 3, which
    /// endless turns later narrow.
    /// </summary>
    void HideAll()
    {
        CancelInvoke("AddSpillWithDelay");
        ropeWidth = 3f;
        foreach (var r in ropePool)
        {
            r.HideObstacles();
        }
        foreach (var t in arrows)
        {
            t.position = new Vector3(0f, -10000, 0f);
        }
        foreach (var r in teleportPool.objects)
        {
            r.Object.cachedTransform.position = new Vector3(0f, -20000f, 0f);
        }
        foreach (var p in obstaclePool)
        {
            foreach (var pi in p.objects)
            {
                // Obstacles and coins are unparented first, so moving a recycled rope does not
                // carry them along.
                pi.cachedTransform.SetParent(null);
                pi.Object.cachedTransform.position = new Vector3(0f, -20000f, 0f);
            }
        }
        for (int i = 0; i < spillTransformPool.Length; i++)
        {
            spillTransformPool[i].transfrom.position = new Vector3(0f, -10000f, 0f);
        }
        foreach (var t in pillarPool.m_objects)
        {
            t.SetParent(null);
            t.position = new Vector3(0f, -20000f);
        }
        foreach (var t in paintTransformPool.m_objects)
        {
            t.position = new Vector3(0f, -20000f);
        }
        foreach (var pi in coinPool.objects)
        {
            pi.cachedTransform.SetParent(null);
            pi.Object.cachedTransform.position = new Vector3(0f, -20000f, 0f);
        }
        foreach (var t in spillForwardPool.m_objects)
        {
            t.position = new Vector3(0f, -10000f);
        }
    }

    /// <summary>
    /// Chooses obstacles per chunk from its length and the level: length 25 at level 7 gives 2,
    /// length 25 at level 3 gives 1, and length 12 gives 0 at any level.
    /// </summary>
    int GetObstacleCount(float length, int level)
    {
        if (length > 30f && level > 10)
        {
            return 3;
        }
        if (length > 20f && level > 5)
        {
            return 2;
        }
        if (length > 15f)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Endless mode chunk that uses the current Game.score as the level for GetObstacleCount, so
    /// obstacles grow as the score rises.
    /// </summary>
    PathChunk GetChunk()
    {
        int level = Game.score;
        float pathLenght = lengthRange.Get();
        PathChunk p = new PathChunk()
        {
            length = pathLenght,
            obstacleCount = GetObstacleCount(pathLenght, level),
            obstacleIndex = UnityEngine.Random.Range(0, obstaclePool.Length),
        };
        return p;
    }

    /// <summary>
    /// Writes chunk data for a level into currentLevel. Levels 1 and 2 are fixed, with level 2
    /// holding one obstacle on its 15-long middle chunk. Higher levels get level + 2 random chunks.
    /// </summary>
    void GenerateLevel(int level)
    {
        HideAll();
        currentLevel.index = level;
        Game.instance.eventSystem.gameObject.SetActive(true);
        if (level == 1)
        {
            PathChunk p = new PathChunk()
            {
                length = 10f
            };
            currentLevel.paths[0] = p;
            p = new PathChunk()
            {
                length = 10f
            };
            currentLevel.paths[1] = p;
        }
        else if (level == 2)
        {
            PathChunk p = new PathChunk()
            {
                length = 10f
            };
            currentLevel.paths[0] = p;
            p = new PathChunk()
            {
                length = 15f,
                obstacleCount = 1,
                obstacleIndex = 0
            };
            currentLevel.paths[1] = p;
            p = new PathChunk()
            {
                length = 10f
            };
            currentLevel.paths[2] = p;
        }
        else
        {
            // Running total of obstacles in this level, checked against maxObs.
            int obstacles = 0;
            for (int i = 0; i < level + 2; i++)
            {
                float pathLenght = lengthRange.Get();
                int obstacleCount = 1;
                if (UnityEngine.Random.value < .35f)
                {
                    obstacleCount = 0;
                }
                // Integer division truncates toward zero, so levels 3 to 5 land here with (level -
                // 20) / 5 = -3 and a cap of 1; level 25 gives 5.
                int maxObs = 0;
                if (level >= 6 && level < 10)
                {
                    maxObs = 2;
                }
                else if (level >= 10 && level < 15)
                {
                    maxObs = 3;
                }
                else if (level >= 15 && level < 20)
                {
                    maxObs = 4;
                }
                else
                {
                    maxObs = 4 + (level - 20) / 5;
                }
                // The cap is tested on the total before this chunk, so the total never goes past
                // maxObs.
                if (obstacles >= maxObs) { obstacleCount = 0; }
                // Chunks shorter than 15 never hold an obstacle, whatever the roll.
                if (pathLenght < 15f) { obstacleCount = 0; }
                obstacles += obstacleCount;

                PathChunk p = new PathChunk()
                {
                    length = pathLenght,
                    obstacleCount = obstacleCount,
                    obstacleIndex = UnityEngine.Random.Range(0, obstaclePool.Length),
                };
                // The list already holds 1000 entries, so Add runs only for levels past that size.
                if (i < currentLevel.paths.Count)
                {
                    currentLevel.paths[i] = p;
                }
                else
                {
                    currentLevel.paths.Add(p);
                }
            }
        }
    }

    /// <summary>
    /// Lays out a level-mode or endless run from currentLevel: one rope per chunk up to the pool
    /// size, the player at 60% of the first rope, and score, speed and save data for the level.
    /// </summary>
    void BuildLevel(int level)
    {
        Game.instance.eventSystem.gameObject.SetActive(true);
        HideAll();

        // For levels above 2, draws themes until it gets one different from the current theme.
        if (level > 2)
        {
            var nextTheme = Game.instance.themes.Random();
            while (nextTheme == Game.instance.currentTheme)
            {
                nextTheme = Game.instance.themes.Random();
            }
            Game.SetTheme(nextTheme);
        }

        // A retry of the same level keeps its layout; endless mode makes a new one on every build.
        if (level != currentLevel.index || Game.userData.endlessMode)
        {
            GenerateLevel(level);
        }

        // Set so the layout branches below run; cleared at the end.
        newLevel = true;
        fadingOut = false;
        closestRope = 0;
        camIsShaking = false;
        spillOrder = 0;
        paintTransformPool.Reset();

        player.cachedTransform.localScale = Vector3.one;

        for (int i = 0; i < spillTransformPool.Length; i++)
        {
            spillTransformPool[i].transfrom.position = new Vector3(0f, -10000f, 0f);
        }
        if (player.particleTrail)
        {
            player.particleTrail.gameObject.SetActive(false);
        }
        speed = defSpeed;
        doubleJumped = false;
        player.Prepare();
        active = false;

        // The start rope sits at the origin turned 45 degrees.
        var r = ropePool[0];

        r.SetLength(isShowingIntro ? 5000f : firstPathLenght);
        r.cachedTransform.localEulerAngles = new Vector3(0f, 45f, 0f);
        r.cachedTransform.position = new Vector3(0f, 0f, 0f);
        r.HideObstacles();
        r.score = 0;
        r.MakeMeshLong(true);
        foreach (var c in coinPool)
        {
            c.SetActive(false);
        }
        if (newLevel)
        {
            foreach (var rr in ropePool)
            {
                rr.HideTeleport();
                rr.SetActive(false);
            }
        }
        r.SetActive(true);
        Game.previousScore = Game.score;
        // In level mode the score counts the turns left; Turn lowers it and refuses to turn at 0.
        Game.score = !Game.userData.endlessMode ? level : 0;
        pathIndex = 0;
        // A level of n turns needs n + 1 ropes, but only as many as the pool holds are laid out
        // here; ConnectLast adds the rest.
        int ropes = level + 1;
        for (int i = 0; i < ropes; i++)
        {
            if (i < ropePool.Count)
            {
                var rope = ropePool[i].Object;
                rope.SetPaintedRopeScale(0f, false);
                rope.SetActive(true);
                rope.score = pathIndex;
                if (newLevel)
                {
                    rope.HideTeleport();
                    var item = currentLevel.paths[pathIndex];
                    float pathLenght = item.length;
                    // Rope 0 keeps the length set above, so chunk 0's length is not applied,
                    // though pathIndex still moves past it.
                    if (i > 0)
                    {
                        rope.SetLength(pathLenght);
                        // Obstacles go at fixed fractions of the rope: three at the quarter
                        // points, two at the thirds, one at the middle.
                        if (item.obstacleCount >= 3)
                        {
                            rope.PlaceObstacle(obstaclePool[item.obstacleIndex].Pick(), .25f);
                            rope.PlaceObstacle(obstaclePool[item.obstacleIndex].Pick(), .5f);
                            rope.PlaceObstacle(obstaclePool[item.obstacleIndex].Pick(), .75f);
                        }
                        else if (item.obstacleCount == 2)
                        {
                            rope.PlaceObstacle(obstaclePool[item.obstacleIndex].Pick(), .33f);
                            rope.PlaceObstacle(obstaclePool[item.obstacleIndex].Pick(), .66f);
                        }
                        else if (item.obstacleCount == 1)
                        {
                            rope.PlaceObstacle(obstaclePool[item.obstacleIndex].Pick(), .5f);
                        }
                    }
                    // Every rope but the level's last and the pool's last is joined to the next
                    // slot and given pillars.
                    if (i < ropes - 1 && i < ropePool.Count - 1)
                    {
                        var nextRope = ropePool.NextItem(i);
                        rope.Connect(nextRope);
                        rope.PlacePillars(pillarPool);
                    }
                    // The level's final rope gets the teleport whose arrival ends the level.
                    if (i == ropes - 1 && !Game.userData.endlessMode)
                    {
                        rope.PlaceTeleportIn(teleportPool.Pick());
                        rope.MakeMeshLong(false);
                    }
                    pathIndex++;
                }
                if (!isShowingTutorial && !isShowingIntro && i > 0)
                {
                    PlaceCoin(rope);
                }
                rope.tapped = false;

                // Arrows mark the out point of every rope except the last one of the level.
                if (i < level)
                {
                    var arrow = arrows[i];
                    var pos = rope.outPoint.position + Vector3.up * 0.001f;
                    arrow.eulerAngles = rope.cachedTransform.eulerAngles;
                    // The arrow is mirrored on z for ropes turned to the other side, detected by a
                    // yaw above 300 degrees.
                    arrow.localScale = new Vector3(1f, 1f, rope.cachedTransform.eulerAngles.y > 300 ? 1f : -1f);
                    arrow.position = pos;
                }
            }
        }
        // The player is placed at the in point and parented to the rope, then its local x is set
        // to 60% of the rope's length; with firstPathLenght 40 it starts at x 24.
        var ppos = r.inPoint.position;
        player.cachedTransform.position = ppos;
        player.cachedTransform.SetParent(r.cachedTransform);
        ppos = player.cachedTransform.localPosition;
        ppos.y = player.meshSize.y;
        ppos.x = r.length * .6f;
        player.cachedTransform.localPosition = ppos;
        camTransform.position = player.cachedTransform.position - (isShowingIntro ? introCamOffset : camOffset);

        SetGroundOffset();

        player.cachedTransform.localEulerAngles = Vector3.zero;
        ground.Prepare(player.cachedTransform);
        isJumping = false;
        active = true;
        damp = 0f;

        spills.Clear();
        // Spill starts one half-width of the player behind it, and the first spill covers the
        // player's full width with length 10.
        lastSpillXpos = ppos.x - player.meshSize.x;
        AddNewPaint(r, lastSpillXpos);
        AddSpill(r, player.meshSize.x * 2f, 0f, 10f);
        droppingCubes.Clear();

        howToPlayText.gameObject.SetActive(false);
        hintText.gameObject.SetActive(false);
        title.gameObject.SetActive(false);
        Debug.Log("BuildLevel Level Count : " + level);
        Debug.Log("BuildLevel Current Level Count : " + Game.userData.currentLevel);

        // The level counter is raised only when this build goes past the saved level.
        if(level > Game.userData.currentLevel){
            Game.IncrementLevel();
        }
        if (!Game.userData.endlessMode)
        {
            Game.userData.currentLevel = level;
        }

        Game.UI.playScreen.SetLevelText();
        Game.SaveGame();

        Game.sound.FadeLayerIn(1, 5f);
        if (player.particleTrail)
        {
            player.particleTrail.gameObject.SetActive(true);
        }

        newLevel = false;
        speed = defSpeed;
        // Bonus over defSpeed: +5% above level 5, +10% above 10, +20% above 20; with defSpeed 10,
        // level 12 gives 11.
        if (level > 20)
        {
            speed += defSpeed * 0.2f;
        }
        else if (level > 10)
        {
            speed += defSpeed * 0.1f;
        }
        else if (level > 5)
        {
            speed += defSpeed * 0.05f;
        }
        GC.Collect();
    }

    /// <summary>
    /// For normal play it hands off to BuildLevel and returns. The rest lays out the whole pool for
    /// intro and tutorial, with teleports, random lengths and rope scores counting up from score.
    /// </summary>
    public void Restart(int score = 0)
    {
        Game.instance.eventSystem.gameObject.SetActive(true);
        HideAll();
        killSplash.Reset();

        if (!isShowingIntro && !isShowingTutorial)
        {
            if (Game.userData.endlessMode)
            {
                 // Endless mode builds level ropePoolSize - 1, whose ropePoolSize ropes fill the
                 // whole pool.
                 BuildLevel(ropePoolSize - 1);
            }
            else
            {
                BuildLevel(Game.userData.currentLevel);
            }
            return;
        }

        lengthRange.min = defaultMinRopeLength;
        currentObstacleSpawnChance = obstacleSpawnChance;
        camIsShaking = false;
        spillOrder = 0;
        paintTransformPool.Reset();
        if (player.particleTrail)
        {
            player.particleTrail.gameObject.SetActive(false);
        }

        nextTeleportIn = teleportSpawnRate.Get();
        speed = defSpeed;
        doubleJumped = false;
        ropesSpawnedSinceLastTeleport = 0;
        SetRandomBackgroundColor();
        flag.Hide();
        flagPlaced = false;

        Game.score = score;
        player.Prepare();

        CancelInvoke("Restart");
        closestRope = 0;
        active = false;
        var r = ropePool[0];
        r.SetLength(isShowingIntro ? 5000f : firstPathLenght);
        r.cachedTransform.localEulerAngles = new Vector3(0f, 45f, 0f);
        r.cachedTransform.position = new Vector3(0f, 0f, 0f);
        r.HideObstacles();
        r.score = 0;
        r.SetActive(true);
        teleportInPlaced = false;
        int counter = 0;
        for (int i = 0; i < ropePool.Count; i++)
        {
            var rope = ropePool[i].Object;
            rope.SetActive(true);
            float length = lengthRange.Get();

            // In the tutorial, ropes 2 and 4 are 25 long.
            if (isShowingTutorial)
            {
                if (i == 4 || i == 2)
                {
                    length = 25f;
                }
            }
            // rope.score still holds the previous layout's value here, since it is reassigned
            // later in this iteration; ropes that scored above 6 get a 40% chance of a 3 to 5
            // length.
            if (rope.score > 6)
            {
                if (UnityEngine.Random.value < .4f)
                {
                    length = UnityEngine.Random.Range(3f, 5f);
                }
            }
            if (i > 0)
                rope.SetLength(length);
            rope.SetPaintedRopeScale(0f, false);
            if (!isShowingTutorial && !isShowingIntro)
            {
                if (i > 0)
                {
                    PlaceCoin(rope);
                }
            }
            // A rope gets an in-teleport or an out-teleport, never both.
            if (!PlaceTeleportIn(rope))
            {
                PlaceTeleportOut(rope);
            }
            // Post-increment: ropes are numbered from the score passed in, upward.
            rope.score = score++;
            var next = ropePool.NextItem(i);
            // The last pool rope stays unlinked here; ConnectLast links it once the front rope is
            // recycled behind it.
            if (i < ropePool.Count - 1)
            {
                rope.Connect(next);
            }
            rope.PlacePillars(pillarPool);
            ropesSpawnedSinceLastTeleport++;

            if (counter < arrows.Count)
            {
                var arrow = arrows[counter++];
                var pos = rope.outPoint.position + Vector3.up * 0.001f;
                arrow.eulerAngles = rope.cachedTransform.eulerAngles;
                arrow.localScale = new Vector3(1f, 1f, rope.cachedTransform.eulerAngles.y > 300 ? 1f : -1f);
                arrow.position = pos;
            }
        }
        var ppos = r.inPoint.position;
        player.cachedTransform.position = ppos;
        player.cachedTransform.SetParent(r.cachedTransform);
        ppos = player.cachedTransform.localPosition;
        ppos.y = player.meshSize.y;
        ppos.x = r.length * .6f;
        player.cachedTransform.localPosition = ppos;
        camTransform.position = player.cachedTransform.position - (isShowingIntro ? introCamOffset : camOffset);

        SetGroundOffset();

        player.cachedTransform.localEulerAngles = Vector3.zero;
        ground.Prepare(player.cachedTransform);

        isJumping = false;
        active = true;

        spills.Clear();
        // Unlike BuildLevel, spill here starts exactly at the player's x.
        lastSpillXpos = ppos.x;
        AddNewPaint(r, player.cachedTransform.localPosition.x);
        AddSpill(r, 0f, 0f, 0f);
        droppingCubes.Clear();

        howToPlayText.gameObject.SetActive(false);
        hintText.gameObject.SetActive(false);

        if (isShowingTutorial)
        {
            howToPlayText.gameObject.SetActive(true);
            var r0 = ropePool[0];
            r0.HideObstacles();

            howToPlayText.gameObject.SetActive(true);
            howToPlayText.SetParent(r0.cachedTransform);

            // Text is put a quarter of the way along rope 0 and 2 units up, then unparented so it
            // stays in place.
            Vector3 hpos = r0.cachedTransform.localPosition;
            hpos.y = 2f;
            hpos.x = r0.length * 0.25f;

            howToPlayText.localPosition = hpos;
            howToPlayText.rotation = r0.cachedTransform.rotation;
            howToPlayText.SetParent(null);
        }

        if (!isShowingIntro)
        {
            title.gameObject.SetActive(false);
            if (!isShowingTutorial)
            {
                Game.sound.FadeLayerIn(1, 5f);
            }
        }

        if (player.particleTrail)
        {
            player.particleTrail.gameObject.SetActive(true);
        }
        Game.sound.PauseSlide();
    }

    /// <summary>
    /// Starts a spill across the rope's width at its start edge, turned 90 degrees from the rope
    /// and as wide as the rope plus 0.1.
    /// </summary>
    void AddStartSpill(RopeBase rope)
    {
        if (spillOrder >= spillTransformPool.Length)
        {
            spillOrder = 0;
        }
        var t = spillTransformPool[spillOrder++];
        Spill spill = new Spill()
        {
            length = spillSettings.length.Get(),
            width = rope.meshSize.z + 0.1f,
            speed = spillSettings.speed.Get(),
            transform = t,
            curve = spillCurve
        };
        var pos = rope.cachedTransform.localPosition;
        pos.z += (rope.meshSize.z * .5f);
        pos.x -= 0.02f;
        t.transfrom.position = rope.cachedTransform.TransformPoint(pos); ;
        t.quad.localScale = new Vector3(spill.width, 0f, 1f);
        t.transfrom.eulerAngles = new Vector3(0f, rope.cachedTransform.eulerAngles.y + 90f, 0f);
        spills.Add(spill);
        t.circle.localScale = new Vector3(spill.width, 0f, 1f);
    }

    /// <summary>
    /// Starts a new paint strip on the rope. With no xPos it starts one half-width of the player
    /// behind the player; Update then stretches the strip from paintStartPoint to the player's
    /// front.
    /// </summary>
    void AddNewPaint(RopeBase rope, float xPos = float.PositiveInfinity)
    {
        currentPaint = paintTransformPool.Pick();
        var paintScale = currentPaint.localScale;
        paintScale.x = player.meshSize.x * 2f;
        currentPaint.localScale = paintScale;
        currentPaint.eulerAngles = rope.cachedTransform.eulerAngles;
        var pos = player.cachedTransform.localPosition;
        pos.x -= player.meshSize.x;
        // Positive infinity stands for an absent argument, so any finite xPos, including 0, is
        // used.
        if (xPos != float.PositiveInfinity)
        {
            pos.x = xPos;
        }
        pos.y = 0f;
        pos.z = 0;
        currentPaint.position = rope.cachedTransform.TransformPoint(pos);
        paintStartPoint = pos.x;
        currentPaintLocalX = pos.x;
    }

    /// <summary>
    /// Adds a spill on the rope's side edge at lastSpillXpos, then moves lastSpillXpos forward by
    /// its width. Zero width or length means a random value; negative width, which means the player
    /// is already past lastSpillXpos, adds nothing. Example: lastSpillXpos 3 and width 0.8 put this
    /// spill at 3 and the next at 3.8.
    /// </summary>
    void AddSpill(RopeBase rope, float width = 0f, float offset = 0f, float length = 0f)
    {
        if (width < 0)
        {
            return;
        }
        if (spillOrder >= spillTransformPool.Length)
        {
            spillOrder = 0;
        }
        var t = spillTransformPool[spillOrder++];
        // The flow multiplier is applied after the length is chosen, so a given length is
        // shortened the same way as a random one.
        float l = length == 0f ? spillSettings.length.Get() : length;
        Spill spill = new Spill()
        {
            length = l * paintFlowLenghtMultipiller,
            width = width == 0f ? spillSettings.width.Get() : width,
            speed = spillSettings.speed.Get(),
            transform = t,
            curve = spillCurve
        };
        var halfZ = rope.meshSize.z * 0.5f + 0.006f;
        // Ropes with yaw below 300 get the spill on the -z edge and others on +z; the quad's z
        // scale sign flips to match.
        var z = rope.cachedTransform.localEulerAngles.y < 300f ? -halfZ : halfZ;
        t.quad.localScale = new Vector3(spill.width, 0f, -Mathf.Sign(z));
        t.transfrom.position = rope.cachedTransform.TransformPoint(new Vector3(lastSpillXpos, 0.006f, z));
        t.transfrom.eulerAngles = rope.cachedTransform.eulerAngles;
        spills.Add(spill);
        lastSpillXpos += spill.width;
        t.circle.localScale = new Vector3(spill.width, 0f, -Mathf.Sign(z));
        // Capped at spillAmount, the same size as the transform array, so the oldest spill stops
        // animating before its transform is reused.
        if (spills.Count > spillAmount)
        {
            spills.RemoveAt(0);
        }
    }



    /// <summary>
    /// Starts a jump if none is running. Before leaving the rope it fills spill up to the player's
    /// front edge: player x 10, mesh half-width 0.5 and lastSpillXpos 8 give a 2.5 spill. A tap
    /// during a jump only queues a second jump for ProcessJumping.
    /// </summary>
    public void Jump()
    {
        if (!isJumping)
        {
            currentSpillForward = spillForwardPool.Pick();
            postJumping = true;
            postJumpTimer = 0f;
            jumpTimer = 0f;
            isJumping = true;
            Game.sound.Play(Game.sound.jump, 1f);
            Game.sound.PauseSlide();
            waitingForJumpAgain = false;
            float width = ((player.cachedTransform.localPosition.x + player.meshSize.x) - lastSpillXpos);
            var rope = GetClosestRope();
            AddSpill(rope, width, 0f, 0f);
            if (!doubleJumped)
            {
                jumpStartPoint = 0f;
            }
        }
        else
        {
            if (!isShowingTutorial && !isShowingIntro)
            {
                waitingForJumpAgain = true;
            }
            Debug.Log($"{player.cachedTransform.localPosition.y}");
        }
    }

    /// <summary>
    /// Chooses an obstacle count from the rope's length, not the chunk's obstacleCount, with a 75%
    /// roll per tier. A failed roll falls through to the next tier, so a 30 rope gets no obstacles
    /// only about 1.6% of the time (0.25 cubed).
    /// </summary>
    void SpawnObstacle(RopeBase rope, PathChunk path)
    {
        if (rope.length > 25f && UnityEngine.Random.value < .75f)
        {
            rope.PlaceObstacle(obstaclePool[path.obstacleIndex].Pick(), UnityEngine.Random.Range(.23f, .27f));
            rope.PlaceObstacle(obstaclePool[path.obstacleIndex].Pick(), UnityEngine.Random.Range(.48f, .52f));
            rope.PlaceObstacle(obstaclePool[path.obstacleIndex].Pick(), UnityEngine.Random.Range(.73f, .77f));
        }
        else if (rope.length > 20f && UnityEngine.Random.value < .75f)
        {
            rope.PlaceObstacle(obstaclePool[path.obstacleIndex].Pick(), UnityEngine.Random.Range(.3f, .35f));
            rope.PlaceObstacle(obstaclePool[path.obstacleIndex].Pick(), UnityEngine.Random.Range(.65f, .7f));
        }
        else if (rope.length > 18f && UnityEngine.Random.value < .75f)
        {
            rope.PlaceObstacle(obstaclePool[path.obstacleIndex].Pick(), UnityEngine.Random.Range(.45f, .55f));
        }
    }

    void SetRandomBackgroundColor()
    {
    }

    /// <summary>
    /// Recycles the front rope: gives it the chunk's length, joins it after the current last rope,
    /// fills it with obstacles and a coin, and moves it to the back of ropePool. Removing index 0
    /// shifts every index down by one, which is why Turn keeps closestRope unchanged when it
    /// recycles.
    /// </summary>
    void ConnectLast(bool increaseScore, PathChunk path)
    {
        float length = path.length;
        var r1 = ropePool[0];
        var r2 = ropePool.LastItem();
        r1.HideObstacles();
        r1.SetLength(length);
        r2.Connect(r1);
        r2.PlacePillars(pillarPool);
        SpawnObstacle(r1, path);
        if (!isShowingTutorial && !isShowingIntro)
        {
            PlaceCoin(r1);
        }
        ropePool.RemoveAt(0);
        ropePool.Add(r1);
        r1.SetPaintedRopeScale(0f, false);

        // pathIndex equals level + 1 at the level's last rope, which gets the teleport that ends
        // the level.
        if (pathIndex == currentLevel.index + 1 && !Game.userData.endlessMode)
        {
            r1.PlaceTeleportIn(teleportPool.Pick());
            r1.MakeMeshLong(false);
        }

        // The front arrow moves to the recycled rope's out point and to the back of the list,
        // matching ropePool.
        if (pathIndex < currentLevel.index + 1 || Game.userData.endlessMode)
        {
            var arrow = arrows[0];
            var pos = r1.outPoint.position + Vector3.up * 0.001f;
            arrow.eulerAngles = r1.cachedTransform.eulerAngles;
            arrow.localScale = new Vector3(1f, 1f, r1.cachedTransform.eulerAngles.y > 300 ? 1f : -1f);
            arrow.position = pos;
            arrows.RemoveAt(0);
            arrows.Add(arrow);
        }

        // Ropes past the level's final rope are hidden.
        if (pathIndex >= currentLevel.index + 2 && !Game.userData.endlessMode)
        {
            r1.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the player onto the next rope. A tap more than 2 units from the out point does not
    /// turn; it jumps if an obstacle is within 4. Otherwise the player drops if its offset is too
    /// large, or turns and the score changes. In level mode nothing happens once the score reaches
    /// 0.
    /// </summary>
    public void Turn()
    {
        if (!Game.userData.endlessMode)
        {
            if (Game.score == 0)
            {
                return;
            }
        }

        if (!active) return;
        if (Game.userData.endlessMode)
        {
            if (UnityEngine.Random.value < .5f)
            {
                if (pathIndex > 10)
                {
                    // Past the tenth path, half the turns in endless mode narrow ropeWidth by 0.1
                    // toward 1, starting from the 3 set in HideAll.
                    ropeWidth = Mathf.MoveTowards(ropeWidth, 1f, 0.1f);
                }
            }
        }

        Game.sound.Play(Game.sound.buttonTap, 1f);
        lastRope = GetClosestRope();
        if (distance > 2f && !isShowingTutorial)
        {
            if (lastRope.IsCloseToObstacle(player.cachedTransform.localPosition, 4f))
            {
                Jump();
            }
            return;
        }

        justRessurected = false;
        // With ropePoolSize 10, turns from index 5 on recycle instead of advancing the index.
        if (closestRope >= (int)(ropePoolSize * 0.5f))
        {
            // pathIndex moves forward on every recycle; the paths list holds 1000 entries, which
            // limits how many recycles a single level can have. Endless mode takes its chunks from
            // GetChunk and never reads the list.
            var chunk = Game.userData.endlessMode ? new PathChunk() : currentLevel.paths[pathIndex];
            pathIndex++;
            if (isShowingTutorial)
            {
                chunk = new PathChunk()
                {
                    length = lengthRange.Get(),
                    obstacleCount = UnityEngine.Random.Range(0, 4),
                    obstacleIndex = UnityEngine.Random.Range(0, obstaclePool.Length)
                };
            }
            ConnectLast(true, Game.userData.endlessMode ? GetChunk() : chunk);
            ropesSpawnedSinceLastTeleport++;
        }
        else
        {
            closestRope++;
        }

        var currentX = player.cachedTransform.localPosition.x;

        var rope = GetClosestRope();

        player.cachedTransform.SetParent(rope.cachedTransform);
        player.cachedTransform.localEulerAngles = Vector3.zero;
        player.OnTurn(rope.cachedTransform.eulerAngles);

        // Tolerance for how far before or past the out point a turn is accepted: rope width 1 and
        // player width 0.6 give 0.5.
        var allowedOffset = (rope.meshSize.z - player.meshSize.z) * 1.25f;
        Debug.Log($"{allowedOffset}");
        Debug.Log($"{distance}");
        if (!justRessurected && (distance > allowedOffset || distance < -allowedOffset)
            && ((Game.userData.completedTutorial && !Game.userData.endlessMode) || Game.userData.endlessMode))
        {
            // The failed turn's spill ends at the player's x plus the new rope's width, clamped to
            // the old rope.
            AddSpill(lastRope, Mathf.Clamp(currentX + rope.meshSize.z, 0f, lastRope.length) - lastSpillXpos);
            player.Drop();
            currentSpillForward.gameObject.SetActive(false);
        }
        else
        {
            // A good turn finishes the old rope's spill to its end and starts spill and paint on
            // the new rope from half a width before its in point.
            AddSpill(lastRope, lastRope.length - lastSpillXpos);
            lastSpillXpos = 0;
            AddSpill(rope);
            AddNewPaint(rope, -rope.meshSize.z * .5f);
            currentObstacleSpawnChance += 0.02f;


            if (Game.userData.endlessMode)
            {
                Game.score++;
            }
            else
            {
                Game.score--;
            }

            // Marks the whole rope the player just left as painted.
            lastRope.SetPaintedRopeScale(lastRope.length, true);
        }
    }

    /// <summary>
    /// Hides the forward spill, records the rope, starts half a second of camera shake and takes a
    /// screenshot half a second later.
    /// </summary>
    void Kill(bool explode)
    {
        currentSpillForward.gameObject.SetActive(false);
        lastRope = GetClosestRope();

        player.Kill(explode);
        camIsShaking = true;
        Invoke("TakeScreenshot", .5f);
    }
    private void TakeScreenshot()
    {
        Game.TakeScreenshot();
    }

    /// <summary>
    /// PickReadyOne may return nothing, in which case no coin is placed.
    /// </summary>
    void PlaceCoin(RopeBase rope)
    {
        if (UnityEngine.Random.value < coinDropChance)
        {
            var drop = coinPool.PickReadyOne();
            if (drop)
            {
                rope.PlaceCoin(drop);
            }
        }
    }

    /// <summary>
    /// After nextTeleportIn ropes since the last teleport, places an in-teleport on this rope and
    /// rolls the next gap.
    /// </summary>
    bool PlaceTeleportIn(RopeBase rope)
    {
        if (!teleportInPlaced)
        {
            if (ropesSpawnedSinceLastTeleport >= nextTeleportIn)
            {
                var tp = teleportPool.Pick();
                nextTeleportIn = teleportSpawnRate.Get();
                ropesSpawnedSinceLastTeleport = 0;
                rope.PlaceTeleportIn(tp);
                teleportInPlaced = true;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Works with Restart, which adds 1 to the counter after each rope: the rope right after an
    /// in-teleport sees 1 and is hidden, and the next sees 2 and gets the out-teleport. Update's
    /// teleport jump to closestRope + 2 relies on this gap.
    /// </summary>
    bool PlaceTeleportOut(RopeBase rope)
    {
        if (teleportInPlaced)
        {
            if (ropesSpawnedSinceLastTeleport == 2)
            {
                var tp = teleportPool.Pick();
                ropesSpawnedSinceLastTeleport = 0;
                teleportInPlaced = false;
                rope.SetLength(UnityEngine.Random.Range(10f, 15f));
                rope.PlaceTeleportOut(tp);

                return true;
            }
            else if (ropesSpawnedSinceLastTeleport == 1)
            {
                rope.SetActive(false);
                rope.SetLength(UnityEngine.Random.Range(10f, 15f));
            }
        }
        return false;
    }

    void PickCoin(Coin c)
    {
        coinSplash.Play(c.cachedTransform.position);
        c.Explode();
        Game.coins++;
    }

    /// <summary>
    /// Calls Turn, not Jump, when an obstacle is within 2; Turn jumps only while the player is more
    /// than 2 units from the out point.
    /// </summary>
    public void JumpIfNeeded()
    {
        var closeRope = ropePool[closestRope];
        if (closeRope.IsCloseToObstacle(player.cachedTransform.localPosition, 2f))
        {
            Turn();
        }
    }

    /// <summary>
    /// Called by name 0.15 s after a tutorial turn prompt; fills the rope's spill to 0.7 before its
    /// end.
    /// </summary>
    void AddSpillWithDelay()
    {
        if (delayedRope == null)
        {
            return;
        }
        AddSpill(delayedRope, delayedRope.length - lastSpillXpos - 0.7f);
    }

    /// <summary>
    /// Each frame: intro restart, damp, camera shake, coin and spill animation, falling cubes,
    /// then, while the player is alive and on a rope, pillars, paint, taps, tutorial prompts,
    /// turning, teleports, kills, camera and movement. The collision test for obstacles and coins
    /// runs last.
    /// </summary>
    void Update()
    {
        if (isShowingIntro)
        {
            if (player.cachedTransform.localPosition.x > 4000f)
            {
                Restart();
            }
        }

        // At a rate of 10 per second damp eases toward 0 while slowDown is set and toward 1
        // otherwise.
        damp = Mathf.Lerp(damp, slowDown ? 0 : 1, Time.deltaTime * 10f);
        if (camIsShaking)
        {
            // The shake timer does not advance while time is paused.
            if (Time.timeScale > 0)
            {
                camShakeTimer += Time.deltaTime;
                var camPos = player.cachedTransform.position - camOffset;
                if (camShakeTimer > 0.5f)
                {
                    camShakeTimer = 0f;
                    camIsShaking = false;
                }
                else
                {
                    camPos += Geometry.RandomVector3(0f, 0.25f);
                }
                camTransform.position = camPos;
            }
        }
        foreach (var c in coinPool)
        {
            // Only coins on screen are animated.
            if (c.coinMesh.isVisible)
            {
                c.Animate();
            }
        }

        var delta = Time.deltaTime;
        // Spill is a struct, so each updated copy must be written back into the list.
        for (int i = 0, c = spills.Count; i < c; i++)
        {
            spills[i] = spills[i].Update(delta);
        }

        for (int i = 0; i < droppingCubes.Count; i++)
        {
            var dc = droppingCubes[i];
            var pos = dc.position;
            // The lerp moves a cube down about deltaTime times this speed: at 60 fps and a score
            // above 5 that is 0.25 a frame.
            float cubeFallSpeed = Game.score > 5 ? 15 : 10;

            pos = Vector3.Lerp(pos, pos + Vector3.down, Time.deltaTime * cubeFallSpeed);

            dc.position = pos;
            if (pos.y < -50f)
            {
                droppingCubes.Remove(dc);
            }
        }
        // During the level-complete fade the player shrinks, and movement and collisions are
        // skipped.
        if (fadingOut)
        {
            player.cachedTransform.localScale = Vector3.Lerp(player.cachedTransform.localScale, Vector3.zero, Time.deltaTime * 10f);
            return;
        }

        if (!player.dead && !player.dropped)
        {
            var closestRope = ropePool[this.closestRope];
            var playerX = player.cachedTransform.localPosition.x;

            if (!isShowingIntro)
            {
                // Each rope cube the player has passed in rope-local x starts falling once, with a
                // pillar sound.
                for (int i = 0; i < closestRope.childCubes.Count; i++)
                {
                    var childCube = closestRope.childCubes[i];
                    if (closestRope.cachedTransform.InverseTransformPoint(childCube.position).x - playerX < 0f)
                    {
                        if (!droppingCubes.Contains(childCube))
                        {
                            droppingCubes.Add(childCube);
                            Game.sound.Play(Game.sound.pillars.Random(), 0.7f);
                        }
                    }
                }
            }
            distance = closestRope.outPoint.localPosition.x - playerX;

            if (!isJumping)
            {
                if (currentSpillForward.parent != closestRope.cachedTransform)
                {
                    currentSpillForward.SetParent(closestRope.cachedTransform);
                    closestRope.childSpills.Add(currentSpillForward);
                }
                var pos = player.cachedTransform.position;
                currentSpillForward.rotation = player.cachedTransform.rotation;
                currentSpillForward.localScale = new Vector3(closestRope.meshSize.z, 1f, closestRope.meshSize.z);

                // The paint strip runs from its start to the player's front edge: start 2, player
                // x 6 and half-width 0.5 give 4.5, limited to what is left of the rope.
                var paintScale = currentPaint.localScale;
                paintScale.z = closestRope.meshSize.z;
                paintScale.x = playerX + player.meshSize.x - paintStartPoint;
                paintScale.x = Mathf.Clamp(paintScale.x, 0f, closestRope.length - currentPaintLocalX);

                currentPaint.localScale = paintScale;

                // A new spill is added once the player's back edge passes lastSpillXpos, unless
                // the out point is within the largest spill width.
                if ((playerX - player.meshSize.x) > lastSpillXpos && distance > spillSettings.width.max)
                {
                    AddSpill(closestRope, 0f, 0f, 0f);
                }
            }

            bool tapped = false;
            // On devices only a first touch that begins below 0.75 times Screen.width in screen y
            // counts as a tap.
            tapped = Application.isEditor ? Input.GetMouseButtonDown(0) : Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && Input.GetTouch(0).position.y < Screen.width * .75f;

            if (tapped && !isShowingTutorial)
            {
                if (!isShowingTutorial && !isShowingIntro && active)
                {
                    // Tap-driven turns start at level 3; on levels 1 and 2 a tap here does
                    // nothing.
                    if (currentLevel.index > 2 && !justRessurected)
                    {
                        Turn();
                    }
                }
            }
            if (!active)
            {
                return;
            }

            // On level 2's second rope, the first time the player gets within 3.3 of the obstacle,
            // the player slows and TAP TO JUMP is shown; the slowDown guard keeps it to once.
            if (currentLevel.index == 2)
            {
                if (!isJumping && this.closestRope == 1)
                {
                    if (closestRope.IsCloseToObstacle(player.cachedTransform.localPosition, 3.3f) && !slowDown && !isJumping)
                    {
                        Game.instance.eventSystem.gameObject.SetActive(true);
                        slowDown = true;
                        Game.sound.PauseSlide();
                        Game.UI.tutorialScreen.SetMessage(Local.Localize("TAP TO JUMP"));
                        Game.UI.tutorialScreen.ShowWithAnimation();
                    }
                    if (closestRope.IsCloseToObstacle(player.cachedTransform.localPosition, tutorialObstacleDelay))
                    {
                        Game.UI.tutorialScreen.Tap(tutorialFingerTapSpeed);
                    }
                }
            }

            // On levels 1 and 2, near the out point of each prompted rope, the player slows, a
            // delayed spill is queued and TAP TO TURN is shown once per rope through its tapped
            // flag. The return skips movement for this frame.
            if (currentLevel.index == 1 || currentLevel.index == 2)
            {
                if (distance <= player.meshSize.z + 0.5f)
                {
                    if (!closestRope.tapped)
                    {
                        if (this.closestRope == 0 || (this.closestRope == 1 && currentLevel.index == 2))
                        {
                            Game.instance.eventSystem.gameObject.SetActive(true);
                            slowDown = true;
                            closestRope.tapped = true;
                            delayedRope = GetClosestRope();
                            Invoke("AddSpillWithDelay", 0.15f);
                            Game.UI.tutorialScreen.SetMessage(Local.Localize("TAP TO TURN"));
                            Game.UI.tutorialScreen.ShowWithAnimation();
                            Game.sound.PauseSlide();
                            return;
                        }
                    }
                }
            }
            // The player has reached the end of the rope once it is within half a rope width of
            // the out point.
            var halfZ = closestRope.meshSize.z * 0.5f;
            if (distance < halfZ)
            {
                // In intro and tutorial the player skips the hidden rope and lands two ropes
                // ahead, dropping both ropes' cubes and adding 2 to the score. Otherwise arriving
                // at an in-teleport completes the level.
                if (closestRope.hasInTeleport)
                {
                    if ((isShowingIntro || isShowingTutorial))
                    {
                        Game.sound.Play(Game.sound.teleport, 1f);
                        // Read before any recycling, because ConnectLast shifts the indices.
                        var r = ropePool[this.closestRope + 2];
                        player.BeforeTeleport();
                        player.cachedTransform.SetParent(r.cachedTransform);
                        player.cachedTransform.localPosition = new Vector3(0f, player.meshSize.y, 0f);
                        player.cachedTransform.localEulerAngles = Vector3.zero;

                        droppingCubes.AddRange(closestRope.childCubes);
                        droppingCubes.AddRange(ropePool[this.closestRope + 1].childCubes);

                        AddSpill(closestRope, closestRope.length - lastSpillXpos, 0f, 0f);
                        lastSpillXpos = 0f;
                        AddSpill(r);
                        AddNewPaint(r, 0f);
                        Game.score += 2;
                        player.AfterTeleport();

                        // Past half the pool, two recycles each remove the front rope, so
                        // closestRope already points at the rope the player teleported onto.
                        if (this.closestRope >= (int)(ropePoolSize * 0.5f))
                        {
                            float pathLenght = lengthRange.Get();
                            var nextChunk1 = new PathChunk()
                            {
                                length = pathLenght,
                                obstacleIndex = UnityEngine.Random.Range(0, obstaclePool.Length),
                                obstacleCount = GetObstacleCount(pathLenght, 10)
                            };

                            pathLenght = lengthRange.Get();
                            var nextChunk2 = new PathChunk()
                            {
                                length = pathLenght,
                                obstacleIndex = UnityEngine.Random.Range(0, obstaclePool.Length),
                                obstacleCount = GetObstacleCount(pathLenght, 10)
                            };
                            ConnectLast(true, nextChunk1);
                            ropesSpawnedSinceLastTeleport++;
                            ConnectLast(true, nextChunk2);
                            ropesSpawnedSinceLastTeleport++;
                        }
                        else
                        {
                            this.closestRope += 2;
                        }
                    }
                    else
                    {
                        Game.sound.Play(Game.sound.teleport, 1f);
                        newLevel = true;
                        confetti.transform.position = player.cachedTransform.position;
                        confetti.Play();
                        currentSpillForward.position = new Vector3(0, -1000);
                        Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Level_Completed_Event",
                            new Dictionary<string, string>
                            {
                                { "Level_"+ Game.userData.currentLevel,
                                  "Attempts_" + Game.userData.currentLevelAttempts
                                }
                            });
                        // Finishing level 2 marks the tutorial done, which enables drops and
                        // kills.
                        if (Game.userData.currentLevel == 2)
                        {

                            Game.userData.completedTutorial = true;
                            Game.SaveGame();
                        }
                        Game.UI.playScreen.scoreText.text = Local.Localize("LEVEL COMPLETED");
                        Game.userData.currentLevelAttempts = 0;
                        Game.sound.PauseSlide();
                        Game.UI.playScreen.circle.enabled = false;
                        Game.UI.playScreen.scoreText.fontSize = 15;
                        Game.UI.FadeOut(() =>
                        {
                            if(Game.userData.currentLevel > 2)
                            {
                                AdsService.SharedInstance().intercount++;
                                // intercount counts completions above level 2; an ad is shown when
                                // it reaches an even value, then it goes back to 0, so every
                                // second completion shows one.
                                if (AdsService.SharedInstance().intercount != 0 && AdsService.SharedInstance().intercount % 2 == 0)
                                {
                                    AdsService.SharedInstance().ShowInterstitialWithBackup("GameOver");
                                    AdsService.SharedInstance().intercount = 0;
                                 
                                }
                            }
                           
                            Game.UI.attemptsText.text = Local.Localize("TRIES") + '\n' + Game.userData.currentLevelAttempts.ToString();
                            Game.UI.playScreen.DisableMessageText();
                          
                            // The next level is built while the screen is faded, then left
                            // inactive until the tap-to-play button is used.
                            BuildLevel(Game.userData.currentLevel + 1);
                            active = false;
                            Game.UI.playScreen.ShowTapToPlayButton();
                        }, 0.4f, 1f);
                        // Makes Update shrink the player and skip the rest until the next build.
                        fadingOut = true;
                    }
                    return;
                }

                if (justRessurected)
                {
                    // After a resurrection the turn is scheduled by name 0.06 s later instead of
                    // waiting for a tap.
                    Invoke("Turn", 0.06f);
                    justRessurected = false;
                }
                if (autoTurn || isShowingTutorial || isShowingIntro)
                {
                    Turn();
                }
            }

            // More than 2.5 units past the out point counts as falling off, but only after the
            // tutorial or in endless mode.
            if (distance < -2.5f)
            {
                if ((Game.userData.completedTutorial && !Game.userData.endlessMode) || Game.userData.endlessMode)
                {
                    AddSpill(closestRope, Mathf.Clamp(player.cachedTransform.localPosition.x + player.meshSize.z, 0f, closestRope.length) - lastSpillXpos);
                    Kill(true);
                    Debug.Log("Distence kill Screen shot");
                }
            }


            var currentRope = ropePool[this.closestRope];
            // Rope side is read from yaw below 300 degrees, the same test AddSpill uses.
            bool turningLeft = currentRope.cachedTransform.localEulerAngles.y < 300f;
            float distanceToTurn = player.cachedTransform.localPosition.z;
            float allowedDistanceToTurn = currentRope.meshSize.z * .5f;
            if (turningLeft)
            {
                // Remap turns the sideways offset into 0.1 to 1. With half-width 0.5 on this side,
                // z 0.5 gives 0.1, z -0.5 gives 1 and z 0 gives 0.55; the other side mirrors this.
                paintFlowLenghtMultipiller = Helper.Remap(distanceToTurn, allowedDistanceToTurn, -allowedDistanceToTurn, 0.1f, 1f);
            }
            else
            {
                paintFlowLenghtMultipiller = Helper.Remap(distanceToTurn, -allowedDistanceToTurn, allowedDistanceToTurn, 0.1f, 1f);
            }
            paintFlowLenghtMultipiller = Mathf.Clamp(paintFlowLenghtMultipiller, 0.1f, 1f);
            var add = player.cachedTransform.position - (isShowingIntro ? introCamOffset : camOffset);
            // The camera follows in x and z at a lerp rate of 4 per second and keeps its own
            // height.
            add.y = camTransform.position.y;
            camTransform.position = Vector3.Lerp(camTransform.position, add, Time.deltaTime * 4f);
            var posz = player.cachedTransform.localPosition;
            // Speed 10 with full damp moves about 0.167 units a frame at 60 fps.
            posz.x += Time.deltaTime * speed * damp;
            posz.y = player.meshSize.y;
            posz = ProcessJumping(posz);
            player.cachedTransform.localPosition = posz;
        }

        // Only the first obstacle or coin hit in a frame is handled, because of the breaks below.
        if (!player.dead && !isShowingTutorial && !isShowingIntro)
        {
            var overlapCount = Physics.OverlapSphereNonAlloc(player.cachedTransform.position, 0.25f, colliderCache, obstacleMask);
            for (int i = 0; i < overlapCount; i++)
            {
                var overlap = colliderCache[i];
                var go = overlap.gameObject;
                if (go.layer == obstacleLayer)
                {
                    if ((Game.userData.completedTutorial && !Game.userData.endlessMode) || Game.userData.endlessMode)
                    {
                        turnSplash.Play(player.cachedTransform.position);
                        Kill(true);
                        Debug.Log("HIT kill Screen shot");
                    }
                    break;
                }
                else if (go.layer == coinLayer)
                {
                    PickCoin(go.GetComponent<Coin>());
                    break;
                }
            }
        }
    }

    void SetJustressurectedToFalse()
    {
        justRessurected = false;
    }

    void SetGroundOffset()
    {
    }

    /// <summary>
    /// Sets the jump height on pos and runs the landing squash. Height is jumpStartPoint plus
    /// jumpCurve(jumpTimer) above resting height while jumpTimer ≤ 1. On landing, paint restarts at
    /// the player's back edge, a reversed spill-forward mark is left behind, and a queued second
    /// jump fires if lastRope still has an obstacle within 4.
    /// </summary>
    Vector3 ProcessJumping(Vector3 pos)
    {
        if (isJumping)
        {
            if (jumpTimer <= 1f)
            {
                pos.y = jumpStartPoint + jumpCurve.Evaluate(jumpTimer) + player.meshSize.y;
                jumpTimer += Time.deltaTime * jumpSpeed;
            }
            else
            {
                // Spill is not filled across the jump: the chain starts again at the landing
                // point.
                lastSpillXpos = player.cachedTransform.localPosition.x - player.meshSize.x;
                var closestRope = GetClosestRope();
                AddNewPaint(GetClosestRope());
                var forward = spillForwardPool.Pick();
                forward.SetParent(closestRope.cachedTransform);
                forward.localScale = new Vector3(closestRope.meshSize.z, 1, closestRope.meshSize.z);
                // The mark is put 0.2 × ropeWidth behind the landing point, then unparented so it
                // stays when the rope is recycled.
                forward.localPosition = new Vector3(lastSpillXpos - 0.2f * ropeWidth, 0f, 0f);
                forward.localEulerAngles = new Vector3(0f, 180f, 0f);
                forward.SetParent(null);
                turnSplash.Play(player.cachedTransform.position);
                isJumping = false;
                Game.sound.PlaySlide();
                doubleJumped = false;
                if (waitingForJumpAgain)
                {
                    if (lastRope.IsCloseToObstacle(player.cachedTransform.localPosition, 4f))
                    {
                        Jump();
                    }
                }
            }
        }
        if (postJumping)
        {
            if (postJumpTimer <= jumpCurveLastKey)
            {
                float scale = jumpScaleCurve.Evaluate(postJumpTimer);
                Vector3 s = player.cachedTransform.localScale;
                // The curve value squashes height and widens x and z by the same amount: 0.2 gives
                // scale (1.2, 0.8, 1.2) on meshContainer.
                s.y = 1f - scale;
                s.z = 1f + scale;
                s.x = 1f + scale;
                player.meshContainer.localScale = s;

                postJumpTimer += Time.deltaTime * jumpSpeed;
            }
            else
            {
                postJumping = false;
            }
        }
        return pos;
    }

    void PlaceFlag(RopeBase rope, int score)
    {
    }

    /// <summary>
    /// A record of 0 is ignored.
    /// </summary>
    public void OnNewRecord(int record)
    {
        if (record == 0)
        {
            return;
        }
        Game.ScoreNewRecord(record);
        PlaceFlag(lastRope, record);
    }

    /// <summary>
    /// Repeats the steps of the level-complete fade callback in Update: ad counter, attempts text,
    /// next level build, and waiting for the tap-to-play button.
    /// </summary>
    void StartNextLevel()
    {
        if (Game.userData.currentLevel > 2)
        {
            AdsService.SharedInstance().intercount++;
            if (AdsService.SharedInstance().intercount != 0 && AdsService.SharedInstance().intercount % 2 == 0)
            {
                AdsService.SharedInstance().ShowInterstitialWithBackup("GameOver");
                AdsService.SharedInstance().intercount = 0;
            }

        }
        
        Game.UI.attemptsText.text = Local.Localize("TRIES") + '\n' + Game.userData.currentLevelAttempts.ToString();
        Game.UI.playScreen.DisableMessageText();
       
        BuildLevel(Game.userData.currentLevel + 1);
        active = false;
        Game.UI.playScreen.ShowTapToPlayButton();
    }

    /// <summary>
    /// Expects the spill prefab to have at least two children: the quad at index 0 and the circle
    /// at index 1.
    /// </summary>
    public class SpillTransform
    {
        public Transform transfrom;
        public Transform quad;
        public Transform circle;

        public SpillTransform(Transform t)
        {
            transfrom = t;
            quad = t.GetChild(0);
            circle = t.GetChild(1);
        }
    }

    /// <summary>
    /// Grows quad y scale from 0 to length along the curve over 1 / speed seconds and keeps the
    /// circle at the tip. The circle's y scale grows with length up to 1 and then stays at width:
    /// width 0.8 at length 0.5 gives 0.4. Being a struct, the advanced timer exists only in the
    /// returned copy.
    /// </summary>
    public struct Spill
    {
        public float length;
        public float speed;
        public float width;
        public SpillTransform transform;
        public AnimationCurve curve;
        private float timer;
        public Spill Update(float delta)
        {
            if (timer < 1)
            {
                float l = Mathf.Lerp(0, length, curve.Evaluate(timer));
                var qs = transform.quad.localScale;
                qs.y = l;
                var cp = transform.circle.localPosition;
                cp.y = -qs.y;
                if (qs.y <= 1f)
                {
                    var ss = transform.circle.localScale;
                    ss.y = Helper.Remap(qs.y, 0f, 1f, 0f, this.width);
                    transform.circle.localScale = ss;
                }
                transform.circle.localPosition = cp;
                transform.quad.localScale = qs;

                timer += delta * speed;
            }

            return this;
        }
    }
}
