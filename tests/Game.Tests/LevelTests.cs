using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests : GameTest
{
    // The play scene opens the level handed on by GameSceneManager: world from
    // Levels/2-2.json, character on its start, toolbox from canUseBlocks, repeat/if options, tasks.
    // A level that does not exist shows its alert.
    [Fact]
    public void OpensLevelFromItsFile()
    {
        PlayScene scene = PlayScene.Open("2-2");

        Assert.Equal("2-2", GameConfig.currentLevel);
        Assert.Equal(GameConfig.GameState.Normal, scene.Config.gameState);
        Assert.Equal(6, scene.Builder.GetAllCells().Count);
        Assert.Equal(MapModel.Type.Red, scene.Builder.GetMapModel(new Vector3(1, 0, 3)).type);
        Assert.Equal(new Vector3(1, 1, 1), scene.Builder.characters[0].position);
        Assert.NotNull(scene.Builder.characters[0].cell.GetComponentInChildren<BoxCharacterAnimator>());
        Assert.Equal(new[] { "toolbox_move", "toolbox_rotate L", "toolbox_rotate R", "toolbox_jump", "toolbox_if", "toolbox_repeat" },
                     PlayScene.Blocks(scene.Toolbox).ConvertAll(b => b.name));
        Assert.Equal(11, RepeatConfig.repeatTimes.Length);
        Assert.Equal(new List<string> { "Red", "Blue" }, IfConfig.blockCheck);
        Assert.Equal("Use an if block", scene.TaskPanel.taskTexts[0].text);
        Assert.Equal(3, scene.TaskPanel.TaskTitle.Length);
        Assert.Empty(EngineLoop.Errors);

        PlayScene missing = PlayScene.Open("9-9", false);
        RunUntil(() => GameObject.FindObjectOfType<AlertView>() != null, 200);
        Assert.Equal("关卡不存在", GameObject.FindObjectOfType<AlertView>().msg);
        Assert.False(missing.Config.LoadComplete);
    }

    // The editor's Test mode plays the model it hands on; a level of the first chapter with a
    // guide starts it once the level has loaded (the buttons come up 2 s later).
    [Fact]
    public void PlaysEditorModelAndStartsTheGuide()
    {
        GameModel model = new GameModel { name = "mine", skybox = "Skybox_Snow", canUseBlocks = new List<string> { "move", "repeat" } };
        for (int z = 0; z < 3; z++)
        {
            model.blocks.Add(new MapModel { name = "Block_Forest_Dirt_B", position = new Vector3(2, 0, z) });
        }
        model.blocks.Add(new MapModel { name = "Event_End", position = new Vector3(2, 1, 2) });
        model.characters.Add(new MapModel { name = "Event_Character_1", position = new Vector3(2, 1, 0) });
        PlayScene test = PlayScene.Open(new telteNiaRequireModel { levelConfig = model, editorMode = EditorRequireModel.EditorForWho.User });

        Assert.Equal(GameConfig.GameState.Test, test.Config.gameState);
        Assert.Equal("mine", GameConfig.currentLevel);
        Assert.Equal(4, test.Builder.GetAllCells().Count);
        Assert.Equal("Skybox_Snow", test.Builder.skyboxName);
        Assert.Equal(new Vector3(2, 1, 0), test.Builder.characters[0].position);
        Assert.Equal(2, test.Toolbox.transform.childCount);

        PlayScene first = PlayScene.Open("1-1");
        Text guideText = first.Guide.guideText.GetComponentInChildren<Text>();
        Assert.Equal("", guideText.text ?? "");
        RunUntil(() => guideText.text == "Welcome to the block world!\nTap to continue.", 200);
        Assert.Empty(EngineLoop.Errors);
    }
}
