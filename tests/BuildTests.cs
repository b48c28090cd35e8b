/*
 * Each test builds a few objects in a freshly loaded test scene, wires their fields by hand, then
 * drives the engine one frame at a time with Engine.RunFrame or over longer spans with Host.Wait.
 * It then checks object state, the GUI labels or the console text read through Output. Objects
 * whose setup must be complete before they wake are built inactive and switched on only after
 * their fields are set. The constructor fixes the random seed, so spawn choices and positions come
 * out the same in every run.
 */
using System.Collections.Generic;
using Assets.Scripts.Animators;
using Assets.Scripts.Controllers.Game;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The jobs of the scripts that build with the stand-ins alone: birds, cars, stars, the FPS label,
/// scene changes, translation, analytics and the value animators.
/// </summary>
public class BuildTests : TestBase
{
    /// <summary>
    /// One step of 1/60 s per RunFrame; 60 of them make one simulated second.
    /// </summary>
    private const float Frame = 1f / 60f;

    /// <summary>Each test starts in an empty scene with repeatable random numbers.</summary>
    public BuildTests()
    {
        SceneManager.SceneBuilder = _ => true;
        SceneManager.LoadScene("Test");
        // Seed 1 makes Random.Range repeat across runs, so the bird test's spawn checks give the
        // same frames and positions each time.
        Random.InitState(1);
    }

