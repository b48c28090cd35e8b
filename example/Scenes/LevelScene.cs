/*
 * Builds a level scene by creating its objects in the order the scene holds them: services, the
 * map, the interface windows, the stamps, the level controller, birds and, for levels 1 to 3, a
 * tutorial. DesignerStamps supplies the stamp placements. Build turns each shape with Turn,
 * presses it onto the generated board through the generator's UseStamp and records it in
 * UsedStamps; Moves is set to the number of placements. Shapes also become the masks of the nine
 * Stamp objects. Where the scene needs specific objects, fields are set before SceneBuilder.Fill
 * runs, so Fill only creates the ones still unset.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Controllers.Game;
using Assets.Scripts.Controllers.Interface;
using UnityEngine;
using static SceneBuilder;

/// <summary>
/// The "Level N" scenes (1..64): what a level scene file holds, in the order the file holds it.
/// The board is made with the game's own MapGenerator, as a designer makes it in the editor.
/// </summary>
public static class LevelScene
{
    /// <summary>Stamp shapes (scene data), rows top first, for Stamp1..Stamp9.</summary>
    public static readonly int[][][] Shapes =
    {
        new[] { new[] { 0, 1, 0 }, new[] { 1, 1, 1 }, new[] { 0, 1, 0 } }, // plus
        new[] { new[] { 1, 0 }, new[] { 1, 0 }, new[] { 1, 1 } },          // L
        new[] { new[] { 1, 1, 1 }, new[] { 1, 1, 1 }, new[] { 1, 1, 1 } }, // square
        new[] { new[] { 1, 1, 1 }, new[] { 0, 1, 0 } },                    // T
        new[] { new[] { 1, 0, 1 }, new[] { 0, 1, 0 }, new[] { 1, 0, 1 } }, // X
        new[] { new[] { 1, 1 }, new[] { 1, 1 } },                          // small square
        new[] { new[] { 1, 1, 1 } },                                       // bar
        new[] { new[] { 1, 1, 0 }, new[] { 0, 1, 1 } },                    // Z
        new[] { new[] { 1, 0, 0 }, new[] { 1, 1, 0 }, new[] { 1, 1, 1 } }, // stairs
    };

    /// <summary>The designer's stamps of a level: cell, stamp and rotation.</summary>
    public static List<(int X, int Y, Stamps Stamp, int Rotation)> DesignerStamps(int level)
    {
        // Levels 1 to 3 have fixed placements. The level 1 cell (17, 18) is also the one its
        // tutorial points at.
        if (level == 1) return new List<(int, int, Stamps, int)> { (17, 18, Stamps.Stamp1, 0) };
        if (level == 2) return new List<(int, int, Stamps, int)> { (8, 12, Stamps.Stamp4, 180), (15, 22, Stamps.Stamp9, 90) };
        if (level == 3) return new List<(int, int, Stamps, int)> { (11, 16, Stamps.Stamp2, 90) };
        // Other levels derive from the level number: 2 + level % 2 placements. X lies in 3..20, Y
        // in 8..27, and stamp and rotation cycle. For level 4, i = 0 gives (13, 8), Stamps value 4
        // and 0 degrees; i = 1 gives (19, 17), value 8 and 90 degrees.
        return Enumerable.Range(0, 2 + level % 2).Select(i => (3 + (level * 7 + i * 6) % 18, 8 + (level * 5 + i * 9) % 20,
            (Stamps)((level + 4 * i) % 9), 90 * ((level + i) % 4))).ToList();
    }

    public static bool Build(int level)
    {
        var designer = DesignerStamps(level);

        var scenes = Add<ScenesController>("ScenesController");
        scenes.CurrentLevelIndex = level;
        // SceneAt puts a story before the level at a story index. Level 2 leads to SceneAt(3) =
        // "Story 2", and the last level leads to the ending story.
        scenes.NextSceneName = level == 64 ? "Story 17" : Host.SceneAt(level + 1);

        var analytics = Add<SeasonsAnalyticsController>("Analytics");
        // The analytics component sits on the controller's own object and is linked directly.
        analytics.GoogleAnalytics = analytics.gameObject.AddComponent<GoogleAnalyticsV4>();
        var purchaser = Add<Purchaser>("Purchaser");

        // The map: controller settings, then the board as the editor's generator makes it.
        var map = Add<MapController>("Map");
        var generator = map.gameObject.AddComponent<MapGenerator>();
        // Map and generator share one atlas and one tile parent, so tiles the generator makes are
        // the ones the map holds.
        map.TilesAtlas = generator.TileAtlas = Add<tk2dSpriteCollectionData>("TilesAtlas", map.transform);
        map.TilesHolder = generator.TilesHolder = Create("Tiles", map.transform).transform;
        // One move is allowed per designer placement.
        map.Moves = designer.Count;
        map.Undos = 3;
        map.HelpEnabled = level > 3;
        map.HelpCounter = 3;
        map.HelpStampUsageCounter = 2;
        map.RotateEnabled = true;
        map.WinCondition = 0.8f;
        // Stamp types are listed once each, even when a level places the same type twice.
        map.Stamps = designer.Select(d => d.Stamp).Distinct().ToList();
        map.UsedStamps = new List<Vector4>();
        generator.SizeX = 24;
        generator.SizeY = 36;
        generator.TileSizeX = generator.TileSizeY = 64;
        generator.PixelsPerMeter = 100;
        // Each block of eight levels gets the next phase: levels 1 to 8 use phase 0, 9 to 16 phase
        // 1, and 57 to 64 phase 7. That matches the '1' to '8' digits that Show prints.
        generator.GenerateMapGrid((Phases)((level - 1) / 8));
        // Every tile is locked, then one block is reopened. Only tiles left unlocked receive trees
        // below.
        generator.LockAll();
        generator.Unlock(1, 23, 5, 31);
        for (int i = 0; i < map.MapTiles.Length; i++)
        {
            var tile = map.MapTiles[i];
            if (tile.IsLock) continue;
            var tree = Add<Tree>("Tree", tile.transform);
            tree.transform.localPosition = new Vector3(0, 0, -0.5f);
            tree.TreeSprite = tree.gameObject.AddComponent<tk2dSprite>();
            // i * 7 % 9 lies in 0..8, so the start rotation spans -4..4. Tile 5 gives 35 % 9 - 4 =
            // 4.
            tree.InitRotation = i * 7 % 9 - 4;
            tree.RotateAngle = 2 + i % 3;
            tree.Move = new Vector2(0.02f, 0);
            tile.Tree = tree;
        }
        // A small hill, two steps high.
        generator.SetHeight(1, Cells(map, 4, 10, 5, 5));
        // This block sits inside the first one (both are centred on cell (6, 12)), so its cells
        // receive the height twice.
        generator.SetHeight(1, Cells(map, 5, 11, 3, 3));
        foreach (var d in designer)
        {
            var mask = Turn(Shapes[(int)d.Stamp], d.Rotation);
            // The shape is centred on its cell. A 3x3 shape at (17, 18) covers columns 16..18 and
            // rows 17..19, while a two-row shape covers rows Y - 1 and Y.
            int top = d.Y - mask.Length / 2, left = d.X - mask[0].Length / 2;
            var covered = new List<Object>();
            for (int y = 0; y < mask.Length; y++)
                for (int x = 0; x < mask[0].Length; x++)
                    if (mask[y][x] == 1) covered.Add(map.GetMapTile(left + x, top + y).gameObject);
            generator.UseStamp(1, covered.ToArray());
            // The stamp is stored one-based, so Stamps value 0 is recorded as 1, alongside cell
            // and rotation.
            map.UsedStamps.Add(new Vector4(d.X, d.Y, (int)d.Stamp + 1, d.Rotation));
        }

        // The interface: blackout and dimmer, then the windows as the UIController's children.
        var ui = Fill(Add<UIController>("UI"));
        // Fill has just created the dimmer. It is made transparent and hidden, as MainMenuScene
        // sets it up.
        ui.DimmerSprite.color = new Color(1, 1, 1, 0);
        ui.DimmerSprite.gameObject.SetActive(false);
        var board = GameBoard(ui.transform);
        Window<PauseWindowController>(ui.transform);
        Window<GameOverWindowController>(ui.transform);
        Window<HelpUsRateWindowController>(ui.transform);
        Window<GameDonateWindowController>(ui.transform, purchaser);

        // Stamps are created after the board window, so they come later in creation order.
        var stamps = Add<StampsController>("Stamps");
        stamps.Stamps = Enumerable.Range(0, 9).Select(i =>
        {
            var stamp = Add<Stamp>("Stamp" + (i + 1), stamps.transform);
            stamp.StampType = (Stamps)i;
            // Each stamp gets its own copy of the rows, so a change to one stamp's mask does not
            // reach Shapes or the other stamps.
            stamp.Mask = Shapes[i].Select(row => row.ToArray()).ToArray();
            return stamp;
        }).ToList();
        stamps.StampDragItem = Add<tk2dUIDragItem>("StampDragItem", stamps.transform);
        // The drag item sits at local z -5, and Host.Drag keeps this depth when it moves the item.
        stamps.StampDragItem.transform.localPosition = new Vector3(0, 0, -5);
        stamps.StampSprite = Add<tk2dSprite>("StampSprite", stamps.StampDragItem.transform);
        stamps.StampSprite.gameObject.AddComponent<tk2dUIUpDownButton>();
        stamps.StampSprite.gameObject.SetActive(false);
        stamps.StampLabel = Add<tk2dTextMesh>("StampLabel", stamps.StampSprite.transform);
        stamps.StampHintSprite = Add<tk2dSprite>("StampHintSprite", stamps.transform);
        // Show prints the hint only while this object is active.
        stamps.StampHintSprite.gameObject.SetActive(false);

        Fill(Add<MainLevelController>("MainLevel"));

        var birds = Add<BirdsController>("Birds");
        birds.BirdsPoolTransform = Create("BirdsPool", birds.transform).transform;
        birds.Birds = new List<Bird>();
        // Three birds are pooled, each starting inactive, under a separate pool parent.
        birds.BirdsPool = Enumerable.Range(1, 3).Select(i =>
        {
            var bird = Add<Bird>("Bird" + i, birds.BirdsPoolTransform);
            bird.Sprite = bird.gameObject.AddComponent<tk2dSprite>();
            bird.Animator = bird.gameObject.AddComponent<tk2dSpriteAnimator>();
            bird.Speed = 1.5f;
            bird.MaximumCurveRadius = 20;
            bird.gameObject.SetActive(false);
            return bird;
        }).ToList();
        // Two spawn boxes stand at x -10 and 10, each 30 units tall.
        birds.Spawns = new[] { -10f, 10f }.Select(x =>
        {
            var box = Add<BoxCollider>("Spawn", birds.transform);
            box.transform.localPosition = new Vector3(x, 0, 0);
            box.size = new Vector3(1, 30, 1);
            return box;
        }).ToList();
        birds.SpawnInterval = 4;
        birds.SpawnProbability = 0.5f;

        if (level == 1)
        {
            var tutorial = Tutorial<Level1TutorialController>();
            tutorial.StampToggleButton = board.Stamp1ToggleButton.gameObject;
            tutorial.FinishButton = board.FinishButton.gameObject;
            tutorial.HandMainObject = Create("Hand", tutorial.transform);
            tutorial.Hand = tutorial.HandMainObject.AddComponent<tk2dSprite>();
            tutorial.HandAnimator = tutorial.HandMainObject.AddComponent<tk2dSpriteAnimator>();
            tutorial.Border = Add<tk2dSprite>("Border", tutorial.HandMainObject.transform);
            // The target is the level 1 designer cell, with z taken from the drag item so it lies
            // in the item's plane.
            var target = map.GetMapTile(17, 18).transform.position;
            tutorial.Target = new Vector3(target.x, target.y, stamps.StampDragItem.transform.position.z);
        }
        else if (level == 2)
        {
            var tutorial = Tutorial<Level2TutorialController>();
            tutorial.StampToggleButton1 = board.Stamp1ToggleButton.gameObject;
            tutorial.StampToggleButton2 = board.Stamp2ToggleButton.gameObject;
            tutorial.RotateButton = board.RotateRightButton.gameObject;
        }
        else if (level == 3)
        {
            var tutorial = Tutorial<Level3TutorialController>();
            tutorial.StampToggleButton = board.Stamp1ToggleButton.gameObject;
            tutorial.RotateButton = board.RotateRightButton.gameObject;
        }
        return true;
    }

    /// <summary>The tile objects of a block of cells, as the designer selects them.</summary>
    private static Object[] Cells(MapController map, int x, int y, int width, int height)
    {
        // Rows run outermost, so Cells(map, 4, 10, 5, 5) yields 25 tiles from row 10, columns
        // 4..8, through row 14.
        return Enumerable.Range(y, height).SelectMany(row => Enumerable.Range(x, width)
            .Select(col => (Object)map.GetMapTile(col, row).gameObject)).ToArray();
    }

    /// <summary>A shape as the designer sees it turned clockwise by the rotation (the stamp sprite turns by -rotation).</summary>
    private static int[][] Turn(int[][] mask, int rotation)
    {
        // Each pass turns the shape a quarter clockwise: columns become rows, and new[y][x] =
        // old[rows - 1 - x][y]. The L {{1,0},{1,0},{1,1}} turns into {{1,1,1},{1,0,0}}. Rotations
        // below 90 make no pass.
        for (int r = 0; r < rotation / 90; r++)
            mask = Enumerable.Range(0, mask[0].Length)
                .Select(y => Enumerable.Range(0, mask.Length).Select(x => mask[mask.Length - 1 - x][y]).ToArray()).ToArray();
        return mask;
    }

    private static T Window<T>(Transform ui, Purchaser purchaser = null) where T : InterfaceWindowController
    {
        // The object is named after the type without "Controller", so PauseWindowController
        // becomes "PauseWindow".
        var window = Add<T>(typeof(T).Name.Replace("Controller", ""), ui);
        if (window is DonateWindowController donate) donate.Purchaser = purchaser;
        // The purchaser is set before Fill, so Fill does not add a new one.
        Fill(window);
        window.WindowPivotStartPosition = new Vector3(0, -20, 0);
        window.WindowPivotEndPosition = Vector3.zero;
        return window;
    }

    private static GameBoardWindowController GameBoard(Transform ui)
    {
        var board = Add<GameBoardWindowController>("GameBoardWindow", ui);
        board.TopBarAnchor = Add<tk2dCameraAnchor>("TopBar", board.transform);
        // The top bar starts at offset 150. The bottom bar and finish anchor start at -240, which
        // Show reads as hidden.
        board.TopBarAnchor.AnchorOffsetPixels = new Vector2(0, 150);
        board.BottomBarAnchor = Add<tk2dCameraAnchor>("BottomBar", board.transform);
        board.BottomBarAnchor.AnchorOffsetPixels = new Vector2(0, -240);
        board.FinishButtonAnchor = Add<tk2dCameraAnchor>("FinishButtonAnchor", board.transform);
        board.FinishButtonAnchor.AnchorOffsetPixels = new Vector2(0, -240);
        board.FinishButton = Add<tk2dUIUpDownButton>("FinishButton", board.FinishButtonAnchor.transform);

        var top = board.TopBarAnchor.transform;
        board.MovesLabel = Add<tk2dTextMesh>("MovesLabel", top);
        board.ScreenInfo = Add<tk2dTextMesh>("ScreenInfo", ui); // the caption shows over the rewind, before the window opens
        Add<tk2dUIUpDownButton>("PauseButton", top);
        board.UndoButton = Add<tk2dUIUpDownButton>("UndoButton", top);
        board.HelpButton = Add<tk2dUIUpDownButton>("HelpButton", top);
        // At local y 3 the help button counts as hidden for Show, which lists it only below 0.5.
        board.HelpButton.transform.localPosition = new Vector3(2, 3, 0);
        board.HelpButtonCollider = board.HelpButton.gameObject.AddComponent<BoxCollider>();
        // Sets six controller fields by name, HelpButtonUpBackground through
        // HelpButtonDownIconRed, each to a new sprite under the help button.
        foreach (var state in new[] { "Up", "Down" })
            foreach (var part in new[] { "Background", "Icon", "IconRed" })
                typeof(GameBoardWindowController).GetField("HelpButton" + state + part)
                    .SetValue(board, Add<tk2dSprite>(state + part, board.HelpButton.transform));

        // Stamp toggles: on and off state objects, each holding a background and an icon (the last sprite).
        for (int i = 1; i <= 5; i++)
        {
            var toggle = Add<tk2dUIToggleButton>("Stamp" + i + "ToggleButton", board.BottomBarAnchor.transform);
            toggle.onStateGO = Create("On", toggle.transform);
            toggle.offStateGO = Create("Off", toggle.transform);
            foreach (var state in new[] { toggle.onStateGO, toggle.offStateGO })
            {
                Add<tk2dSprite>("Background", state.transform);
                Add<tk2dSprite>("Icon", state.transform);
            }
            // With its on state inactive, each toggle starts out showing off.
            toggle.onStateGO.SetActive(false);
            // Children come back in creation order, so off[0] is the background and off[1] the
            // icon.
            var off = toggle.offStateGO.GetComponentsInChildren<tk2dSprite>();
            // The controller fields are named by index, Stamp1ToggleButton through
            // Stamp5ToggleButton.
            typeof(GameBoardWindowController).GetField("Stamp" + i + "ToggleButton").SetValue(board, toggle);
            typeof(GameBoardWindowController).GetField("Stamp" + i + "OffBackground").SetValue(board, off[0]);
            typeof(GameBoardWindowController).GetField("Stamp" + i + "OffIcon").SetValue(board, off[1]);
        }
        board.RotateRightButton = Add<tk2dUIUpDownButton>("RotateRightButton", board.BottomBarAnchor.transform);
        // Fill runs last, so it keeps the objects set above and creates only the fields still
        // empty.
        return Fill(board);
    }

    private static T Tutorial<T>() where T : TutorialController
    {
        var tutorial = Add<T>("Tutorial");
        // Show compares this indicator's x with the tutorial's GameObject fields to report what it
        // points at.
        tutorial.ButtonIndicator = Add<tk2dSprite>("ButtonIndicator", tutorial.transform);
        return tutorial;
    }
}
