// Tests of the parts P1-P7 (JOBS.md), each in a small scene of its own on the stand-in engine.
using System;
using System.Collections.Generic;
using System.IO;
using DradaVia.SaveData;
using KWCore.Utils;
using KWGameplay;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PartsTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one. Ranking is
    /// cleared as well, because its ranked list is read statically and would otherwise keep players
    /// from an earlier test.
    /// </summary>
    public PartsTests()
    {
        Host.Reset();
        Ranking.Clear();
    }

    /// <summary>
    /// Each player gets its own GameObject. Init sets the name and the local flag, then the
    /// starting points are applied; the ranking tests sort these players by points, then by the
    /// local flag, then by name.
    /// </summary>
    private static RankedPlayer AddPlayer(string name, int points, bool local = false)
    {
        var player = new GameObject(name).AddComponent<RankedPlayer>();
        player.Init(name, local);
        player.SetPoints(points);
        return player;
    }

    // A tween of x from 0 to 10 over 1 s along a linear curve, played at start.
    private static PatternMovement MakeTween(int loops, bool pingpong, bool reversed, bool withPattern = false)
    {
        // The tween is set inside the build callback, so it starts null here and is only read
        // after Host.BuildScene returns.
        PatternMovement tween = null;
        Host.BuildScene(() =>
        {
            var go = new GameObject("tween");
            if (withPattern)
            {
                go.AddComponent<Pattern>();
            }
            tween = go.AddComponent<PatternMovement>();
            // These fields are addressed by name strings that the compiler does not check, so
            // renaming a field on PatternMovement breaks these tests only when they run.
            Host.SetField(tween, "m_type", PatternMovement.TYPE.POSITION);
            Host.SetField(tween, "m_end", new Vector3(10f, 0f, 0f));
            Host.SetField(tween, "m_duration", 1f);
            // Loops, pingpong and reversed are the three settings the tests vary. Everything else
            // stays fixed, so each expected x can be traced on the line from 0 to 10.
            Host.SetField(tween, "m_loops", loops);
            Host.SetField(tween, "m_pingpong", pingpong);
            Host.SetField(tween, "m_reversed", reversed);
            Host.SetField(tween, "m_curve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Host.SetField(tween, "m_playAtStart", true);
        });
        return tween;
    }

    // P1
    [Fact]
    public void BankSavesMoneyAndDisplayFollows()
    {
        // No test value is -1, so any other value here shows the event fired.
        long reported = -1;
        SimpleBank.LongDelegate onChange = value => reported = value;
        // MoneyValueChanged is static, so the handler is detached at the end to keep it from
        // firing in later tests.
        SimpleBank.MoneyValueChanged += onChange;
        var text = new GameObject("bank text").AddComponent<Text>();
        SimpleBank bank = null;
        Host.BuildScene(() =>
        {
            bank = new GameObject("bank").AddComponent<SimpleBank>();
            var display = new GameObject("display").AddComponent<BankDisplay>();
            Host.SetField(display, "m_bankText", text);
        });
        // One frame lets the display pick up the balance, and the assertion expects a new bank to
        // start at 1000.
        Host.Frame();
        Assert.Equal("1000", text.text);

        // Adding 250 updates the text within the same call, with no extra frame, and reports the
        // new total of 1250 through the event.
        bank.AddMoney(250);
        Assert.Equal("1250", text.text);
        Assert.Equal(1250, reported);
        // OverrideMoney replaces the balance rather than adding to it: 1250 becomes 40, and that
        // value is written to PlayerPrefs under PREFS_BANK.
        bank.OverrideMoney(40);
        Assert.Equal("40", text.text);
        Assert.Equal(40, PlayerPrefsExtension.GetLong(SimpleBank.PREFS_BANK));
        SimpleBank.MoneyValueChanged -= onChange;
    }

    [Fact]
    public void BankRefusesPurchasePastBalance()
    {
        // This bank is created without BuildScene, and the test relies on it holding 1000 as soon
        // as the component is added.
        var bank = new GameObject("bank").AddComponent<SimpleBank>();
        // The limit is inclusive: exactly the balance is affordable, and one more is not.
        Assert.True(bank.CanAfford(1000));
        Assert.False(bank.CanAfford(1001));
        // A refused purchase leaves 1000 in place. Spending all of it then leaves 0, and the -1
        // default passed to GetLong proves that 0 was actually saved rather than missing.
        Assert.False(bank.Purchase(1001));
        Assert.Equal(1000, bank.Money);
        Assert.True(bank.Purchase(1000));
        Assert.Equal(0, bank.Money);
        Assert.Equal(0, PlayerPrefsExtension.GetLong(SimpleBank.PREFS_BANK, -1));
    }

    [Fact]
    public void BankDisplayCountsDownADropByPowersOfTen()
    {
        // The balance is saved before the bank is created, so the bank loads 1250 instead of the
        // usual 1000 start.
        PlayerPrefsExtension.SetLong(SimpleBank.PREFS_BANK, 1250);
        var text = new GameObject("bank text").AddComponent<Text>();
        SimpleBank bank = null;
        Host.BuildScene(() =>
        {
            bank = new GameObject("bank").AddComponent<SimpleBank>();
            var display = new GameObject("display").AddComponent<BankDisplay>();
            Host.SetField(display, "m_bankText", text);
            // With m_decreaseOverTime set, the text lags behind a drop instead of jumping straight
            // to the new value.
            Host.SetField(display, "m_decreaseOverTime", true);
        });
        Host.Frame();
        // After Purchase(250) the balance is 1000, yet the text keeps the old 1250 until frames
        // pass.
        bank.Purchase(250);
        Assert.Equal("1250", text.text);

        var shown = new List<string>();
        for (int i = 0; i < 8; i++)
        {
            Host.Frame();
            shown.Add(text.text);
        }
        // The 250 gap first closes in steps of 100 (1150, 1050) while at least 100 remains. The
        // last 50 then closes in steps of 10 (1040 down to 1000), and the eighth frame shows the
        // text holding at the target.
        Assert.Equal(new[] { "1150", "1050", "1040", "1030", "1020", "1010", "1000", "1000" }, shown);

        // Increases are not animated: adding 5 shows 1005 at once.
        bank.AddMoney(5);
        Assert.Equal("1005", text.text);
    }

    // P2
    [Fact]
    public void ResourcesLoadAddOverrideAndReport()
    {
        // The saved 30, stored under the prefix plus the resource name, is the value
        // RegisterResource is expected to load.
        PlayerPrefsExtension.SetLong(ResourcesManager.PREFS_RESOURCE + "gems", 30);
        var changes = new List<string>();
        ResourcesManager.StringLongDelegate onChange = (name, value) => changes.Add(name + "=" + value);
        ResourcesManager.ResourceValueChanged += onChange;
        var resources = new GameObject("resources").AddComponent<ResourcesManager>();

        resources.RegisterResource("gems");
        resources.RegisterResource("keys");
        resources.Add("gems", 12);
        resources.OverrideValue("keys", 3);

        Assert.Equal(42, resources.GetResource("gems"));
        // Each registration reports its loaded value first (gems 30, and keys 0 with nothing
        // saved). The later calls then report 30 + 12 = 42 for gems and an override of 3 for keys.
        Assert.Equal(new[] { "gems=30", "keys=0", "gems=42", "keys=3" }, changes);
        Assert.Equal(42, PlayerPrefsExtension.GetLong(ResourcesManager.PREFS_RESOURCE + "gems"));
        Assert.Equal(3, PlayerPrefsExtension.GetLong(ResourcesManager.PREFS_RESOURCE + "keys"));
        // The event is static, so the handler is detached to keep later tests from adding to this
        // list.
        ResourcesManager.ResourceValueChanged -= onChange;
    }

    [Fact]
    public void ResourcesRefusePurchasePastBalance()
    {
        PlayerPrefsExtension.SetLong(ResourcesManager.PREFS_RESOURCE + "gems", 50);
        var resources = new GameObject("resources").AddComponent<ResourcesManager>();
        resources.RegisterResource("gems");

        // As with the bank, the limit is inclusive: 50 of 50 is affordable, while 51 is refused
        // and leaves the balance unchanged.
        Assert.True(resources.CanAfford("gems", 50));
        Assert.False(resources.CanAfford("gems", 51));
        Assert.False(resources.Purchase("gems", 51));
        Assert.Equal(50, resources.GetResource("gems"));
        Assert.True(resources.Purchase("gems", 50));
        Assert.Equal(0, resources.GetResource("gems"));
        // The -1 default shows that 0 was saved rather than absent.
        Assert.Equal(0, PlayerPrefsExtension.GetLong(ResourcesManager.PREFS_RESOURCE + "gems", -1));
    }

    // P3
    [Fact]
    public void RankingSortsByPointsInLateUpdateAndReports()
    {
        int changes = 0;
        Ranking.BasicDelegate onChange = () => changes++;
        Ranking.RankingChanged += onChange;
        new GameObject("ranking").AddComponent<Ranking>();
        var low = AddPlayer("Low", 1);
        var high = AddPlayer("High", 7);
        var mid = AddPlayer("Mid", 4);

        // The sort happens during a frame: points 7, 4 and 1 give the order High, Mid, Low.
        Host.Frame();
        Assert.Equal(new[] { high, mid, low }, Ranking.RankedPlayers);
        // A second frame with no point changes does not raise RankingChanged again, so the count
        // stays at 1.
        Host.Frame();
        Assert.Equal(1, changes);

        // Low goes from 1 to 11 points and moves to the top on the next frame, which raises the
        // event a second time.
        low.AddPoints(10);
        Host.Frame();
        Assert.Equal(new[] { low, high, mid }, Ranking.RankedPlayers);
        Assert.Equal(2, changes);
        Ranking.RankingChanged -= onChange;
    }

    [Fact]
    public void RankingTiesPutTheLocalPlayerFirstThenNamesFromZToA()
    {
        new GameObject("ranking").AddComponent<Ranking>();
        // Bob's 9 points put him first regardless of tie rules. The three players on 5 points test
        // the tie break, and Mia, the only local player, comes before the other two.
        var ann = AddPlayer("Ann", 5);
        var zed = AddPlayer("Zed", 5);
        var me = AddPlayer("Mia", 5, true);
        var bob = AddPlayer("Bob", 9);

        Host.Frame();
        // Ranking.Compare ends with y.Name.CompareTo(x.Name): names sort descending.
        Assert.Equal(new[] { bob, me, zed, ann }, Ranking.RankedPlayers);
    }

    // P4
    [Fact]
    public void PatternTweensPositionFromStart()
    {
        // With no loops the tween stops at its end: halfway through the 1 s linear curve x is 5,
        // and after 1.5 s in total it stays at 10.
        var tween = MakeTween(0, false, false);
        Host.RunSeconds(0.5f);
        Assert.Equal(5f, tween.transform.localPosition.x, 3);
        Host.RunSeconds(1f);
        Assert.Equal(10f, tween.transform.localPosition.x, 3);
    }

    /// <summary>
    /// Each row is traced on 0 to 10 over 1 s. A single plain loop restarts at 0, so 0.25 s into
    /// the second pass gives 2.5. With pingpong the second pass runs backwards, giving 7.5.
    /// Reversed runs from 10 to 0, so 0.25 s gives 7.5. An endless pingpong at 3.25 s is on its
    /// fourth pass, running back, so it also gives 7.5.
    /// </summary>
    [Theory]
    [InlineData(1, false, false, 1.25f, 2.5f)]
    [InlineData(1, true, false, 1.25f, 7.5f)]
    [InlineData(0, false, true, 0.25f, 7.5f)]
    [InlineData(-1, true, false, 3.25f, 7.5f)]
    public void PatternLoopsPingPongsAndReverses(int loops, bool pingpong, bool reversed, float seconds, float x)
    {
        var tween = MakeTween(loops, pingpong, reversed);
        Host.RunSeconds(seconds);
        Assert.Equal(x, tween.transform.localPosition.x, 3);
    }

    [Fact]
    public void PatternCallsBackOnceWhenItsLoopsEnd()
    {
        var tween = MakeTween(1, true, false);
        // One frame runs first so the autoplay has started. The 5 expected at 1.5 s shows that
        // Play counts time from its own call.
        Host.Frame();
        int calls = 0;
        tween.Play(overflow => calls++);

        Host.RunSeconds(1.5f);
        // At 1.5 s the pingpong return pass is half done and no callback has fired yet.
        Assert.Equal(0, calls);
        Assert.Equal(5f, tween.transform.localPosition.x, 3);
        Host.RunSeconds(1.5f);
        // The callback fires once, when the return pass ends at 2 s, leaving x back at 0.
        Assert.Equal(1, calls);
        Assert.Equal(0f, tween.transform.localPosition.x, 3);
    }

    [Fact]
    public void PatternComponentStopsAutoplayAndLooping()
    {
        var tween = MakeTween(1, true, false, withPattern: true);
        Host.RunSeconds(0.5f);
        // With a Pattern component present, play-at-start is skipped, so x is still exactly 0.
        Assert.Equal(0f, tween.transform.localPosition.x);

        int calls = 0;
        tween.Play(overflow => calls++);
        // Play runs a single forward pass even though m_loops is 1 with pingpong: the callback
        // fires once and x stops at 10 instead of returning.
        Host.RunSeconds(1.5f);
        Assert.Equal(1, calls);
        Assert.Equal(10f, tween.transform.localPosition.x, 3);
    }

    // P5
    [Fact]
    public void SplinePlacerSpawnsItsDensityAlongTheSplineFacingIt()
    {
        var marker = new GameObject("marker");
        Host.MarkPrefab(marker);
        SplinePlacer placer = null;
        Host.BuildScene(() =>
        {
            var go = new GameObject("placer");
            // The placer sits at z 5, and the spawned objects share that z, so placement follows
            // the placer's transform.
            go.transform.position = new Vector3(0f, 0f, 5f);
            placer = go.AddComponent<SplinePlacer>();
            Host.SetField(placer, "m_spline", go.AddComponent<Spline>());
            Host.SetField(placer, "m_objectToSpawn", marker);
            Host.SetField(placer, "m_density", 4f);
            Host.SetField(placer, "m_faceDirection", true);
        });
        Host.Frame();

        Assert.Equal(4, placer.transform.childCount);
        for (int i = 0; i < 4; i++)
        {
            Transform spawned = placer.transform.GetChild(i);
            // A density of 4 gives four children spaced 0.75 apart in x, starting at 1 (1, 1.75,
            // 2.5, 3.25). With m_faceDirection set, each one faces along +x.
            Assert.Equal(1f + 0.75f * i, spawned.position.x, 3);
            Assert.Equal(5f, spawned.position.z, 3);
            Assert.Equal(1f, spawned.forward.x, 3);
        }
    }

    [Theory]
    [InlineData(false, true, "Spline is null")]
    [InlineData(true, false, "Object to spawn on spline is null")]
    public void SplinePlacerLogsWhatIsMissing(bool withSpline, bool withObject, string error)
    {
        var marker = new GameObject("marker");
        Host.MarkPrefab(marker);
        SplinePlacer placer = null;
        Host.BuildScene(() =>
        {
            var go = new GameObject("placer");
            placer = go.AddComponent<SplinePlacer>();
            // Each row leaves out one of the two references, so each error message is checked on
            // its own.
            Host.SetField(placer, "m_spline", withSpline ? go.AddComponent<Spline>() : null);
            Host.SetField(placer, "m_objectToSpawn", withObject ? marker : null);
        });
        // The error goes to Console.Error, so that stream is swapped for a StringWriter during the
        // one frame that runs the placer, then restored before the assertions.
        var log = new StringWriter();
        TextWriter console = Console.Error;
        Console.SetError(log);
        Host.Frame();
        Console.SetError(console);

        Assert.Contains("Error: " + error, log.ToString());
        // Nothing spawns when either reference is missing.
        Assert.Equal(0, placer.transform.childCount);
    }

    // P6
    [Fact]
    public void BucketsAddTheirKeysTogether()
    {
        var keys = new Dictionary<string, BucketBase>();
        var gameplay = new BucketGameplay();
        var upgrades = new BucketUpgrades();
        var ftue = new BucketFTUE();
        gameplay.AddKeys(keys);
        upgrades.AddKeys(keys);
        ftue.AddKeys(keys);

        // The three buckets add 11 distinct keys between them, and Assert.Same checks that each
        // key maps to the exact bucket instance that added it.
        Assert.Equal(11, keys.Count);
        Assert.Same(gameplay, keys[BucketGameplay.BEST_DISTANCE]);
        Assert.Same(upgrades, keys[BucketUpgrades.TIME_BANK]);
        Assert.Same(ftue, keys[BucketFTUE.COMPLETED_FTUE]);
    }

    [Fact]
    public void BucketKeyAddedTwiceThrows()
    {
        var keys = new Dictionary<string, BucketBase>();
        new BucketFTUE().AddKeys(keys);
        // A second FTUE bucket adds the same keys into the same dictionary. The test expects an
        // ArgumentException, which is what Dictionary.Add raises for a key already present.
        Assert.Throws<ArgumentException>(() => new BucketFTUE().AddKeys(keys));
    }

    // P7
    [Fact]
    public void MoveStepsOnKeysAndGlides()
    {
        var mover = new GameObject("mover").AddComponent<Move>();
        // One frame runs before the key press so that the mover's start-up has happened.
        Host.Frame();
        Host.PressKey(KeyCode.A);
        Host.Frame();
        // After one 1/60 s frame the mover has glided 1.5/60, which fits a speed of 1.5 units a
        // second toward a target one step along +x.
        Assert.Equal(1.5f / 60f, mover.transform.position.x, 4);
        Host.RunSeconds(1f);
        // A further second at that speed would carry it 1.5 units, but it stops at the target, x
        // 1.
        Assert.Equal(1f, mover.transform.position.x, 4);

        // Two presses of D, a frame apart, set the target two steps back, at -1. Covering that
        // distance of 2 takes about 1.33 s, well within the 2 s run.
        Host.PressKey(KeyCode.D);
        Host.Frame();
        Host.PressKey(KeyCode.D);
        Host.RunSeconds(2f);
        Assert.Equal(-1f, mover.transform.position.x, 4);
    }

    [Fact]
    public void UVOffsetScrollsWithTime()
    {
        var go = new GameObject("belt");
        var renderer = go.AddComponent<MeshRenderer>();
        go.AddComponent<UVOffset>();
        Host.RunSeconds(2f);

        // After 2 s the offset x is still exactly 0 while y has reached 1, so the scroll runs
        // along y only.
        Vector2 offset = renderer.material.GetTextureOffset("_MainTex");
        Assert.Equal(0f, offset.x);
        Assert.Equal(1f, offset.y, 3);
    }

    [Fact]
    public void CameraFaderFadesTaggedObjectsInsideAndRestoresOnExit()
    {
        var fader = new GameObject("fader");
        fader.transform.SetParent(new GameObject("camera").transform, false);
        // The fader's trigger collider and the wall's kinematic Rigidbody together give Unity
        // physics a trigger contact between the two objects.
        fader.AddComponent<BoxCollider>().isTrigger = true;
        var fade = fader.AddComponent<CameraFader>();
        Host.SetField(fade, "m_fadeRate", 2f);
        Host.SetField(fade, "m_fadeObjectTag", "Building");
        var wall = new GameObject("wall");
        wall.tag = "Building";
        wall.AddComponent<BoxCollider>();
        wall.AddComponent<Rigidbody>().isKinematic = true;
        var renderer = wall.AddComponent<MeshRenderer>();

        Host.RunSeconds(0.2f);
        // Starting from 1, 0.2 s at rate 2 gives about 0.6, which falls inside the checked range.
        Assert.InRange(renderer.materials[0].GetFloat("_Transparency"), 0.2f, 0.9f);
        Host.RunSeconds(0.6f);
        // After 0.8 s in total the value would be 1 - 1.6, but it is held at exactly 0.
        Assert.Equal(0f, renderer.materials[0].GetFloat("_Transparency"));

        // Moving the wall to z 10 takes it out of the trigger, and within 0.1 s transparency is
        // restored straight to 1 rather than faded back.
        wall.transform.position = new Vector3(0f, 0f, 10f);
        Host.RunSeconds(0.1f);
        Assert.Equal(1f, renderer.materials[0].GetFloat("_Transparency"));
    }

    [Fact]
    public void CameraTrackerFollowsPansAndGoesBehindInTheAir()
    {
        void AssertAt(Vector3 expected, Vector3 actual)
        {
            Assert.Equal(expected.x, actual.x, 3);
            Assert.Equal(expected.y, actual.y, 3);
            Assert.Equal(expected.z, actual.z, 3);
        }

        var rider = new GameObject("rider").AddComponent<PlayerCharacter>();
        // The rider component is disabled so its own update does not move the rider; only the test
        // sets its position.
        rider.enabled = false;
        var tracker = new GameObject("camera").AddComponent<CameraTracker>();
        Host.SetField(tracker, "m_startPos", new Vector3(0f, 5f, 0f));
        Host.SetField(tracker, "m_playPos", new Vector3(0f, 8f, 0f));
        Host.SetField(tracker, "m_inAirPos", new Vector3(3f, 2f, 0f));
        Host.SetField(tracker, "m_panCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        Host.SetField(tracker, "m_toAirPanCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        // With these lerp values the camera reaches each target within the waits below, which is
        // what lets the positions be checked exactly.
        Host.SetField(tracker, "m_maxLerp", 1f);
        Host.SetField(tracker, "m_lerpToAdd", 100f);
        Host.SetField(tracker, "m_airLerp", 1f);
        Host.SetField(tracker, "m_airRotation", new Vector3(30f, 0f, 0f));
        Host.Frame();

        rider.transform.position = new Vector3(1f, 0f, 20f);
        Host.RunSeconds(0.5f);
        // The camera tracks the rider's x of 1 and holds the start height of 5.
        AssertAt(new Vector3(1f, 5f, 10f), tracker.transform.position);
        tracker.PanOut();
        // PanOut moves the camera to the play height of 8 along the 1 s linear pan curve, and the
        // 1.2 s wait is past the curve's end.
        Host.RunSeconds(1.2f);
        AssertAt(new Vector3(1f, 8f, 5f), tracker.transform.position);
        tracker.PutCamerBehindPlayer();
        // Going behind the player drops the camera to the in-air height of 2 and tilts it to 30
        // degrees about x. Its x still follows the rider at 1 rather than the 3 in m_inAirPos.
        Host.RunSeconds(1.7f);
        AssertAt(new Vector3(1f, 2f, 5f), tracker.transform.position);
        Assert.Equal(30f, tracker.transform.rotation.eulerAngles.x, 2);
    }

    [Fact]
    public void BestDistanceLineFadesNearTheRiderOutOncePassedAndHidesOnRestart()
    {
        var rider = new GameObject("rider").AddComponent<PlayerCharacter>();
        rider.enabled = false;
        // The transform is kept before the component is destroyed. Object.Destroy on a component
        // removes only that component, so the GameObject and this transform stay usable.
        Transform riderTransform = rider.transform;
        var sprite = new GameObject("sprite").AddComponent<SpriteRenderer>();
        var label = new GameObject("label").AddComponent<Text>();
        var vfx = new GameObject("vfx");
        Host.BuildScene(() =>
        {
            var line = new GameObject("line").AddComponent<BestDistanceLine>();
            line.transform.position = new Vector3(0f, 0f, 100f);
            Host.SetField(line, "m_visuals", new List<SpriteRenderer> { sprite });
            Host.SetField(line, "m_texts", new List<Text> { label });
            Host.SetField(line, "m_vfx", vfx);
        });
        // The line has found the rider; the rider's own restart handler needs the whole game.
        Object.Destroy(rider);
        Host.RunSeconds(1f);
        // With the rider at z 0, far from the line at z 100, the visuals stay fully transparent.
        Assert.Equal(0f, sprite.color.a);

        riderTransform.position = new Vector3(0f, 0f, 30f);
        // At z 30 the rider is close enough that both the sprite and the text fade up to full
        // within 2 s.
        Host.RunSeconds(2f);
        Assert.Equal(1f, sprite.color.a);
        Assert.Equal(1f, label.color.a);
        riderTransform.position = Vector3.zero;
        // The restart event hides the line within a single frame.
        GameplayEvents.SendRestartGameEvent();
        Host.Frame();
        Assert.Equal(0f, sprite.color.a);
        Assert.Equal(0f, label.color.a);

        // After the restart, the line can fade back in.
        riderTransform.position = new Vector3(0f, 0f, 30f);
        Host.RunSeconds(2f);
        Assert.Equal(1f, sprite.color.a);
        // At z 110 the rider has passed the line, so it fades out and its vfx object is switched
        // off.
        riderTransform.position = new Vector3(0f, 0f, 110f);
        Host.RunSeconds(2f);
        Assert.Equal(0f, sprite.color.a);
        Assert.Equal(0f, label.color.a);
        Assert.False(vfx.activeSelf);
    }

    [Fact]
    public void RoundCleanerIsGoneOnRestart()
    {
        var ring = new GameObject("ring");
        // Only this object carries RoundCleaner; the ground object shows that a restart removes
        // cleaners alone.
        ring.AddComponent<RoundCleaner>();
        var ground = new GameObject("ground");
        Host.Frame();

        GameplayEvents.SendRestartGameEvent();
        Host.Frame();
        // Unity's overloaded == makes a destroyed object compare equal to null.
        Assert.True(ring == null);
        Assert.False(ground == null);
    }

    [Fact]
    public void ResultModelIDIsActiveOnlyForItsTrick()
    {
        var model = new GameObject("model").AddComponent<ResultModelID>();
        Host.SetField(model, "m_modelID", "backflip");

        // Only an exact match with m_modelID activates the object; a different trick id leaves it
        // inactive.
        model.TrySetActive("superman");
        Assert.False(model.gameObject.activeSelf);
        model.TrySetActive("backflip");
        Assert.True(model.gameObject.activeSelf);
    }

    /// <summary>
    /// The rider's height above the floor at 0 sets the grade: a height of 0 is PERFECT, 0.5 is
    /// GOOD and 1.5 is OKAY.
    /// </summary>
    [Theory]
    [InlineData(0f, BoostLine.Quality.PERFECT)]
    [InlineData(0.5f, BoostLine.Quality.GOOD)]
    [InlineData(1.5f, BoostLine.Quality.OKAY)]
    public void JumpRingsGradeAJumpByTheRidersHeightOverThem(float height, BoostLine.Quality quality)
    {
        var riderObject = new GameObject("rider");
        riderObject.transform.position = new Vector3(0f, height, 0f);
        var body = riderObject.AddComponent<Rigidbody>();
        // The body is kinematic so physics does not move the rider away from the set height.
        body.isKinematic = true;
        body.velocity = new Vector3(0f, -1f, 0f);
        var rider = riderObject.AddComponent<PlayerCharacter>();
        rider.enabled = false;
        Host.SetField(rider, "m_animator", riderObject.AddComponent<Animator>());
        Host.SetField(rider, "m_state", PlayerCharacter.State.BOOST_1);
        var rings = new GameObject("rings").AddComponent<JumpRings>();
        var ring = new GameObject("ring");
        ring.transform.SetParent(rings.transform, false);
        Host.SetField(rings, "m_player", rider);
        Host.SetField(rings, "m_floorPos", 0f);
        Host.SetField(rings, "m_heightRing", ring.transform);
        Host.SetField(rings, "m_maxSlowdown", 0.2f);
        Host.SetField(rings, "m_slowDownTime", 1f);
        Host.SetField(rings, "m_slowDownPerfectTime", 0.5f);
        Host.SetField(rings, "m_slowdownCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        rings.SetCamera(new GameObject("camera").AddComponent<CameraTracker>());
        Host.Frame();

        // The height ring scales with the rider's height: 1 + 0.5 × 0.5 = 1.25 at height 0.5, and
        // 1.75 at height 1.5.
        Assert.Equal(1f + 0.5f * height, ring.transform.localScale.x, 3);
        rings.Jump();
        Assert.Equal(quality, rings.GetJumpQuality());
        // Time scale is still 1 immediately after Jump.
        Assert.Equal(1f, Time.timeScale);
    }
}
