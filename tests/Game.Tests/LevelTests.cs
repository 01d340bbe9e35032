using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void OpensLevel()
    {
        PlayScene scene = PlayScene.Open("2-2");
        Assert.Empty(EngineLoop.Errors);
        System.Console.WriteLine("toolbox " + string.Join(",", scene.Toolbox.blockList.ConvertAll(b => b.blockName)) + " children " + scene.Toolbox.transform.childCount);
        System.Console.WriteLine("panels " + scene.StartBtn.targetPanels.Count + " level " + GameConfig.currentLevel + " chars " + scene.Builder.characters.Count);
        foreach (Transform c in scene.Toolbox.transform) System.Console.WriteLine(c.name + " " + c.position);
    }
}
