/*
 * Holds four BuilderModel arrays, each parsed from its own JSON config file by a coroutine, and
 * runs the caller's complete callback after parsing.
 */
using UnityEngine;
using telteNia;
using System;

[Serializable]
public class BuilderModel
{
    public string 
    filename,
    nameEN,
    nameCH;

    public long
    id;
}

/// <summary>
/// Each loader starts its coroutine and returns at once, so its array is set only by the time its
/// complete callback fires.
/// </summary>
public class BuilderResourceManager : SingletonTemplate<BuilderResourceManager>{
	public BuilderModel[] blocks,events,stuffs,skyboxs;
	public void LoadBlocks(Action complete) {
		StartCoroutine(Helper.LoadFile("Config/cubes.json",(json)=>{
			blocks = JsonHelper.getJsonArray<BuilderModel>(json);
			complete();
		}));
	}

	public void LoadEvent(Action complete) {
		StartCoroutine(Helper.LoadFile("Config/event.json",(json)=>{
			events = JsonHelper.getJsonArray<BuilderModel>(json);
			complete();
		}));
	}

	public void LoadStuff(Action complete) {
		StartCoroutine(Helper.LoadFile("Config/stuff.json",(json)=>{
			stuffs = JsonHelper.getJsonArray<BuilderModel>(json);
			complete();
		}));
	}

	public void LoadSkybox(Action complete) {
		StartCoroutine(Helper.LoadFile("Config/skybox.json",(json)=>{
			skyboxs = JsonHelper.getJsonArray<BuilderModel>(json);
			complete();
		})); 
	}
}
