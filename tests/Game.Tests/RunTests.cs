/*
 * Drives whole runs of a play scene through the engine loop. Each test opens a level, taps blocks
 * into the program, presses Start and waits for the start button's reset state. It then checks the
 * character's position, the animator triggers, the picked chips and the game record. The static
 * helpers read the builder's first character and the map model at a cell, so every check sees live
 * scene objects. Handlers added to the start button's static highlight event are removed in
 * finally, since a static event outlives the scene. Every test ends by requiring an empty engine
 * error log.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Running a program, reset and speed, and the rules of the run.</summary>
public class RunTests : GameTest
{
    static BoxCharacter Character(PlayScene scene)
    {
        // Only the first character is read; these levels are driven as having one.
        return scene.Builder.characters[0].characterCell;
    }

    static BoxChip Chip(PlayScene scene, float x, float y, float z)
    {
        return scene.Builder.GetMapModel(new Vector3(x, y, z)).chipCell;
    }

    static List<string> Triggers(PlayScene scene)
    {
        // The inner animator's log keeps every trigger in the order it was set, idle ones
        // included, so tests filter it or test membership.
        return Character(scene).animator.animator.TriggerLog;
    }

    static void Start(PlayScene scene)
    {
        EngineLoop.Run(() => scene.StartBtn.StartBtnClick());
    }

    /// <summary>Runs until the run has ended, won (success) or lost (reset icon).</summary>
    static void RunToEnd(PlayScene scene)
    {
        // Both a win and a loss end in the reset state, so callers tell them apart by picked chips
        // and triggers.
        RunUntil(() => scene.StartBtn.CheckState(RunStateType.reset));
    }

    [Fact]
    public void RunsProgramToWin()
    {
        PlayScene scene = PlayScene.Open("1-3");
        // Start on an empty program shows the toast with text 59 and leaves the state ready
        // instead of running.
        Start(scene);
        Assert.Contains(Object.FindObjectsOfType<ToastView>(), t => t.content == LanguageManager.Instance.Get(59));
        Assert.True(scene.StartBtn.CheckState(RunStateType.isReady));

        scene.Tap("move", "rotate R", "move", "move");
        List<int> lit = new List<int>();
        start_btn.OnHightLightChangeEvent onLit = lit.Add;
        start_btn.OnHightLightChange += onLit;
        try
        {
            Start(scene);
            Assert.True(scene.StartBtn.CheckState(RunStateType.isRunning));
            Assert.False(start_btn.IsCanDrag);
            RunToEnd(scene);
        }
        finally
        {
            start_btn.OnHightLightChange -= onLit;
        }

        // The End is picked by touch as the last move comes in.
        Assert.True(Chip(scene, 2, 1, 2).isPicked);
        Assert.True(Chip(scene, 3, 1, 2).isPicked);
        // The position is waited for rather than asserted at once, as the last step may still be
        // playing when the state turns to reset.
        RunUntil(() => Character(scene).transform.localPosition == new Vector3(3, 1, 2));
        Assert.Equal(scene.Main.blockList.Select(b => b.blockID).Append(1), lit);
        // After a win every button of the start button is disabled.
        Assert.All(scene.StartBtn.m_buttonArr, b => Assert.False(b.interactable));
        GameRecordController record = scene.Workspace.GameRecordController;
        // Counts follow the program move, rotate R, move, move: three moves and one right turn.
        Assert.Equal("{\"move\":3,\"left\":0,\"right\":1,\"jump\":0}", record.GetActionsData().ToJson());
        Assert.Equal(3, (int)record.GetBlocklysData()["move"]);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void LosesAtWallThenStopsWhileRunning()
    {
        PlayScene scene = PlayScene.Open("1-2");
        scene.Tap("move", "move", "move");
        Start(scene);
        RunToEnd(scene);

        // The second and third moves bump into the step: the program ends off the End.
        Assert.Equal(new Vector3(1, 1, 2), Character(scene).transform.localPosition);
        Assert.Equal(new[] { "walk", "walk_error_wall", "walk_error_wall", "failure" },
            Triggers(scene).Where(t => t != "in" && t != "look_around_idle"));
        Assert.False(Chip(scene, 1, 2, 4).isPicked);
        Assert.True(scene.Guide.gameObject.activeSelf);
        Assert.True(start_btn.IsCanDrag);

        // Start on the reset icon rebuilds the world and keeps the program.
        Start(scene);
        Assert.True(scene.StartBtn.CheckState(RunStateType.isReady));
        // The character is rebuilt, so its animator is waited for before reading it.
        RunUntil(() => Character(scene).animator != null);
        Assert.Equal(new Vector3(1, 1, 1), Character(scene).transform.localPosition);
        // The three tapped blocks survive the rebuild.
        Assert.Equal(3, scene.StartBtn.blocksAmount());

        // Start while running stops the run.
        Start(scene);
        // Ten frames into the run, a second Start stops it; a hundred more frames show no step
        // still pending, with the character back at the start.
        EngineLoop.Frames(10);
        Start(scene);
        Assert.True(scene.StartBtn.CheckState(RunStateType.isReady));
        EngineLoop.Frames(100);
        Assert.True(scene.StartBtn.CheckState(RunStateType.isReady));
        Assert.Equal(new Vector3(1, 1, 1), Character(scene).transform.localPosition);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ResetsAndTogglesSpeed()
    {
        // gameSpeed is static and shared by all tests, so it is forced to 1 here and restored in
        // finally.
        GameController.gameSpeed = 1;
        try
        {
            PlayScene scene = PlayScene.Open("1-3");
            scene.Tap("rotate L", "move");
            Start(scene);
            RunToEnd(scene);
            // The move would leave the map: the character stays, and the run is lost.
            Assert.Equal(new Vector3(1, 1, 1), Character(scene).transform.localPosition);
            Assert.Contains("walk_error", Triggers(scene));

            // Index 3 of the start button's buttons is the speed toggle.
            Button speed = scene.StartBtn.m_buttonArr[3];
            // Each press flips 1 to 2 or 2 to 1, changing the icon sprite and the live animator's
            // speed together.
            speed.onClick.Invoke();
            Assert.Equal(2, GameController.gameSpeed);
            Assert.Equal("speed2", speed.transform.Find("Image").GetComponent<Image>().sprite.name);
            Assert.Equal(2, Character(scene).animator.animator.speed);

            // Reset: the world is rebuilt from the level, the state is ready, the program cleared.
            BoxCharacter old = Character(scene);
            scene.ResetBtn.ResetBtnClick();
            Assert.True(scene.StartBtn.CheckState(RunStateType.isReady));
            // Unlike Start on the reset icon, ResetBtnClick clears the program: no blocks, and the
            // used-block count reads "0".
            Assert.Equal(0, scene.StartBtn.blocksAmount());
            Assert.Equal("0", scene.BlockUsed.GetComponentInChildren<Text>().text);
            // The new character is ready once it exists and faces forward.
            RunUntil(() => Character(scene) != old && Character(scene).faceVector == Vector3.forward);
            Assert.Equal(new Vector3(1, 1, 1), Character(scene).transform.localPosition);
            Assert.False(Chip(scene, 2, 1, 2).isPicked);
            // The rebuilt character takes the current speed, 2, straight away.
            Assert.Equal(2, Character(scene).animator.animator.speed);

            speed.onClick.Invoke();
            Assert.Equal(1, GameController.gameSpeed);
            Assert.Equal("speed1", speed.transform.Find("Image").GetComponent<Image>().sprite.name);
            Assert.Equal(1, Character(scene).animator.animator.speed);
            // The character destroyed by the reset no longer follows the speed button.
            Assert.Equal(2, old.animator.animator.speed);
            Assert.Empty(EngineLoop.Errors);
        }
        finally
        {
            GameController.gameSpeed = 1;
        }
    }

    [Fact]
    public void TeleportsBetweenPairedTransfers()
    {
        PlayScene scene = PlayScene.Open("2-3");
        // Transfers are paired through relation, each naming the other's cell: (1,0,3) and
        // (5,0,1).
        Assert.Equal(new Vector3(5, 0, 1), scene.Builder.GetMapModel(new Vector3(1, 0, 3)).relation);
        Assert.Equal(new Vector3(1, 0, 3), scene.Builder.GetMapModel(new Vector3(5, 0, 1)).relation);

        // repeat (twice) { move, move }: the second move lands on transfer 1, which sends the
        // character to transfer 2, and two more moves reach the End.
        scene.Tap("repeat");
        // Clicking the repeat block's inner part puts the next taps into its body.
        PlayScene.Inner(PlayScene.Blocks(scene.Main)[0]).GetComponent<Button>().onClick.Invoke();
        scene.Tap("move", "move");
        Start(scene);
        RunToEnd(scene);
        Assert.True(Chip(scene, 5, 1, 3).isPicked);
        // Two passes of two moves give four moves, one loop block and one transfer.
        Assert.Equal(1, (int)scene.Workspace.GameRecordController.GetBehaviorData()["transfer"]);
        Assert.Equal(1, (int)scene.Workspace.GameRecordController.GetBlocklysData()["loop"]);
        Assert.Equal(4, (int)scene.Workspace.GameRecordController.GetActionsData()["move"]);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void EndOpensOnlyOnceChipsArePicked()
    {
        PlayScene scene = PlayScene.Open("1-3");
        // The End moved onto the first step, before the chip.
        scene.Config.gameModel.blocks.Find(b => b.name == "Event_End").position = new Vector3(1, 1, 2);
        scene.ResetBtn.ResetBtnClick(false);
        RunUntil(() => Character(scene).faceVector == Vector3.forward);
        BoxChip end = Chip(scene, 1, 1, 2);
        // The End stays inactive while the chip is unpicked.
        Assert.False(end.isActive);

        scene.Tap("move", "rotate R", "move", "move");
        Start(scene);
        RunToEnd(scene);
        // The first move lands on the still inactive End, counted once; the chip picked later
        // activates it, but the run ends off it, so it is lost.
        Assert.Equal(1, (int)scene.Workspace.GameRecordController.GetBehaviorData()["unactiveEnd"]);
        Assert.True(Chip(scene, 2, 1, 2).isPicked);
        Assert.True(end.isActive);
        Assert.False(end.isPicked);
        Assert.Contains("failure", Triggers(scene));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ChecksStandingColourAndTurns()
    {
        PlayScene scene = PlayScene.Open("2-2");
        BoxCharacter box = Character(scene);
        // if_stand_in: condition 0 is Red, 1 is Blue; plain ground and no ground are neither.
        var cases = new (Vector3 at, bool red, bool blue)[]
        {
            (new Vector3(1, 1, 3), true, false), (new Vector3(1, 1, 2), false, true),
            (new Vector3(1, 1, 1), false, false), (new Vector3(0, 1, 0), false, false),
        };
        foreach (var c in cases)
        {
            // The character is placed by setting its position directly; CheckIfStandIn reads the
            // cell under it, and (0,1,0) has no ground.
            box.transform.localPosition = c.at;
            Assert.Equal(c.red, scene.Game.CheckIfStandIn(0, 0));
            Assert.Equal(c.blue, scene.Game.CheckIfStandIn(0, (MapModel.Type)1));
        }
        // Back to the start cell before the program runs.
        box.transform.localPosition = new Vector3(1, 1, 1);

        // Turns: each block is lit before it runs, so the facing is read there.
        scene.Tap("rotate L", "rotate L", "rotate R", "rotate R", "rotate R", "rotate R");
        List<Vector3> faces = new List<Vector3>();
        // The facing is read when each block is highlighted, before it turns. Six blocks give six
        // readings, and the extra highlight at the end gives a seventh: forward, L to left, L to
        // back, R to left, R to forward, R to right, R to back.
        start_btn.OnHightLightChangeEvent onLit = (id) => faces.Add(box.faceVector);
        start_btn.OnHightLightChange += onLit;
        try
        {
            Start(scene);
            RunToEnd(scene);
        }
        finally
        {
            start_btn.OnHightLightChange -= onLit;
        }
        Assert.Equal(new[] { Vector3.forward, Vector3.left, Vector3.back, Vector3.left, Vector3.forward, Vector3.right, Vector3.back }, faces);
        // Turns alone: 2 left, 4 right, no moves.
        Assert.Equal("{\"move\":0,\"left\":2,\"right\":4,\"jump\":0}", scene.Workspace.GameRecordController.GetActionsData().ToJson());
        Assert.Empty(EngineLoop.Errors);
    }
}
