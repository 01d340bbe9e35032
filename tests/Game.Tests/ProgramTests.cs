/*
 * These tests drive the play scene's block editor through the PlayScene helpers: open a level, tap
 * toolbox blocks into the selected panel and drag blocks to screen points. They then check the
 * block names per panel, the used-block counter and the blocks' parameters. Input touches and the
 * static BlockDraggingData.isDragging flag are shared engine state, so a test sets touches and
 * clears them before later steps. Each test ends by requiring that EngineLoop recorded no errors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProgramTests : GameTest
{
    /// <summary>
    /// Reads the counter from the first Text under BlockUsed, so it is compared as a string.
    /// </summary>
    static string Used(PlayScene scene)
    {
        return scene.BlockUsed.GetComponentInChildren<Text>().text;
    }

    // Blocks tapped in the toolbox go to the selected panel, a dragged one is inserted where
    // it is dropped, and one dropped outside every panel is deleted; the counter follows. A second
    // finger, or a running program, stops a drag.
    [Fact]
    public void WritesProgramWithTapsAndDrags()
    {
        PlayScene scene = PlayScene.Open("2-1");
        scene.Tap("move", "jump");
        List<ToolboxItem> blocks = PlayScene.Blocks(scene.Main);
        // The drop point lies between the first two blocks, so rotate L lands second.
        scene.Drag(scene.ToolboxItem("rotate L"), PlayScene.Between(blocks[0], blocks[1]), scene.Main);
        Assert.Equal("move,rotate L,jump", PlayScene.Names(scene.Main));
        Assert.Equal("3", Used(scene));

        // Fetched again because the earlier list predates the insertion.
        blocks = PlayScene.Blocks(scene.Main);
        // A drop at (50, 50) with no panel falls outside every panel, which deletes the block.
        scene.Drag(blocks[0], new Vector2(50, 50), null);
        Assert.Equal("rotate L,jump", PlayScene.Names(scene.Main));
        // Checks that the deleted block's GameObject is gone from the panel as well as from the
        // names.
        Assert.Equal(2, scene.Main.transform.childCount);
        Assert.Equal("2", Used(scene));

        // Two began touches make a second finger, so this drag must not start.
        Input.SetTouches(new Touch(0, new Vector2(10, 10), TouchPhase.Began), new Touch(1, new Vector2(20, 20), TouchPhase.Began));
        PlayScene.Blocks(scene.Main)[0].OnBeginDrag(new UnityEngine.EventSystems.PointerEventData(null));
        Assert.False(BlockDraggingData.isDragging);
        PlayScene.Blocks(scene.Main)[0].OnEndDrag(new UnityEngine.EventSystems.PointerEventData(null));
        // Touches are cleared and frames run so that the aborted drag leaves both blocks in place.
        Input.SetTouches();
        EngineLoop.Frames(2);
        Assert.Equal(2, PlayScene.Blocks(scene.Main).Count);

        // With the program running, the drag below must leave the order unchanged.
        EngineLoop.Run(() => scene.StartBtn.StartBtnClick());
        scene.Drag(PlayScene.Blocks(scene.Main)[0], new Vector2(50, 50), null);
        Assert.Equal("rotate L,jump", PlayScene.Names(scene.Main));
        Assert.Empty(EngineLoop.Errors);
    }

    // Order by position: a block dragged within its panel lands where it is dropped. Repeat and if
    // blocks get their own panel one level deeper, named like the block (repeatFunc/ifFunc + id),
    // which the toolbox then fills; tapping a panel selects it again.
    [Fact]
    public void ReordersAndNestsByPosition()
    {
        PlayScene scene = PlayScene.Open("2-2");
        scene.Tap("move", "jump", "rotate R");
        List<ToolboxItem> blocks = PlayScene.Blocks(scene.Main);
        scene.Drag(blocks[2], PlayScene.Between(blocks[0], blocks[1]), scene.Main);
        Assert.Equal("move,rotate R,jump", PlayScene.Names(scene.Main));
        blocks = PlayScene.Blocks(scene.Main);
        // Between a block and null means after the last block.
        scene.Drag(blocks[0], PlayScene.Between(blocks[2], null), scene.Main);
        Assert.Equal("rotate R,jump,move", PlayScene.Names(scene.Main));

        scene.Tap("repeat");
        // Index 3, because three blocks precede the newly tapped repeat.
        ToolboxItem repeat = PlayScene.Blocks(scene.Main)[3];
        CodePanel loop = PlayScene.Inner(repeat);
        Assert.StartsWith("repeatFunc", repeat.item.blockName);
        Assert.Equal(repeat.item.blockName, loop.panelName);
        // Main is level 0, so the repeat's panel is 1 and the if inside it is 2.
        Assert.Equal(1, loop.panelIndex);
        Assert.Same(scene.Main, loop.parentCodePanel);

        // The repeat's inner panel is now selected, so this move goes into the loop.
        scene.Tap("move");
        scene.Drag(scene.ToolboxItem("if"), PlayScene.Between(PlayScene.Blocks(loop)[0], null), loop);
        ToolboxItem check = PlayScene.Blocks(loop)[1];
        CodePanel branch = PlayScene.Inner(check);
        Assert.StartsWith("ifFunc", branch.panelName);
        Assert.Equal(check.item.blockName, branch.panelName);
        Assert.Equal(2, branch.panelIndex);
        scene.Tap("jump");
        Assert.Equal("jump", PlayScene.Names(branch));

        // Clicking Main's button selects it again for the next tap.
        scene.Main.GetComponent<Button>().onClick.Invoke();
        scene.Tap("move");
        // Nested blocks appear in their parent panel under their blockName only.
        Assert.Equal("rotate R,jump,move," + repeat.item.blockName + ",move", PlayScene.Names(scene.Main));
        Assert.Equal("move," + check.item.blockName, PlayScene.Names(loop));
        Assert.Equal(3, scene.StartBtn.targetPanels.Count);
        // 8 = 5 blocks in Main + 2 in the loop + 1 in the branch.
        Assert.Equal("8", Used(scene));
        Assert.Empty(EngineLoop.Errors);
    }

    // The repeat count (picker option or scroll, 2..12) and the if condition (popup) are written
    // into each block's BlocklyItem.parameters; the pool hands the same block objects back on each
    // refresh and keeps none left over.
    [Fact]
    public void SetsRepeatAndIfParametersPerBlock()
    {
        PlayScene scene = PlayScene.Open("2-2");
        // Main is reselected after each tap so that the next block lands in Main, not in the new
        // inner panel.
        foreach (string kind in new[] { "repeat", "if", "if" })
        {
            scene.Tap(kind);
            scene.Main.GetComponent<Button>().onClick.Invoke();
        }
        List<ToolboxItem> blocks = PlayScene.Blocks(scene.Main);
        RepeatItem repeat = (RepeatItem)blocks[0];
        IfItem first = (IfItem)blocks[1], second = (IfItem)blocks[2];
        // A new repeat block starts with a count of 2.
        Assert.Equal(2, repeat.item.parameters);

        repeat.ShowButton.onClick.Invoke();
        EngineLoop.Frames(2);
        System.Array.Find(GameObject.FindObjectsOfType<ScrollSelectOption>(), o => o.Text.text == "5").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(5, scene.Main.blockList[0].parameters);
        Assert.Equal("5", repeat.repeatTimeBtn.GetComponentInChildren<Text>().text);
        ScrollDragHandler scroll = GameObject.FindObjectOfType<ScrollDragHandler>();
        // Scroll positions past both ends clamp the count: -1 gives 12 and 2 gives 2.
        foreach (float to in new[] { -1f, 2f })
        {
            scroll.OnBeginDrag(null);
            scroll.GetComponent<ScrollRect>().verticalNormalizedPosition = to;
            scroll.OnEndDrag(null);
            Assert.Equal(to < 0 ? 12 : 2, repeat.item.parameters);
        }

        first.ShowButton.onClick.Invoke();
        EngineLoop.Frame();
        // The second selection button writes 1 and the first writes 0.
        first.btnSelect.selectionBtn2.onClick.Invoke();
        second.ShowButton.onClick.Invoke();
        second.btnSelect.selectionBtn1.onClick.Invoke();
        Assert.Equal(new[] { 1, 0 }, new[] { scene.Main.blockList[1].parameters, scene.Main.blockList[2].parameters });

        // After the move, blockList reads repeat, second, first, and each value moves with its
        // block.
        scene.Drag(first, PlayScene.Between(second, null), scene.Main);
        Assert.Equal(new[] { 0, 1 }, new[] { scene.Main.blockList[1].parameters, scene.Main.blockList[2].parameters });
        Assert.Equal(0, second.item.parameters);

        blocks = PlayScene.Blocks(scene.Main);
        scene.Tap("move");
        // The refresh after this tap reuses the same first three block objects.
        Assert.Equal(blocks, PlayScene.Blocks(scene.Main).GetRange(0, 3));
        Assert.Equal(0, GameObject.Find("ObjectPool(Clone)").transform.childCount);
        Assert.Empty(EngineLoop.Errors);
    }
}
