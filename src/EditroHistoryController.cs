/*
 * Keeps an undo and redo list of at most 20 level snapshots, each the JSON of
 * EditorController.SetupGameMode, with editorRecordIndex pointing at the current one. Record
 * appends a snapshot and drops anything ahead of the current index. GoPrevious and GoNext move the
 * index and bring the map in line by diffing, and every step refreshes the two buttons.
 */
using System.Collections.Generic;
using System.Linq;
using telteNia;
using UnityEngine;
using UnityEngine.UI;


public class EditroHistoryController : MonoBehaviour
{
    public BuilderController builderController;
    EditorController editorController;
    private List<string> editorRecordList = new List<string>();
    /// <summary>
    /// -1 means no snapshot yet; the first Record makes it 0.
    /// </summary>
    private int editorRecordIndex = -1;

    public Button previousButton;
    public Button nextButton;
    void Awake()
    {
        editorController = GetComponent<EditorController>();
    }

    public void GoPrevious()
    {
        if (editorRecordIndex <= 0)
            return;
        editorRecordIndex--;
        ClearAndSetMap();
    }
    public void GoNext()
    {
        if (editorRecordIndex >= editorRecordList.Count - 1)
            return;
        editorRecordIndex++;
        ClearAndSetMap();
    }

    private void ClearAndSetMap()
    {
        // Previous is enabled only past the first entry, next only before the last.
        previousButton.interactable = editorRecordIndex <= 0 ? false : true;
        nextButton.interactable = editorRecordIndex >= editorRecordList.Count - 1 ? false : true;
        GameModel nowModel = editorController.SetupGameMode();
        GameModel targetModel = GameModel.LoadFromJson(editorRecordList[editorRecordIndex]);
        // Instead of rebuilding, the current map is compared with the target using
        // MapModel.Equality. What only the current map has is removed, then what only the target
        // has is built with its stored rotation. Removal goes through
        // EditorController.DestoryBlock, which also clears characters on that cell.
        List<MapModel> minusBlocks = Enumerable.Except(nowModel.blocks, targetModel.blocks, new MapModel.Equality()).ToList();
        List<MapModel> addBlocks = Enumerable.Except(targetModel.blocks, nowModel.blocks, new MapModel.Equality()).ToList();
        List<MapModel> minusCharacter = Enumerable.Except(nowModel.characters, targetModel.characters, new MapModel.Equality()).ToList();
        List<MapModel> addCharacter = Enumerable.Except(targetModel.characters, nowModel.characters, new MapModel.Equality()).ToList();

        foreach (var item in minusBlocks)
        {
            editorController.DestoryBlock(item.position);
        }
        foreach (var item in addBlocks)
        {
            builderController.BuildBlock(item.position, item.name, item.rotateY, tempModel: false);
        }
        foreach (var item in minusCharacter)
        {
            editorController.DestoryBlock(item.position);
        }
        foreach (var item in addCharacter)
        {
            builderController.AddCharacter(item.position, item.name, item.rotateY);
        }
    }

    public void Record()
    {
        var levelConfig = editorController.SetupGameMode();
        editorRecordList.Add(JsonUtility.ToJson(levelConfig));


        editorRecordIndex++;
        // Past 20 entries the oldest is dropped and the index shifts down with it.
        if (editorRecordList.Count > 20)
        {
            editorRecordList.RemoveAt(0);
            editorRecordIndex--;
        }
        // After undos the index sits behind the end. With [A,B,C] at index 0, recording D gives
        // [A,B,C,D] at index 1; B and C are removed, leaving [A,D], so D follows A.
        if (editorRecordIndex != editorRecordList.Count - 1)
        {
            editorRecordList.RemoveRange(editorRecordIndex, editorRecordList.Count - 1 - editorRecordIndex);
            editorRecordIndex = editorRecordList.Count - 1;

        }

        previousButton.interactable = editorRecordIndex <= 0 ? false : true;
        nextButton.interactable = editorRecordIndex >= editorRecordList.Count - 1 ? false : true;
    }
    public void ClearHistory()
    {
        // Back to the empty state, so the next Record becomes index 0 with both buttons off.
        this.editorRecordList = new List<string>();
        this.editorRecordIndex = -1;
        previousButton.interactable = editorRecordIndex <= 0 ? false : true;
        nextButton.interactable = editorRecordIndex >= editorRecordList.Count - 1 ? false : true;
    }
}
