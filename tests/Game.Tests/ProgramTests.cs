using System;
using UnityEngine;
using Xunit;

public class ProgramTests : GameTest
{
    [Fact]
    public void Explore()
    {
        PlayScene scene = PlayScene.Open("2-2");
        scene.Tap("move", "jump", "repeat");
        var blocks = PlayScene.Blocks(scene.Main);
        scene.Drag(scene.ToolboxItem("rotate L"), PlayScene.Between(blocks[0], blocks[1]), scene.Main);
        Console.WriteLine("A main " + PlayScene.Names(scene.Main) + " kids " + scene.Main.transform.childCount);
        blocks = PlayScene.Blocks(scene.Main);
        scene.Drag(blocks[2], PlayScene.Between(blocks[3], null), scene.Main);
        Console.WriteLine("B main " + PlayScene.Names(scene.Main) + " kids " + scene.Main.transform.childCount);
        blocks = PlayScene.Blocks(scene.Main);
        scene.Drag(blocks[0], new Vector2(100, 100), null);
        Console.WriteLine("C main " + PlayScene.Names(scene.Main) + " kids " + scene.Main.transform.childCount);
        blocks = PlayScene.Blocks(scene.Main);
        var inner = PlayScene.Inner(blocks[1]);
        scene.Drag(scene.ToolboxItem("if"), inner.transform.position, inner);
        Console.WriteLine("D main " + PlayScene.Names(scene.Main) + " inner " + PlayScene.Names(inner)+ " panels " + scene.StartBtn.targetPanels.Count);
        foreach (var b in PlayScene.Blocks(scene.Main)) Console.WriteLine(b.name + " " + b.transform.position + " " + b.item.blockName + " " + b.item.blockPoolID);
        var pool = GameObject.Find("ObjectPool(Clone)");
        Console.WriteLine("pool kids " + pool.transform.childCount + " used " + scene.BlockUsed.GetComponentInChildren<UnityEngine.UI.Text>().text);
        foreach (var e in EngineLoop.Errors) Console.WriteLine("ERR " + e);
    }
}