    /// <summary>An inactive object holding the components, so their Awake waits for SetActive(true).</summary>
    private static GameObject Inactive(string name, params System.Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    private static string[] Lines(string text)
    {
        // RemoveEmptyEntries drops the empty piece after the final newline, so text ending in a
        // newline yields no empty last entry to compare.
        return text.Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public void BirdOutsideTheAreaGoesToThePoolAndIsSpawnedIntoASpawnBox()
    {
        var birdObject = Inactive("Bird", typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(Bird));
        var bird = birdObject.GetComponent<Bird>();
        // The sprite and animator are wired while the object is still inactive, so they are in
        // place before its Awake runs.
        bird.Sprite = birdObject.GetComponent<tk2dSprite>();
        bird.Animator = birdObject.GetComponent<tk2dSpriteAnimator>();
        bird.Speed = 12f;

        var pool = new GameObject("Pool").transform;
        var spawn = new GameObject("Spawn").AddComponent<BoxCollider>();
        spawn.transform.position = new Vector3(8f, 15f, 0f);
        // Centre (8, 15) with size 2 by 2 gives extents of 1, so a bird spawned anywhere in the
        // box lands with x from 7 to 9 and y from 14 to 16, the ranges checked at the end.
        spawn.size = new Vector3(2f, 2f, 0f);

        var controllerObject = Inactive("Birds", typeof(BirdsController));
        var controller = controllerObject.GetComponent<BirdsController>();
        controller.Spawns = new List<BoxCollider> { spawn };
        controller.Birds = new List<Bird> { bird };
        controller.BirdsPool = new List<Bird>();
        controller.BirdsPoolTransform = pool;
        controller.SpawnInterval = 1f;
        // Probability 0 keeps the pooled bird from coming back while the first phase is checked.
        controller.SpawnProbability = 0f;
        // Heading up (rotation 0) just inside the top edge: the first frame takes it out.
        birdObject.transform.parent = controllerObject.transform;
        birdObject.transform.localPosition = new Vector3(0f, 17.9f, 0f);
        birdObject.SetActive(true);
        controllerObject.SetActive(true);

        Engine.RunFrame(Frame);

        Assert.False(birdObject.activeSelf);
        Assert.Same(pool, birdObject.transform.parent);
        Assert.Equal(new[] { bird }, controller.BirdsPool);
        Assert.Empty(controller.Birds);

        controller.SpawnProbability = 1f;
        // Up to 120 frames, two simulated seconds, covers at least one full SpawnInterval of 1 s;
        // the loop stops on the first frame the bird is active again.
        for (int i = 0; i < 120 && !birdObject.activeSelf; i++) Engine.RunFrame(Frame);

        Assert.True(birdObject.activeSelf);
        Assert.Same(controllerObject.transform, birdObject.transform.parent);
        Assert.Equal(new[] { bird }, controller.Birds);
        Assert.Empty(controller.BirdsPool);
        var position = birdObject.transform.position;
        Assert.InRange(position.x, 7f, 9f);
        Assert.InRange(position.y, 14f, 16f);
    }

    [Fact]
    public void CarClosingOnTheCarAheadSlowsAndTakesItsSpeed()
    {
        var ahead = new GameObject("Ahead").AddComponent<Car>();
        ahead.Speed = 1f;
        ahead.transform.localPosition = new Vector3(0f, 10f, 0f);
        var car = new GameObject("Car").AddComponent<Car>();
        car.Speed = 3f;
        car.Other = ahead;

        // The car copies the speed in the frame it finds the gap within MinDist + Length.
        float slowest = car.Speed;
        // At most 3600 frames, one simulated minute; breaking on the frame the speeds match keeps
        // the copied speed out of slowest.
        for (int i = 0; i < 60 * 60; i++)
        {
            Engine.RunFrame(Frame);
            if (car.CurrentSpeed == ahead.CurrentSpeed) break;
            slowest = System.Math.Min(slowest, car.CurrentSpeed);
        }

        // Starting at 3, any speed under 2 before the copy shows the car slowed gradually rather
        // than jumping straight to the speed ahead.
        Assert.True(slowest < 2f, "the car slowed down while closing in: " + slowest);
        Assert.Equal(ahead.CurrentSpeed, car.CurrentSpeed);
        Assert.InRange(ahead.transform.localPosition.y - car.transform.localPosition.y, 0f, car.MinDist + ahead.Length);
        // A further simulated second shows the speeds stay matched after the copy.
        Host.Wait(1f);
        Assert.Equal(ahead.CurrentSpeed, car.CurrentSpeed);
    }

    [Fact]
    public void BlinkingStarPulsesUntilStopped()
    {
        var star = Inactive("Star", typeof(tk2dSprite), typeof(BlinkingStar));
        star.SetActive(true);
        var sprite = star.GetComponent<tk2dSprite>();
        Engine.RunFrame(Frame);

        star.GetComponent<BlinkingStar>().Play();
        // The set counts distinct alphas: more than 25 values in 30 frames means alpha changes on
        // nearly every frame.
        var alphas = new HashSet<float>();
        for (int i = 0; i < 30; i++)
        {
            Engine.RunFrame(Frame);
            alphas.Add(sprite.color.a);
        }
        Assert.True(alphas.Count > 25, "alpha took " + alphas.Count + " values in 30 frames");

        star.GetComponent<BlinkingStar>().Stop();
        // After Stop, the alpha read here must hold unchanged through a simulated second.
        float alpha = sprite.color.a;
        Host.Wait(1f);
        Assert.Equal(alpha, sprite.color.a);
    }

    /// <summary>
    /// Frame time is 1000 / fps ms: 1000 / 20 = 50.0, 1000 / 30 = 33.3, 1000 / 60 = 16.7; the
    /// colour is red at 20 fps, red plus green at 30 and green at 60.
    /// </summary>
    [Theory]
    [InlineData(20, "50.0 ms (20 fps)", 1f, 0f)]
    [InlineData(30, "33.3 ms (30 fps)", 1f, 1f)]
    [InlineData(60, "16.7 ms (60 fps)", 0f, 1f)]
    public void FpsDisplayShowsTheSmoothedFrameTimeInItsBand(int fps, string text, float red, float green)
    {
        new GameObject("FPS").AddComponent<FPSDisplay>();
        // 200 equal frames let the smoothed value settle on the constant frame time before the
        // label is read.
        for (int i = 0; i < 200; i++) Engine.RunFrame(1f / fps);

        var label = Assert.Single(GUI.Labels);
        Assert.Equal(text, label.Key);
        Assert.Equal(new Color(red, green, 0f, 1f), label.Value.normal.textColor);
    }

    [Fact]
    public void ScenesControllerRestartsTheLevelAndRejectsAnEmptyName()
    {
        // With CurrentLevelIndex 3, a restart must land in the scene named Level 3 after one
        // frame.
        Host.Start("MainMenu");
        ScenesController.Instance.CurrentLevelIndex = 3;
        ScenesController.Instance.RestartCurrentScene();
        Engine.RunFrame(Frame);
        Assert.Equal("Level 3", SceneManager.GetActiveScene().name);

        // An empty name only logs, with the ERROR: prefix Debug.LogError adds, and Level 3 stays
        // active.
        ScenesController.Instance.LoadNextScene("");
        Engine.RunFrame(Frame);
        Assert.Contains("ERROR: NextSceneName not defined!", Output);
        Assert.Equal("Level 3", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TranslatedTextMeshFillsFromTheLanguageFileAndFollowsALanguageChange()
    {
        var label = Inactive("Label", typeof(tk2dTextMesh), typeof(TranslateTK2DTextMesh));
        // Key is set before SetActive(true), so the component has it when it wakes and fills the
        // mesh.
        label.GetComponent<TranslateTK2DTextMesh>().Key = "GameBoard.MapText";
        label.SetActive(true);
        var mesh = label.GetComponent<tk2dTextMesh>();
        Engine.RunFrame(Frame);
        Assert.Equal("Map {0}", mesh.text);
        // 7 equals the length of the text Map {0}.
        Assert.Equal(7, mesh.maxChars);

        // Overwriting the text and then changing language shows the mesh is refilled on a language
        // change, not only at start.
        mesh.text = "changed";
        LanguageManager.Instance.ChangeLanguage("en-US");
        Assert.Equal("Map {0}", mesh.text);
    }

    [Fact]
    public void AnalyticsLogsLevelStartAndEndWithTheScoreTimesHundred()
    {
        new GameObject("GA").AddComponent<GoogleAnalyticsV4>();
        new GameObject("Scenes").AddComponent<ScenesController>().CurrentLevelIndex = 3;
        var analytics = new GameObject("Analytics").AddComponent<SeasonsAnalyticsController>();

        analytics.LogLevelStarted(3);
        // The output so far is kept so the end check can look only at what follows, through
        // Substring(started.Length).
        string started = Output;
        Assert.Equal(new[] { "[Analytics] LevelStarted level=3", "[GA] screen Level3", "[GA] event Gameplay/StartLevel3/ 1" }, Lines(started));

        // Score 0.75 appears as 0.75 * 100 = 75 in both the GA event and the Analytics line, with
        // win true written as WIN and win=1.
        analytics.LogLevelEnded(3, 0.75f, true);
        Assert.Equal(new[] { "[GA] event Gameplay/EndLevel3/WIN 75", "[Analytics] LevelEnded level=3 score=75 win=1" },
            Lines(Output.Substring(started.Length)));
    }

    [Fact]
    public void PingPongAnimatorRunsTheSecondIterationBackToTheStart()
    {
        var animator = new GameObject("Animator").AddComponent<Vector3ValueAnimator>();
        var value = Vector3.one;
        int completed = 0;
        animator.Vector3ValueChanged += v => value = v;
        animator.Completed += () => completed++;
        // Zero to (2, 4, 0) over 1 s, two ping-pong iterations: the second second runs back, so at
        // 1.5 s the value is halfway back at (1, 2, 0) and at 2 s it is zero.
        animator.AnimateValue(Vector3.zero, new Vector3(2f, 4f, 0f), 1f, GoEaseType.Linear, 2, GoLoopType.PingPong);

        Host.Wait(1.5f);
        // == is the approximate operator, since Equals compares exactly and the halfway value may
        // carry float rounding.
        Assert.True(value == new Vector3(1f, 2f, 0f), "halfway back: " + value);

        Host.Wait(0.5f);
        // Assert.Equal uses exact Equals, so the end must be exactly zero, and Completed fires
        // once for both iterations together.
        Assert.Equal(Vector3.zero, value);
        Assert.Equal(1, completed);
    }

    [Fact]
    public void AnimatorEndsExactlyOnTheEndValue()
    {
        var animator = new GameObject("Animator").AddComponent<FloatValueAnimator>();
        float last = 0f;
        int completed = 0;
        animator.FloatValueChanged += v => last = v;
        animator.Completed += () => completed++;
        // Even on the SineInOut curve the last value must be exactly 3, not a float near it.
        animator.AnimateValue(0f, 3f, 1f, GoEaseType.SineInOut);

        Host.Wait(1f);
        Assert.Equal(3f, last);
        Assert.Equal(1, completed);
        Assert.False(animator.IsPlaying);
    }

    [Fact]
    public void AnimatorWithZeroDurationCompletesOnTheNextFrameWithTheEndValue()
    {
        var animator = new GameObject("Animator").AddComponent<Vector2ValueAnimator>();
        var values = new List<Vector2>();
        int completed = 0;
        animator.Vector2ValueChanged += values.Add;
        animator.Completed += () => completed++;
        animator.AnimateValue(Vector2.zero, new Vector2(1f, 2f), 0f);
        Assert.Empty(values);

        Engine.RunFrame(Frame);
        // One frame gives a single change straight to the end value, plus Completed; the half
        // second after adds nothing.
        Assert.Equal(new[] { new Vector2(1f, 2f) }, values);
        Assert.Equal(1, completed);
        Host.Wait(0.5f);
        Assert.Single(values);
    }
}
