/*
 * Builds and edits a voxel level held in fixed-size 3D arrays of MapModel. Load reads a level JSON
 * through a coroutine, and BuildWorld clears the grids and replays the level's blocks and then its
 * characters through BuildBlock and AddCharacter, which are public for one-at-a-time placement as
 * well. Every placement checks occupancy and the piece beneath through GetMapModel, which turns
 * off-grid positions into null. Transfer events pair up through the eventTransfers slots. Placing
 * a chip or end piece rescans the grid, so end pieces are active only once no chip remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class BuilderController : MonoBehaviour
{
	public enum EditorType
	{
		Block,
		Event,
		Character
	}

	public EditorController editorController;

	public GameObject map = null;

	public Image skybox;

	public string skyboxName;

	public string currentBuildName = "Block_Grass1";

	/// <summary>
	/// Grid size along each axis; cells and tempCells are allocated with these in Start and
	/// BuildWorld, so changing them later does not resize existing arrays.
	/// </summary>
	public int maxX = 10;

	public int maxY = 10;

	public int maxZ = 10;

	/// <summary>
	/// Placed pieces indexed [x, y, z] by voxel position; a null entry is an empty cell.
	/// </summary>
	public MapModel[,,] cells;

	/// <summary>
	/// Separate grid for pieces built with tempModel set; only those placements check it for
	/// occupancy.
	/// </summary>
	public MapModel[,,] tempCells;

	/// <summary>
	/// AddCharacter destroys any earlier entry before adding, so after it runs this list holds one
	/// character.
	/// </summary>
	public List<MapModel> characters;

	/// <summary>
	/// Eight transfer slots, slot n-1 for transfer number n; (-1, -1, -1) marks an empty slot, and
	/// 1 pairs with 2, 3 with 4, and so on.
	/// </summary>
	public Vector3[] eventTransfers = Enumerable.Repeat(new Vector3(-1, -1, -1), 8).ToArray();

	private LevelResourceManager levelResourceMananger;

	public EditorType currentEditorType = EditorType.Block;

	public GameModel gameModel;

	private void Start()
	{
		characters = new List<MapModel>();
		cells = new MapModel[maxX, maxY, maxZ];
		tempCells = new MapModel[maxX, maxY, maxZ];
		levelResourceMananger = GetComponent<LevelResourceManager>();
		SetScene("1");
	}

    /// <summary>
    /// Reads the file from the assets folder inside the Android package (a jar: URL under
    /// Application.dataPath) and passes its text to OnComplete; on error it logs, shows an alert
    /// saying the level does not exist, and never calls OnComplete.
    /// </summary>
    IEnumerator LoadFile(string filename, System.Action<string> OnComplete)
    {
        string filePath = "jar:file://" + Application.dataPath + "!/assets/";
        filePath += filename;

        Debug.Log(filePath);

        WWW www = new WWW(filePath);
        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
            AlertViewManager.ShowAlertView("提示", true, "Canvas").SetMessage("关卡不存在").SetCanClose(true);
        }
        else
        {
            OnComplete.Invoke(www.text);
        }
    }

	/// <summary>
	/// Loads Levels/{filename}.json, parses it into gameModel and rebuilds the world from it,
	/// forwarding GetGameModel to BuildWorld.
	/// </summary>
	public void Load(string filename, System.Action<GameModel> GetGameModel = null)
	{
		StartCoroutine(LoadFile($"Levels/{filename}.json", (json) =>
		{
			gameModel = GameModel.LoadFromJson(json);
			BuildWorld(gameModel, true, GetGameModel);
		}));
	}

	public void BuildWorld(GameModel gameModel, bool animation, System.Action<GameModel> GetGameModel = null)
	{
		animation = false;

		// Fresh lists and arrays drop the previous level's models; every block is placed before
		// any character because AddCharacter needs a block beneath it.
		characters = new List<MapModel>();
		cells = new MapModel[maxX, maxY, maxZ];
		tempCells = new MapModel[maxX, maxY, maxZ];

		SetSkyBox(gameModel.skybox);
		SetScene("1");

		if (animation)
		{
            StartCoroutine(	telteNia.Helper.DelayInstantiateLoop(gameModel.blocks.Count, 0.0005f, (i) =>
                {
                    BuildBlock(gameModel.blocks[i].position, gameModel.blocks[i].name, gameModel.blocks[i].rotateY, false, true);
                },
			     	() =>
				{
			        StartCoroutine(telteNia.Helper.DelayInstantiateLoop(gameModel.characters.Count, 0.0005f, 
                        (i) =>
                        {
                            AddCharacter(gameModel.characters[i].position, gameModel.characters[i].name, gameModel.characters[i].rotateY, true);
                        },
						()=>
                        {
					        StartCoroutine(DelaySetupButtonInteractable());
                            UpdateEndState();
                            GetGameModel?.Invoke(gameModel);
                        }));
				}));
		}
		else
		{
            telteNia.Helper.InstantiateLoop(gameModel.blocks.Count,
                (i) =>
                {
                    BuildBlock(gameModel.blocks[i].position, gameModel.blocks[i].name, gameModel.blocks[i].rotateY, false, true);
                },
				() =>
				{
                    telteNia.Helper.InstantiateLoop(gameModel.characters.Count, 
                        (i) =>
                        {
                            // GetGameModel fires from each character's SetCharacter completion, so
                            // it is called once per character and never for a level with no
                            // characters.
                            AddCharacter(gameModel.characters[i].position, 
                                         gameModel.characters[i].name,
                                         gameModel.characters[i].rotateY,
                                         true,
                                         () => GetGameModel?.Invoke(gameModel));
						}, 
                            () =>
                        {
					        // End pieces are re-evaluated after placement, while the button-panel
					        // update waits in its own coroutine.
					        StartCoroutine(DelaySetupButtonInteractable());
					        UpdateEndState();
                        });
				});
		}
	}

	/// <summary>
	/// Waits two seconds, then polls each frame until the workspace exists and its game config
	/// reports LoadComplete, and only then calls OnButtonDisplay(false) on the button panel.
	/// </summary>
	private IEnumerator DelaySetupButtonInteractable()
	{
		yield return new WaitForSeconds(2);
		while (WorkspaceManager.Instance == null 
		       || !WorkspaceManager.Instance.GameController.config.LoadComplete)
		{
			yield return null;
		}

		if(WorkspaceManager.Instance)
        {
			WorkspaceManager.Instance.ButtonPanel.OnButtonDisplay(false);
        }
	}

	/// <summary>
	/// Places the character at the voxel-snapped pos, returning false if a block or character
	/// already occupies it or the cell below holds no Block; at y = 0 the cell below is off-grid,
	/// GetMapModel gives null, and placement is refused with a toast saying the character can't go
	/// there. Any exception is logged and also returns false.
	/// </summary>
	public bool AddCharacter(Vector3 pos, string name, int rotateY = 0, bool delayInstantiate = false, System.Action OnComplete = null)
	{
		pos = telteNia.Helper.FilterPositionToVoxel(pos);

		try
		{
			if (GetMapModel(pos) != null || GetCharacterModel(pos) != null)
				return false;

			var mapModel = GetMapModel(pos + Vector3.down);
			if (mapModel == null || mapModel.type != MapModel.Type.Block)
			{
				AlertViewManager.ShowToast("角色不能放在这里", "Canvas");
				return false;
			}

			// The previous character's GameObject is destroyed before the new one is created.
			if (characters.Count != 0)
			{
				Destroy(characters[0].cell);
				characters.Clear();
			}

			GameObject cell = levelResourceMananger.CreateCharacterObject(name, map, pos, rotateY);
			if (cell == null) return false;
			MapModel temp = MapModel.Init(pos, rotateY, name, cell);
            var boxer = cell.GetComponent<BoxCharacter>();
			characters.Add(temp);
            // Appearance comes from GameManager's current character and skin; OnComplete and the
            // turn to rotateY run only inside SetCharacter's completion callback.
            boxer.SetCharacter(GameManager.Instance.currentCharacter, GameManager.Instance.currentSkin, () =>
                {
					OnComplete?.Invoke();
					boxer.RotateTo(rotateY);
                });
		}
		catch (System.Exception ex)
		{
			Debug.LogWarning(pos + " error : " + ex);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Places a block or event piece named like Type_Subtype at the voxel-snapped pos, into cells
	/// or into tempCells when tempModel is set; returns false when the spot is occupied, the
	/// support rule fails, the resource can't be created, or an exception is thrown.
	/// </summary>
	public bool BuildBlock(Vector3 pos, string name,  int rotateY = 0, bool tempModel = false, bool delayInstantiate = false)
	{
		pos = telteNia.Helper.FilterPositionToVoxel(pos);

		try
		{
			if (GetMapModel(pos) != null ||
			    (GetTempMapModel(pos) != null && tempModel) ||
				GetCharacterModel(pos) != null)
				return false;

			// The text before the first underscore, upper-cased, picks the branch, so Block_Grass1
			// takes the BLOCK path.
			var fname = name.Split('_');
			var type = fname[0].ToUpper();

			GameObject cell = null;
			MapModel newModel = null;

            var mapModel = GetMapModel(pos + Vector3.down);
			if (type == "BLOCK")
            {
                // A block is refused only when something other than a Block or Stuff sits directly
                // below; an empty cell below, including below y = 0, is accepted.
                if (mapModel != null && mapModel.type != MapModel.Type.Block && mapModel.type != MapModel.Type.Stuff)
                {
                    AlertViewManager.ShowToast("不能放置", "Canvas");
                    return false;
                }

                cell = levelResourceMananger.CreateBlockObject(name, map, pos, rotateY);
                if (cell == null)
                {
                    Debug.Log("找不到物品");
                    return false;
                }
                newModel = MapModel.Init(pos, rotateY, name, cell);
            }
			else if (type == "EVENT")
			{
                // Chip and end events skip the support rule and may sit above anything.
                if (fname[1].ToUpper() != "CHIP" &&
					fname[1].ToUpper() != "END" &&
                    mapModel != null &&
                    mapModel.type != MapModel.Type.Block &&
                    mapModel.type != MapModel.Type.Stuff)
                {
                    AlertViewManager.ShowToast("不能放置", "Canvas");
                    return false;
                }

				cell = levelResourceMananger.CreateEventObject(name, map, pos, rotateY);
				if (cell == null)
				{
					Debug.Log("找不到物品");
					return false;
				}
				newModel = MapModel.Init(pos, rotateY, name, cell);

				if (newModel.type == MapModel.Type.Transfer)
				{
					// The third name segment is the transfer number: for num 3 the slot is index 2
					// and the partner index 3 (num 4); for num 4 the partner is index 2.
					var num = int.Parse(name.Split('_')[2]);

					eventTransfers[num - 1] = pos;
                    var partnerOffset = num % 2 == 0 ? -1 : 1;

                    // When the partner slot is filled, both models store each other's position in
                    // relation; exceptions here, such as no cell at the partner position, are
                    // logged without stopping placement.
                    try
                    {
                        if (eventTransfers[num - 1 + partnerOffset] != new Vector3(-1, -1, -1))
                        {
                            var otherModel = GetMapModel(eventTransfers[num - 1 + partnerOffset]);
                            newModel.relation = otherModel.position;
                            otherModel.relation = newModel.position;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(e);
                    }

					// Moves currentBuildName on to the next free transfer number while transfers
					// are being built.
					UpdateTransferName();
				}
			}

            // End pieces appear without the fade-and-drop animation.
            if(delayInstantiate 
            && newModel.type != MapModel.Type.End)
			{
				PlayAnimation(cell);
			}

            if (tempModel)
            {
                tempCells[(int)pos.x, (int)pos.y, (int)pos.z] = newModel;
                newModel.cell.name = "temp";
            }
            else
            {
                cells[(int)pos.x, (int)pos.y, (int)pos.z] = newModel;
            }

            // Only chip and end placements can change whether ends are active, so only they
            // trigger a rescan.
            if(newModel.type == MapModel.Type.Chip || newModel.type == MapModel.Type.End)
                UpdateEndState();
		}
		catch (System.Exception ex)
		{
			Debug.LogWarning(pos + " error : " + ex);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Scans the whole cells grid, not tempCells, and switches every end piece on when no chip is
	/// left and off while any chip remains.
	/// </summary>
	public void UpdateEndState()
	{
		List<MapModel> endModels = new List<MapModel>();
		bool existChip = false;
		for (int x = 0; x < maxX; x++)
		{
			for (int y = 0; y < maxY; y++)
			{
				for (int z = 0; z < maxZ; z++)
				{
					var model = GetMapModel(new Vector3(x, y, z));
					if (model != null)
					{
						if(model.type == MapModel.Type.Chip) existChip = true;
						if(model.type == MapModel.Type.End) endModels.Add(model);
					}
				}
			}
		}

		foreach (var model in endModels)
		{
			model.chipCell.SetEndActive(!existChip);
		}
	}

	/// <summary>
	/// Sets currentBuildName to the lowest empty transfer number, counted from 1, or to
	/// Event_Transfer_unkonw when all eight slots are used; it does nothing unless transfers are
	/// being built.
	/// </summary>
	public void UpdateTransferName()
	{
		if (!currentBuildName.Contains("Event_Transfer"))
			return;

		int i = 0;
		int count = 0;

		// With slots 1 and 2 filled and slot 3 empty, the break leaves i = 3 and count = 2, giving
		// Event_Transfer_3; with all eight filled the loop ends at i = count = 8.
		for (i = 0; i < eventTransfers.Length; i++)
		{
			if (eventTransfers[i] == new Vector3(-1, -1, -1))
			{
				i = i + 1;
				break;
			}
			count++;
		}

		if (count == i)
		{
			Debug.Log("full");
			currentBuildName = "Event_Transfer_unkonw";
		}
		else
		{
			currentBuildName = "Event_Transfer_" + i;

			// Only a new number is pushed to the editor UI; the full case leaves the UI item as it
			// was.
			editorController.editorUIController.UpdateTransferItem(currentBuildName);
		}
	}


	/// <summary>
	/// Fades the first child MeshRenderer's material from alpha 0 to 1 over 0.5 s in transparent
	/// mode and switches it back to opaque when done; a zero-length tween lifts the object 0.5
	/// units and a second tween eases its local y over 0.5 s with OutBack toward the value read
	/// when that tween is made.
	/// </summary>
	public void PlayAnimation(GameObject obj)
	{
		if (obj == null) return;

		if (obj.GetComponentInChildren<MeshRenderer>() != null)
		{
			var mr = obj.GetComponentInChildren<MeshRenderer>().material;

			telteNia.Helper.SetMaterialRenderingMode(obj.GetComponentInChildren<MeshRenderer>().material, telteNia.Helper.RenderingMode.Transparent);
			mr.color = new Color(1, 1, 1, 0);

			DOTween.ToAlpha(() => mr.color, x => mr.color = x, 1, 0.5f)
           .OnComplete(() => telteNia.Helper.SetMaterialRenderingMode(obj.GetComponentInChildren<MeshRenderer>().material, telteNia.Helper.RenderingMode.Opaque));
		}

		obj.transform.DOLocalMoveY(obj.transform.localPosition.y + 0.5f, 0);
		obj.transform.DOLocalMoveY(obj.transform.localPosition.y, 0.5f).SetEase(Ease.OutBack);
	}

	/// <summary>
	/// Stores the raw name, then looks up the sprite with the Skybox_ prefix removed (Skybox_X
	/// becomes X), using Forest when the key is missing; exceptions are logged.
	/// </summary>
	public void SetSkyBox(string name)
	{
		try
		{
			skyboxName = name;
			name = name.Replace("Skybox_", string.Empty);

			if (!levelResourceMananger.skyboxDictionary.ContainsKey(name))
				name = "Forest";

			skybox.sprite = levelResourceMananger.skyboxDictionary[name];
		}
		catch (Exception ex)
		{
			Debug.LogWarning(ex);
		}
	}

	/// <summary>
	/// Passes the scene index to Init on the map's MapEditor and MapGrid when present; a failure
	/// such as an unassigned map is logged, not thrown.
	/// </summary>
	public void SetScene(string index)
	{
		try
		{
			var mapEditor = map.GetComponent<MapEditor>();
			if (mapEditor != null)
			{
				mapEditor.Init(index);
			}

			var mapGrid = map.GetComponent<MapGrid>();
			if (mapGrid != null)
			{
				mapGrid.Init(index);
			}
		}
		catch (Exception ex)
		{
			Debug.LogWarning(ex);
		}
	}

	/// <summary>
	/// Rounds each coordinate to the nearest integer before indexing; an off-grid position throws
	/// inside the try, is logged, and returns null, so callers see it the same as an empty cell.
	/// </summary>
	public MapModel GetMapModel(Vector3 pos)
	{
		try
		{
			return cells[(int)Mathf.Round(pos.x),
						 (int)Mathf.Round(pos.y),
			             (int)Mathf.Round(pos.z)];
		}
		catch (System.Exception ex)
		{
			Debug.LogWarning(pos + " error = " + ex);
			return null;
		}
	}

	/// <summary>
	/// Same rounded lookup against tempCells, with off-grid positions also giving null.
	/// </summary>
	public MapModel GetTempMapModel(Vector3 pos)
	{
		try
		{
			return tempCells[(int)Mathf.Round(pos.x),
						 (int)Mathf.Round(pos.y),
						 (int)Mathf.Round(pos.z)];
		}
		catch (System.Exception ex)
		{
			Debug.LogWarning(ex);
			return null;
		}
	}

	/// <summary>
	/// Matches characters by Vector3 equality on their stored position, without rounding pos first.
	/// </summary>
	public MapModel GetCharacterModel(Vector3 pos)
	{
		foreach (var item in characters)
		{
			if (item.position == pos)
				return item;
		}

		return null;
	}

	/// <summary>
	/// Returns non-null cells in x, then y, then z order, refreshing each model's positionString
	/// and relationString first so the text forms match the current vectors.
	/// </summary>
	public List<MapModel> GetAllCells()
	{
		List<MapModel> mapModels = new List<MapModel>();

		for (int x = 0; x < maxX; x++)
		{
			for (int y = 0; y < maxY; y++)
			{
				for (int z = 0; z < maxZ; z++)
				{
					var model = GetMapModel(new Vector3(x, y, z));
					if (model != null)
					{
						model.positionString = model.position.ToString();
						model.relationString = model.relation.ToString();
						mapModels.Add(model);
					}
				}
			}
		}

		return mapModels;
	}
}
