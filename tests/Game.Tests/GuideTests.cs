using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class GuideTests : GameTest
{
    static PlayScene Open(string level)
    {
        PlayScene scene = PlayScene.Open(level);
        GameManager.Instance.SelectLanguage = GameManager.Language.English;
        EngineLoop.Frame();
        return scene;
    }

    static string Shown(PlayScene scene)
    {
        return scene.Guide.guideText.gameObject.activeSelf ? scene.Guide.guideText.GetComponentInChildren<Text>(true).text : null;
    }

    static Button Background(PlayScene scene)
    {
        return scene.Guide.transform.Find("BackgroundBtn").GetComponent<Button>();
    }

    [Fact]
    public void FirstLevelGuideStepsAdvanceByTapsBlocksAndTheStartButton()
    {
        PlayScene scene = Open("1-1");
        Button workspace = scene.StartBtn.m_buttonArr[4];
        scene.StartBtn.transform.localPosition = new Vector3(300, -200, 0);
        RunUntil(() => Shown(scene) == "Welcome to the block world!\nTap to continue.");
        Assert.False(workspace.interactable);

        // Text steps go on with a tap anywhere.
        Background(scene).onClick.Invoke();
        Assert.Equal("Build a program with blocks to lead the character to the goal.", Shown(scene));
        Background(scene).onClick.Invoke();

        // The drag step points the hand at the move block and waits for it; other blocks can't be added.
        Assert.Equal("Drag the move block into the workspace.", Shown(scene));
        Assert.True(scene.Guide.guideDrag.gameObject.activeSelf);
        Assert.Equal("toolbox_move", GuideDetect.dragBlock);
        Assert.False(scene.Guide.CheckCanClick());
        scene.Drag(scene.ToolboxItem("move"), new Vector2(50, 50), null);
        Assert.Equal("Drag the move block into the workspace.", Shown(scene));
        scene.Drag(scene.ToolboxItem("move"), scene.Main.transform.position, scene.Main);
        Assert.Equal("Well done! Tapping the move block adds one too.", Shown(scene));

        // Touch steps wait for a tap on the named block.
        Assert.True(scene.Guide.guideTouch.gameObject.activeSelf);
        scene.Tap("move");
        Assert.Equal("Add one more move block.", Shown(scene));
        scene.Tap("move");
        Assert.Equal("move,move,move", PlayScene.Names(scene.Main));

        // The picture step shows its model and text in place of the text panel; a tap on it goes on.
        GuidePictureItem pic = scene.Guide.guidePic;
        Assert.Null(Shown(scene));
        Assert.True(pic.gameObject.activeSelf);
        Assert.Equal("Each move block walks the character one cell forward.\nTap to continue.", pic.ImageDialogText.text);
        Assert.Equal("GuidePic_move(Clone)", pic.Blockshow.GetChild(0).name);
        pic.OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.Equal(0, pic.Blockshow.childCount);
        Assert.False(pic.gameObject.activeSelf);

        // The highlight step closes a spotlight in on the start button; a tap goes on.
        GuideHighlightItem highlight = scene.Guide.guideHighlight;
        Assert.Equal("This is the start button.", Shown(scene));
        Assert.True(highlight.gameObject.activeSelf);
        Assert.Equal(new Vector4(300, -200, 0, 0), highlight.GuideMask.GetVector("_Center"));
        Assert.Equal(600, highlight.GuideMask.GetFloat("_Silder"));
        EngineLoop.Frames(60);
        Assert.InRange(highlight.GuideMask.GetFloat("_Silder"), 150, 160);
        Background(scene).onClick.Invoke();
        Assert.False(highlight.gameObject.activeSelf);

        // The click step waits for the start button, then the guide closes and unlocks the workspace.
        Assert.Equal("Press the start button to run your program.", Shown(scene));
        Assert.True(scene.Guide.guideHighlight.FingerImage.activeSelf);
        GameObject.Find("StartBtn").GetComponent<Button>().onClick.Invoke();
        Assert.False(scene.Guide.gameObject.activeSelf);
        Assert.True(workspace.interactable);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void FailureHintsShowAtTheFirstAndFifthFailure()
    {
        PlayScene scene = Open("1-2");
        RunUntil(() => scene.StartBtn.m_buttonArr[4].interactable && scene.Builder.characters.Count == 1);
        EngineLoop.Frames(120);
        scene.Tap("move");
        for (int fail = 1; fail <= 5; fail++)
        {
            // A failed run leaves the reset state: the first press rebuilds the world, the next one runs.
            if (fail > 1)
            {
                EngineLoop.Run(() => scene.StartBtn.StartBtnClick());
                EngineLoop.Frames(120);
            }
            EngineLoop.Run(() => scene.StartBtn.StartBtnClick());
            RunUntil(() => scene.StartBtn.CheckState(RunStateType.reset), 3000);
            if (fail == 1)
            {
                Assert.Equal("Never mind, try again!\nCheck which way the character faces.", Shown(scene));
            }
            else if (fail == 5)
            {
                Assert.Equal("Stuck?\nPress the hint button to see a solution.", Shown(scene));
            }
            else
            {
                Assert.False(scene.Guide.gameObject.activeSelf);
            }
            Background(scene).onClick.Invoke();
            Assert.False(scene.Guide.gameObject.activeSelf);
        }
        Assert.Empty(EngineLoop.Errors);
    }

    // Buttons masked by any step of a guide are all freed when it ends.
    [Fact]
    public void ButtonsMaskedByEachStepAreFreedWhenTheGuideEnds()
    {
        PlayScene scene = Open("1-2");
        RunUntil(() => scene.StartBtn.m_buttonArr[4].interactable && scene.Builder.characters.Count == 1);
        Button home = scene.StartBtn.m_buttonArr[1], tips = scene.StartBtn.m_buttonArr[2];
        scene.Guide.SetGuideConfig(new System.Collections.Generic.List<GuideConfig>
        {
            new GuideConfig("", "One", "", "", "", "", "", "", "", true, "", new[] { "HomeBtn" }),
            new GuideConfig("", "Two", "", "", "", "", "", "", "", true, "", new[] { "TipsBtn" }),
        });
        Assert.Equal("One", Shown(scene));
        Assert.False(home.interactable);
        Background(scene).onClick.Invoke();
        Assert.False(tips.interactable);
        Background(scene).onClick.Invoke();
        Assert.False(scene.Guide.gameObject.activeSelf);
        Assert.True(home.interactable && tips.interactable);
    }
}
