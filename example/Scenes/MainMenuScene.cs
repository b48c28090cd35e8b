/*
 * Builds the main menu scene, creating objects in the order the scene holds them. Services come
 * first; the analytics object holds both analytics components, with the controller linked to the
 * other. The UI gets an opaque blackout and a hidden transparent dimmer before its windows, and
 * each window is placed at its pivot start position. The start controller then gets its four
 * leaves, followed by a translated title and two cars. The front car is created first so that the
 * rear one can refer to it.
 */
using Assets.Scripts.Controllers.Game;
using Assets.Scripts.Controllers.Interface;
using UnityEngine;
using static SceneBuilder;

/// <summary>
/// The MainMenu scene as its scene file holds it, in creation order: the services, the UI with the
/// seven menu windows (created before StartController, which subscribes to them in Awake), the
/// start controller and its leaves, the title label and two cars on the road.
/// </summary>
public static class MainMenuScene
{
    public static bool Build()
    {
        Add<ScenesController>("ScenesController");

        var analytics = Create("Analytics");
        var googleAnalytics = analytics.AddComponent<GoogleAnalyticsV4>();
        analytics.AddComponent<SeasonsAnalyticsController>().GoogleAnalytics = googleAnalytics;

        var purchaser = Add<Purchaser>("Purchaser");

        var fps = Create("FPS");
        fps.AddComponent<FPS60>();
        fps.AddComponent<FPSDisplay>();

        var ui = Add<UIController>("UI");
        ui.BlackoutSprite = Add<tk2dSprite>("Blackout", ui.transform);
        // Fully opaque white at the start.
        ui.BlackoutSprite.color = new Color(1f, 1f, 1f, 1f);
        ui.DimmerSprite = Add<tk2dSprite>("Dimmer", ui.transform);
        // The dimmer is transparent and inactive until it is used.
        ui.DimmerSprite.color = new Color(1f, 1f, 1f, 0f);
        ui.DimmerSprite.gameObject.SetActive(false);

        Window<MainMenuWindowController>("MainMenuWindow", ui);

        var settings = Window<SettingsWindowController>("SettingsWindow", ui);
        settings.MusicToggleButton = Toggle("MusicToggle", settings.transform);
        settings.SoundToggleButton = Toggle("SoundToggle", settings.transform);

        Window<CreditsWindowController>("CreditsWindow", ui);
        Window<LevelSelectWindowController>("LevelSelectWindow", ui);

        var congrats = Window<CongratsWindowController>("CongratsWindow", ui);
        for (int i = 1; i <= 3; i++)
        {
            var star = Create("Star" + i, congrats.transform);
            // The three stars sit at x -2, 0 and 2, all at y 3.
            star.transform.localPosition = new Vector3(-2f + 2f * (i - 1), 3f, 0f);
            star.AddComponent<tk2dSprite>();
            star.AddComponent<BlinkingStar>();
        }

        Window<HelpUsDonateWindowController>("HelpUsDonateWindow", ui);
        // Only the menu donate window gets the purchaser.
        Window<MenuDonateWindowController>("MenuDonateWindow", ui).Purchaser = purchaser;

        var start = Add<StartController>("StartController");
        start.Leaves = Add<UILeavesController>("Leaves");
        start.Leaves.Leaves = new System.Collections.Generic.List<tk2dSprite>();
        for (int i = 1; i <= 4; i++)
        {
            var leaf = Add<tk2dSprite>("Leaf" + i, start.Leaves.transform);
            leaf.SetSprite("leaf" + i);
            // Leaves step 2 apart in x from -3, and y alternates 6, 5, 6, 5 through i % 2.
            leaf.transform.localPosition = new Vector3(-3f + 2f * (i - 1), 5f + (i % 2), 0f);
            start.Leaves.Leaves.Add(leaf);
        }

        var title = Create("Title");
        title.transform.localPosition = new Vector3(0f, 3.5f, 0f);
        title.AddComponent<tk2dTextMesh>();
        // The title's text comes from its translation key.
        title.AddComponent<TranslateTK2DTextMesh>().Key = "MainMenu.Title";

        // The rear car follows the front one along the road's local y.
        var road = Create("Road");
        road.transform.localPosition = new Vector3(4f, -6f, 0f);
        // The front car starts at road y 3 with speed 1.5. The rear car below starts at y 0, moves
        // faster at 2.5 and is given the front car as Other.
        var front = MakeCar("CarFront", road.transform, 3f, 1.5f, null);
        MakeCar("CarRear", road.transform, 0f, 2.5f, front);
        return true;
    }

    private static T Window<T>(string name, UIController ui) where T : InterfaceWindowController
    {
        var window = Add<T>(name, ui.transform);
        window.WindowPivotStartPosition = new Vector3(0f, -20f, 0f);
        window.WindowPivotEndPosition = Vector3.zero;
        // Each window starts at its pivot start position, 20 units below its end position.
        window.transform.localPosition = window.WindowPivotStartPosition;
        return window;
    }

    private static tk2dUIToggleButton Toggle(string name, Transform parent)
    {
        var toggle = Add<tk2dUIToggleButton>(name, parent);
        // Each toggle state is a single sprite object.
        toggle.onStateGO = Add<tk2dSprite>("On", toggle.transform).gameObject;
        toggle.offStateGO = Add<tk2dSprite>("Off", toggle.transform).gameObject;
        return toggle;
    }

    private static Car MakeCar(string name, Transform road, float y, float speed, Car other)
    {
        var car = Add<Car>(name, road);
        car.transform.localPosition = new Vector3(0f, y, 0f);
        car.Speed = speed;
        car.Length = 1f;
        car.MinDist = 0.5f;
        car.Other = other;
        car.gameObject.AddComponent<tk2dSprite>();
        return car;
    }
}
