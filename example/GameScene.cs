/*
 * The host's part: the game's prefabs and scene built in code with their serialized values, as the
 * editor would hold them. Art is left out; each prefab carries only the objects the scripts touch.
 */
using System.Collections.Generic;
using KWCore.UI;
using KWGameplay;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the whole game in one pass through Host. Static helpers create each GameObject, attach
/// components and fill their private serialized fields by name. Every field string below must
/// therefore match a field on the component it is paired with.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Z of the ramp. The ramp transforms, the spline's first control point and the player's start
    /// (150 units before it) are all placed from this value.
    /// </summary>
    public const float RAMP_Z = 0f;

    public static void Build()
    {
        // BuildAll is passed as a delegate, so the building itself runs when Host.BuildScene
        // invokes it.
        Host.BuildScene(BuildAll);
    }

    private static void BuildAll()
    {
        // Each trick gets a distance, a coin reward and a rarity flag. Its name is also its
        // animation name, and these names match the bmx_trick_01 to bmx_trick_03 clips given to
        // the rider's animator in BuildPlayer.
        var tricks = new List<TrickInventoryItem>
        {
            Trick("bmx_trick_01", -1f, 0, false),
            Trick("bmx_trick_02", 100f, 100, false),
            Trick("bmx_trick_03", 250f, 250, true)
        };

        // Screens and popups come first. They are prefabs registered as resources by path rather
        // than objects wired into the managers below.
        BuildScreens();
        BuildPopups();

        GameObject canvas = Make("Canvas");
        canvas.AddComponent<Canvas>();
        // m_canvas takes the Canvas added on the line before, so that line must stay ahead of this
        // one.
        Add<GameManager>(Make("GameManager"), "m_canvas", canvas.GetComponent<Canvas>());
        Make("ScreenManager").AddComponent<ScreenManager>();

        BasicGameSettings settings = Make("BasicGameSettings").AddComponent<BasicGameSettings>();
        settings.m_offlineEarningsStart = 1;
        settings.m_offlineEarningsMultiplier = 2;
        // Both limits are written as minutes times 60000: 5 * 60000 = 300000 and 120 * 60000 =
        // 7200000.
        settings.m_minTimeAway = 5 * 60000;
        settings.m_maxTimeAway = 120 * 60000;

        Make("UpgradeManager").AddComponent<UpgradeManager>();
        Make("SimpleBank").AddComponent<SimpleBank>();
        // TrickManager receives the three tricks built at the top of this method, in that order.
        Add<TrickManager>(Make("TrickManager"), "m_tricks", tricks);

        // Both ramp transforms sit on the ramp's Z. RampLocation is 5 units higher, at the same
        // point as the spline's first control point.
        Transform rampTransform = Make("RampTransform", null, new Vector3(0f, 0f, RAMP_Z)).transform;
        Transform rampLocation = Make("RampLocation", null, new Vector3(0f, 5f, RAMP_Z)).transform;
        // Four control points make one cubic curve ((4 - 1) / 3 = 1). It starts at RampLocation,
        // rises to a height of 60 and ends at Z 300. The Spline object is at the origin with no
        // parent, so these local points are also world points.
        Spline spline = Add<Spline>(Make("Spline"), "m_points", new Vector3[]
        {
            new Vector3(0f, 5f, RAMP_Z),
            new Vector3(0f, 60f, 80f),
            new Vector3(0f, 60f, 250f),
            new Vector3(0f, 0f, 300f)
        });

        // BuildPlayer stores the spline in the player's m_spline, so the spline must exist before
        // this call.
        PlayerCharacter player = BuildPlayer(spline);

        // DistanceManager gets the player plus two prefabs, the best-distance line and the
        // distance marker, each built by its own helper.
        Add<DistanceManager>(Make("DistanceManager"),
            "m_player", player,
            "m_bestDistanceWorldMarker", BuildBestDistanceLine(),
            "m_marker", BuildDistanceMarker());

        // Normal and rare chests are separate prefabs from the same helper and differ only in name
        // and ChestType. They drop from a height of 20, 10 ahead in Z, over 1 second along a
        // linear curve.
        Add<ChestManager>(Make("ChestManager"),
            "m_normalChest", BuildChest("ChestNormal", Chest.ChestType.NORMAL),
            "m_rareChest", BuildChest("ChestRare", Chest.ChestType.RARE),
            "m_chestClampX", 0f,
            "m_chestSpawnY", 20f,
            "m_chestOffsetZ", 10f,
            "m_chestDropDownTime", 1f,
            "m_dropCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));

        // Eight chunks are named Environment_01 to Environment_08. The name pads with a single 0,
        // so this pattern holds for at most nine chunks.
        var chunks = new EnvironmentChunk[8];
        for (int i = 0; i < chunks.Length; i++)
        {
            chunks[i] = BuildChunk("Environment_0" + (i + 1));
        }
        // The two pre-ramp chunks are built and registered only for their names. ChunkManager
        // refers to them through the strings in m_startDesertChunks, which must match these names.
        BuildChunk("PreRamp_01");
        BuildChunk("PreRamp_02");
        // Chunk size 50, start position 0 and 6 chunks at start, drawn from the eight environment
        // chunks above.
        Add<ChunkManager>(Make("ChunkManager"),
            "m_chunkSize", 50,
            "m_startPos", 0,
            "m_numStartChunks", 6,
            "m_chunks", chunks,
            "m_startDesertChunks", new string[] { "PreRamp_01", "PreRamp_02" });

        // One booster prefab and three ramp prefabs, Ramp0 to Ramp2, listed in tier order.
        Add<PreRampGenerationManager>(Make("PreRampGenerationManager"),
            "m_rampTransform", rampTransform,
            "m_boosterPrefabs", BuildBooster(),
            "m_rampPrefabs", new List<GameObject> { BuildRamp(0), BuildRamp(1), BuildRamp(2) });

        // SplineManager uses the same spline and RampLocation as the player, and gets the trick
        // ring and coin prefabs to place along it.
        Add<SplineManager>(Make("SplineManager"),
            "m_spline", spline,
            "m_rampLocation", rampLocation,
            "m_trickRingPrefab", BuildTrickRing(),
            "m_coinPrefab", BuildCoin());

        // The camera gets three positions, two Euler rotations and several lerp amounts. Each of
        // its curves is linear from (0, 0) to (1, 1).
        Add<CameraTracker>(Make("Camera"),
            "m_startPos", new Vector3(0f, 8f, 0f),
            "m_playPos", new Vector3(0f, 6f, 0f),
            "m_inAirPos", new Vector3(0f, 12f, 0f),
            "m_panCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f),
            "m_lerpDecayCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f),
            "m_toAirPanCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f),
            "m_maxLerp", 0.5f,
            "m_chaseLerp", 0.2f,
            "m_lerpToAdd", 0.5f,
            "m_airLerp", 0.3f,
            "m_startRotation", new Vector3(15f, 0f, 0f),
            "m_airRotation", new Vector3(30f, 0f, 0f));
    }

    /// <summary>
    /// Builds the rider: a root with a rigidbody, nested bike and character objects, and separate
    /// prefabs for the floor, ragdoll and impact effect. All of these are handed to PlayerCharacter
    /// as fields.
    /// </summary>
    private static PlayerCharacter BuildPlayer(Spline spline)
    {
        // With RAMP_Z at 0 the rider starts at Z -150. The 180 degree turn about Y points its
        // forward axis along -Z.
        GameObject player = Make("Player", null, new Vector3(0f, 0f, RAMP_Z - 150f));
        player.tag = "Player";
        player.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        // The rigidbody's gravity is switched off through its serialized field name.
        Add<Rigidbody>(player, "m_UseGravity", false);
        // The hierarchy is Player > BMXPlayer > BikeContainer and Character. Both Player and
        // BikeContainer carry the Player tag.
        GameObject bmx = Make("BMXPlayer", player.transform);
        GameObject bike = Make("BikeContainer", bmx.transform);
        bike.tag = "Player";
        BoxCollider bikeCollider = bike.AddComponent<BoxCollider>();
        // A box 1 high with its center lifted by 0.5 puts the box's bottom at the bike's origin.
        bikeCollider.size = new Vector3(1f, 1f, 2f);
        bikeCollider.center = new Vector3(0f, 0.5f, 0f);
        GameObject character = Make("Character", bmx.transform);
        // The animator runs on normal time and holds the idle, pedal, air and three trick clips,
        // each one second long.
        Animator animator = AddAnimator(character, false,
            Clip("bmx_idle", 1f), Clip("bmx_pedal", 1f), Clip("bmx_air", 1f),
            Clip("bmx_trick_01", 1f), Clip("bmx_trick_02", 1f), Clip("bmx_trick_03", 1f));
        GameObject lineMarker = Make("LineMarker", player.transform);
        TrailRenderer trail = Make("WheelMarks", player.transform).AddComponent<TrailRenderer>();

        // The floor prefab is a 200 by 200 box, 1 thick. Its center at -0.5 puts its top face at y
        // 0.
        GameObject floor = Prefab("PlayerFloor");
        floor.tag = "Floor";
        floor.AddComponent<PlayerFloor>();
        BoxCollider floorCollider = floor.AddComponent<BoxCollider>();
        floorCollider.size = new Vector3(200f, 1f, 200f);
        floorCollider.center = new Vector3(0f, -0.5f, 0f);

        // The ragdoll prefab holds two rigidbody boxes, Bike and Body, with RoundCleaner on the
        // root.
        GameObject ragdoll = Prefab("Ragdoll");
        ragdoll.AddComponent<RoundCleaner>();
        RagdollPart(ragdoll, "Bike", new Vector3(0f, 0.5f, -0.5f));
        GameObject body = RagdollPart(ragdoll, "Body", new Vector3(0f, 1f, 0.5f));
        // PlayerRagdoll and its trail go on the Body part, not on the ragdoll root.
        Add<PlayerRagdoll>(body, "m_trail", body.AddComponent<TrailRenderer>());

        GameObject impact = Prefab("ImpactParticle");
        impact.AddComponent<ParticleSystem>();
        impact.AddComponent<RoundCleaner>();

        // Four AudioSources are added to the player object, one for each audio field. The
        // jump-quality multipliers are 1.5, 1.2 and 1.
        return Add<PlayerCharacter>(player,
            "m_animator", animator,
            "m_perfectMultipler", 1.5f,
            "m_goodMultipler", 1.2f,
            "m_okayMultipler", 1f,
            "m_perfectJumpPitches", new float[] { 1f, 1.1f, 1.2f },
            "m_playerFloor", floor,
            "m_leftFootstepAudioSource", player.AddComponent<AudioSource>(),
            "m_rightFootstepAudioSource", player.AddComponent<AudioSource>(),
            "m_thrustSFX", player.AddComponent<AudioSource>(),
            "m_perfectJumpSFX", player.AddComponent<AudioSource>(),
            "m_bikeContainer", bike,
            "m_lineMarker", lineMarker,
            "m_bmxWheelMarks", trail,
            "m_ragdollPlayerPrefab", ragdoll,
            "m_bmxPlayer", bmx,
            "m_impactParticle", impact,
            "m_spline", spline,
            "m_curve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
    }

    /// <summary>
    /// Adds one child under the ragdoll root, at the given local position, with a rigidbody and a
    /// box collider 0.5 a side.
    /// </summary>
    private static GameObject RagdollPart(GameObject ragdoll, string name, Vector3 position)
    {
        GameObject part = Make(name, ragdoll.transform, position);
        part.AddComponent<Rigidbody>();
        part.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        return part;
    }

    private static GameObject BuildBooster()
    {
        GameObject booster = Prefab("Booster");
        // m_perfect and m_good are empty child transforms of the booster, both at its origin.
        Add<BoostLine>(booster,
            "m_maxSlowdown", 0.2f,
            "m_startOvershootDistance", 10f,
            "m_slowdownCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f),
            "m_perfect", Make("Perfect", booster.transform).transform,
            "m_good", Make("Good", booster.transform).transform);
        return booster;
    }

    /// <summary>
    /// tier only picks the prefab name, Ramp0 to Ramp2; every tier gets the same collider.
    /// </summary>
    private static GameObject BuildRamp(int tier)
    {
        GameObject ramp = Prefab("Ramp" + tier);
        GameObject shape = Make("RampShape", ramp.transform);
        // The Ramp tag is on the RampShape child, not on the prefab root. Program's show command
        // finds ramps by this tag and prints the parent's name.
        shape.tag = "Ramp";
        BoxCollider collider = shape.AddComponent<BoxCollider>();
        collider.size = new Vector3(4f, 1f, 2f);
        // A size of (4, 1, 2) centred at (0, 0.5, 1.5) spans Y 0 to 1 and Z 0.5 to 2.5 in the
        // shape's space.
        collider.center = new Vector3(0f, 0.5f, 1.5f);
        return ramp;
    }

    private static GameObject BuildTrickRing()
    {
        GameObject ring = Prefab("TrickRing");
        ring.tag = "TrickRing";
        // The ring's 6 by 6 by 4 box collider is not a trigger, unlike the coin's.
        ring.AddComponent<BoxCollider>().size = new Vector3(6f, 6f, 4f);
        GameObject icon = Make("IconHolder", ring.transform);
        Add<TrickRing>(ring,
            "m_particle", Add<ParticleSystem>(ring, "m_Duration", 1f, "m_StartLifetime", 0.5f),
            "m_spriteRenderer", icon.AddComponent<SpriteRenderer>(),
            "m_animator", AddAnimator(ring, false, Clip("bmx_trick_ring_hit", 0.5f)),
            "m_meshRenderer", ring.AddComponent<MeshRenderer>(),
            "m_iconHolder", icon);
        return ring;
    }

    private static GameObject BuildCoin()
    {
        GameObject coin = Prefab("Coin");
        coin.AddComponent<Coin>();
        BoxCollider collider = coin.AddComponent<BoxCollider>();
        collider.size = new Vector3(3f, 3f, 3f);
        // The coin's collider is 3 units a side and works as a trigger.
        collider.isTrigger = true;
        return coin;
    }

    /// <summary>
    /// Each call also makes its own TrickCoin prefab, so two exist after both chests are built.
    /// </summary>
    private static Chest BuildChest(string name, Chest.ChestType type)
    {
        GameObject chest = Prefab(name);
        chest.tag = "Chest";
        GameObject coinBase = Prefab("TrickCoin");
        Make("Icon", coinBase.transform).AddComponent<SpriteRenderer>();
        // Chest_Open fires AnimEventGlowVFX halfway through its one second. LandVFX and GlowVFX
        // both start inactive.
        return Add<Chest>(chest,
            "m_anim", Animated<DradaVia.UI.UIAnimator>(chest, false, Clip("Chest_Land", 0.5f), Clip("Chest_Open", 1f, "AnimEventGlowVFX", 0.5f)),
            "m_chestType", type,
            "m_headParent", Make("HeadParent", chest.transform).transform,
            "m_trickCoinBase", coinBase,
            "m_landVFX", Inactive(Make("LandVFX", chest.transform)),
            "m_glowVFX", Inactive(Make("GlowVFX", chest.transform)));
    }

    private static DistanceMarker BuildDistanceMarker()
    {
        GameObject marker = Prefab("DistanceMarker");
        GameObject visuals = Make("Visuals", marker.transform);
        // The distance text sits under the Visuals child rather than on the marker root. The
        // offset is zero and m_yMax is 3.
        return Add<DistanceMarker>(marker,
            "m_distanceText", Make("DistanceText", visuals.transform).AddComponent<TextMeshProUGUI>(),
            "m_offset", Vector3.zero,
            "m_visuals", visuals,
            "m_yMax", 3f);
    }

    private static GameObject BuildBestDistanceLine()
    {
        GameObject line = Prefab("BestDistanceLine");
        GameObject vfx = Make("VFX", line.transform);
        // Each list field gets a single entry: one line sprite and one Text reading BEST.
        Add<BestDistanceLine>(line,
            "m_visuals", new List<SpriteRenderer> { Make("Line", line.transform).AddComponent<SpriteRenderer>() },
            "m_texts", new List<Text> { Label(line.transform, "BestText", "BEST") },
            "m_vfx", vfx);
        return line;
    }

    /// <summary>
    /// Each chunk stores its own name in m_name and is registered with Host under that same name,
    /// which is what ChunkManager's name strings point to.
    /// </summary>
    private static EnvironmentChunk BuildChunk(string sceneName)
    {
        GameObject chunk = Prefab(sceneName);
        EnvironmentChunk environmentChunk = chunk.AddComponent<EnvironmentChunk>();
        environmentChunk.m_name = sceneName;
        Host.RegisterScene(sceneName, chunk);
        return environmentChunk;
    }

    /// <summary>
    /// The start, game and game-over screens get their parts. The level complete and level select
    /// screens carry only their screen component and ID.
    /// </summary>
    private static void BuildScreens()
    {
        GameObject start = ScreenPrefab("StartScreen", GameScreenManager.ScreenID.START_SCREEN, typeof(StartScreen));
        // The bank label starts empty and has m_decreaseOverTime switched on.
        Add<BankDisplay>(start, "m_bankText", Label(start.transform, "Bank"), "m_decreaseOverTime", true);
        Add<DistanceDisplay>(start, "m_distanceText", Label(start.transform, "BestDistance"));
        // One cell per UpgradeType. The speed and ramp cells use subclasses; the offline cell uses
        // the base UpgradeUICell.
        Add<UpgradeUI>(start, "m_cells", new List<UpgradeUICell>
        {
            Cell(start, "SpeedCell", typeof(UpgradeUICellSpeed), UpgradeManager.UpgradeType.SPEED),
            Cell(start, "RampCell", typeof(UpgradeUICellRamp), UpgradeManager.UpgradeType.RAMP),
            Cell(start, "OfflineCell", typeof(UpgradeUICell), UpgradeManager.UpgradeType.OFFLINE)
        });

        GameObject game = ScreenPrefab("GameScreen", GameScreenManager.ScreenID.GAMEPLAY_SCREEN, typeof(GameScreen));
        // TrickCounter starts inactive. Its animator is on this object, and both amount texts are
        // its children.
        GameObject counter = Inactive(Make("TrickCounter", game.transform));
        // Add reuses the GameScreen that ScreenPrefab already added, so these fields land on the
        // same component that holds m_screenID.
        Add<GameScreen>(game,
            "m_ftue", Inactive(Make("FTUEOverlay", game.transform)),
            "m_trickCounter", counter,
            "m_trickAmounts", new TextMeshProUGUI[] { Make("TrickAmount", counter.transform).AddComponent<TextMeshProUGUI>() },
            "m_trickCoinAmounts", new TextMeshProUGUI[] { Make("TrickCoins", counter.transform).AddComponent<TextMeshProUGUI>() },
            "m_trickAnimator", AddAnimator(counter, false, Clip("Trickmultiplier", 1f)));
        GameObject feedback = Make("Feedback", game.transform);
        // The Feedback object holds three 0.5 second feedback clips and a 1 second idle clip on
        // normal time.
        Add<FeedbackManager>(feedback, "m_anim", Animated<UIAnimator>(feedback, false,
            Clip("FeedbackOK", 0.5f), Clip("FeedbackGood", 0.5f), Clip("FeedbackPerfect", 0.5f), Clip("FeedbackIdle", 1f)));
        GameObject newBest = Make("NewBest", game.transform);
        Add<NewBest>(newBest, "m_anim", Animated<UIAnimator>(newBest, false, Clip("NewBestIn", 1f), Clip("NewBestOut", 0.5f)));

        GameObject over = ScreenPrefab("GameOverScreen", GameScreenManager.ScreenID.GAME_OVER_SCREEN, typeof(GameOverScreen));
        // As with GameScreen, Add finds the GameOverScreen that ScreenPrefab put there and sets
        // m_earnings on it.
        Add<GameOverScreen>(over, "m_earnings", Label(over.transform, "Earnings"));
        ScreenPrefab("LevelCompleteScreen", GameScreenManager.ScreenID.LEVEL_COMPLETE_SCREEN, typeof(LevelCompleteScreen));
        ScreenPrefab("LevelSelectScreen", GameScreenManager.ScreenID.LEVEL_SELECT_SCREEN, typeof(LevelSelectScreen));
    }

    private static GameObject ScreenPrefab(string name, GameScreenManager.ScreenID id, System.Type type)
    {
        GameObject screen = Prefab(name);
        // The path is "Prefabs/Screens/" plus the name, the same path GameScreenManager.LoadScreen
        // builds from GetPrefabName. Each name here must match that switch.
        Host.RegisterResource("Prefabs/Screens/" + name, screen);
        // Reusing an existing component of the type keeps a later Add of the same type on one
        // instance.
        Component component = screen.GetComponent(type) ?? screen.AddComponent(type);
        Host.SetField(component, "m_screenID", id);
        return screen;
    }

    private static UpgradeUICell Cell(GameObject screen, string name, System.Type type, UpgradeManager.UpgradeType upgrade)
    {
        // Each cell gets Button, FirstUpgradeHint ("Upgrade me!"), Cost, Level and VideoIcon
        // children, all wired into the component below.
        GameObject cell = Make(name, screen.transform);
        GameObject button = Make("Button", cell.transform);
        GameObject hint = Label(cell.transform, "FirstUpgradeHint", "Upgrade me!").gameObject;
        Component component = cell.AddComponent(type);
        Host.SetField(component, "m_upgradeType", upgrade);
        Host.SetField(component, "m_button", button.AddComponent<Button>());
        Host.SetField(component, "m_costText", Label(cell.transform, "Cost"));
        Host.SetField(component, "m_level", Label(cell.transform, "Level"));
        Host.SetField(component, "m_videoIcon", Make("VideoIcon", cell.transform));
        Host.SetField(component, "m_ftueObject", hint);
        // The cast needs type to be UpgradeUICell or derive from it; any other type throws
        // InvalidCastException here.
        return (UpgradeUICell)component;
    }

    private static void BuildPopups()
    {
        // The FTUE animator runs on unscaled time. Both of its clips fire
        // AnimEventShowContinueButton at 0.5 seconds, and the continue button starts inactive.
        GameObject ftue = Popup("Prefabs/PopUps/FTUE", "FTUE");
        GameObject continueButton = Inactive(Make("ContinueButton", ftue.transform));
        Label(continueButton.transform, "ContinueText", "Continue");
        Add<FTUE>(ftue,
            "m_uiAnimator", Animated<UIAnimator>(ftue, true,
                Clip("FTUE01", 1f, "AnimEventShowContinueButton", 0.5f),
                Clip("FTUE03", 1f, "AnimEventShowContinueButton", 0.5f)),
            "m_continueButton", continueButton);

        GameObject results = Popup("Prefabs/Popups/PopupResults", "PopupResults");
        GameObject coinObject = Make("TrickModel", results.transform);
        Make("TrickIcon", coinObject.transform).AddComponent<SpriteRenderer>();
        // The results popup gets its own fields first, then the fields Earnings sets on every
        // earnings popup.
        Earnings<PopUpResults>(results,
            "m_tip", Label(results.transform, "Tip"),
            "m_bestDistance", Make("BestDistance", results.transform),
            "m_coinObject", coinObject,
            "m_myAnim", Animated<UIAnimator>(Make("ResultsAnim", results.transform), true, Clip("NewBestPopup", 1f)));

        // The offline popup gets only the shared fields. Its collect button, left inactive by
        // Earnings, is then switched on, so of the two earnings popups only this one starts with a
        // visible collect button.
        PopUpEarnings offline = Earnings<PopUpEarnings>(Popup("Prefabs/Popups/PopupEarnings", "PopupEarnings"));
        Host.GetField<Button>(offline, "m_collectButton").gameObject.SetActive(true);
        Popup("Prefabs/Popups/PopUpSettings", "PopUpSettings").AddComponent<PopUpSettings>();
        Popup("Prefabs/Popups/PopupPausedAfterSoftReset", "PopupPausedAfterSoftReset").AddComponent<PausePopUp>();
    }

    /// <summary>
    /// The caller's pairs are set first and the shared fields after. A shared field name passed in
    /// fields is therefore overwritten.
    /// </summary>
    private static T Earnings<T>(GameObject popup, params object[] fields) where T : PopUpEarnings
    {
        T earnings = Add<T>(popup, fields);
        Host.SetField(earnings, "m_amountText", Label(popup.transform, "Amount"));
        Host.SetField(earnings, "m_description", Label(popup.transform, "Description"));
        Host.SetField(earnings, "m_coin", Make("Coin", popup.transform));
        Host.SetField(earnings, "m_spotLight", Make("SpotLight", popup.transform));
        GameObject collect = Inactive(Make("CollectButton", popup.transform));
        Host.SetField(earnings, "m_collectButton", collect.AddComponent<Button>());
        return earnings;
    }

    private static GameObject Popup(string path, string name)
    {
        // Builds a prefab and registers it as a resource under the path exactly as passed.
        GameObject popup = Prefab(name);
        Host.RegisterResource(path, popup);
        return popup;
    }

    private static TrickInventoryItem Trick(string clientID, float distance, int coinReward, bool isRare)
    {
        // The trick's name, clientID and animName all equal clientID, and its icon is a new sprite
        // named clientID + "_icon".
        TrickInventoryItem trick = ScriptableObject.CreateInstance<TrickInventoryItem>();
        trick.name = clientID;
        trick.clientID = clientID;
        trick.animName = clientID;
        trick.animIcon = new Sprite { name = clientID + "_icon" };
        trick.distance = distance;
        trick.coinReward = coinReward;
        trick.isRare = isRare;
        return trick;
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps local values. The position is then set as
    /// localPosition, so it is relative to the parent, or the world position when there is none.
    /// </summary>
    private static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// A prefab is a parentless object at the origin that Host.MarkPrefab has been given.
    /// </summary>
    private static GameObject Prefab(string name)
    {
        GameObject go = Make(name);
        Host.MarkPrefab(go);
        return go;
    }

    /// <summary>
    /// Returns the same object, so a deactivated object can be made inline inside another call.
    /// </summary>
    private static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// fields is read as name/value pairs. With ("m_a", 1, "m_b", 2) the loop runs at i = 0 and i =
    /// 2. An odd count makes the last read go past the end and throw IndexOutOfRangeException. An
    /// existing T on the object is reused rather than added again.
    /// </summary>
    private static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T component = go.GetComponent<T>() ?? go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            Host.SetField(component, (string)fields[i], fields[i + 1]);
        }
        return component;
    }

    /// <summary>
    /// Adds a child named name with a Text that reads text, empty by default.
    /// </summary>
    private static Text Label(Transform parent, string name, string text = "")
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A clip carries at most one event, placed at eventTime seconds as passed.
    /// </summary>
    private static AnimationClip Clip(string name, float length, string eventName = null, float eventTime = 0f)
    {
        var clip = new AnimationClip { name = name, length = length };
        if (eventName != null)
        {
            clip.events = new AnimationEvent[] { new AnimationEvent { functionName = eventName, time = eventTime } };
        }
        return clip;
    }

    private static Animator AddAnimator(GameObject go, bool unscaled, params AnimationClip[] clips)
    {
        Animator animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
        // UnscaledTime keeps the animator playing even when Time.timeScale is 0. The FTUE and
        // results popups ask for this.
        animator.updateMode = unscaled ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
        return animator;
    }

    private static T Animated<T>(GameObject go, bool unscaled, params AnimationClip[] clips) where T : UIAnimator
    {
        // The Animator goes on the same object as T, and T's m_animator points at it.
        return Add<T>(go, "m_animator", AddAnimator(go, unscaled, clips));
    }
}
