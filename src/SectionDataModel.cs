/*
 * Plain data holders for the section menu: the full section list, one section's stars, state and
 * levels, and the lighter record a scroll cell displays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 関数一覧のmData
/// </summary>
public class MenuData
{
	/// <summary>
	/// The 3 only reserves capacity; the list starts empty.
	/// </summary>
	public List<SectionDataModel> levelResult = new List<SectionDataModel>(3);	
}

/// <summary>
/// 関数一覧の１つセルのmData -> sectionData
/// </summary>
[Serializable]
public class SectionDataModel
{
	public int id;
	public int nameId;
	public string name = String.Empty;
	public int passStar;
	public int ownStar;
	public int maxStar;
	public int freeSkin;
	public int state;
	public List<MapCellData> level = new List<MapCellData>();
}

/// <summary>
/// 関数cellのmData
/// </summary>
public class SectionCellDto
{
    /// <summary>
    /// Text shown on a cell; SectionScene fills it with the one-based position.
    /// </summary>
    public string Message;
    public int id;
    public int state;
    public string name = String.Empty;
    public int passStar;
}
