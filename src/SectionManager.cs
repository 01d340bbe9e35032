/*
 * Tracks chapter and level progress and stars for the level map. LoadData reads Config/map.json,
 * InitDataIndex indexes sections by id and levels by "section-map" ids such as "2-3", and it
 * totals stars from TaskManager tasks. UpdateLocalData then replays the server's finished levels
 * to mark tasks, count stars and open following levels. During play, UpdataLevelStatus and
 * UnLockNextLevel apply the same rules. UnLockSection moves a section from state 1 to 2, opening
 * raises a level to at least 2, and a finished level gets 3.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using telteNia;

public class SectionManager : SingletonTemplate<SectionManager>
{
    public MenuData SectionData;

    public Dictionary<string, MapCellData> MapIndex;

    public Dictionary<int, SectionDataModel> SectionIndex;

    /// <summary>
    /// Sum of task counts over all levels; each completed task adds one star.
    /// </summary>
    public int MaxStars = 0;

    /// <summary>
    /// Stars earned across all sections. It is compared with each section's passStar when deciding
    /// which sections open.
    /// </summary>
    public int ownStars = 0;

    /// <summary>
    /// The following level in the same section as stored by UnLockNextLevel, or empty when that
    /// section ended.
    /// </summary>
    private string NextLevelID;

    private void InitDataIndex()
    {
        ownStars = 0;
        MaxStars = 0;
        MapIndex = new Dictionary<string, MapCellData>();
        SectionIndex = new Dictionary<int, SectionDataModel>();
        foreach (var secData in SectionData.levelResult)
        {
            SectionIndex[secData.id] = secData;

            foreach (var mapData in secData.level)
            {
                MapIndex[mapData.levelId] = mapData;
                // The level object is shared with the section's level list, so task completion is
                // visible through both indexes.
                MapIndex[mapData.levelId].tasks = SingletonTemplate<TaskManager>.Instance.GetLevelTasks(mapData.levelId);
                if (MapIndex[mapData.levelId].tasks != null)
                {
                    MaxStars += MapIndex[mapData.levelId].tasks.Length;
                    SectionIndex[secData.id].maxStar += MapIndex[mapData.levelId].tasks.Length;
                }
            }
        }
    }

    public IEnumerator LoadData(JsonData userData = null)
    {
        yield return StartCoroutine(Helper.LoadFile("Config/map.json", (json) =>
        {
            SectionData = new MenuData();
            SectionData = JsonUtility.FromJson<MenuData>(json);
            InitDataIndex();
            UpdateLocalData(userData);
        }));
    }

    private void UpdateLocalData(JsonData userData)
    {
        // Records are expected in play order, each with a levelId and a tasks array. The last
        // record decides what opens next.
        if (userData == null || userData.Count <= 0)
            return;
        JsonData newTempData = JsonMapper.ToObject(userData.ToJson());

        for (int i = 0; i < newTempData.Count; i++)
        {
            JsonData urt = newTempData[i];
            var mapData = MapIndex[urt["levelId"].ToString()];
            int currentSec = int.Parse(urt["levelId"].ToString().Split('-')[0]);
            int currentMap = int.Parse(urt["levelId"].ToString().Split('-')[1]);

            if (urt["tasks"].Count > 0)
            {
                foreach (var item in urt["tasks"])
                {
                    foreach (LevelTasksModel it in mapData.tasks)
                    {                       
                        // Each listed task number that matches one of this level's tasks marks it
                        // complete and adds a star to the total and to its section.
                        if (it.task == int.Parse(item.ToString()))
                        {
                            it.complete = true;
                            ownStars++;
                            SectionIndex[currentSec].ownStar++;
                        }
                    }
                }
            }

            if (MapIndex[mapData.levelId] != null)
            {
                MapIndex[mapData.levelId].state = 3;
                // When the next record belongs to another section, the level after this one is
                // also set to 2. For example, records "1-5" then "2-1" in an 8-level section 1 set
                // "1-6" to 2.
                if (i + 1 < newTempData.Count)
                {
                    int curSecLength = SectionIndex[currentSec].level.Count;
                    if (currentMap < curSecLength)
                    {
                        int nextSec = int.Parse(newTempData[i + 1]["levelId"].ToString().Split('-')[0]);
                        if (nextSec != currentSec)
                        {
                            string nextMap = currentSec.ToString() + '-' + (currentMap + 1).ToString();
                            MapIndex[nextMap].state = 2;
                        }
                    }
                }
            }

        }

        if (userData.Count > 0)
        {
            OpenNextLevel(userData[userData.Count - 1]["levelId"].ToString());
        }

    }

    /// <summary>
    /// 设置下一关 并设置下一个章节
    /// </summary>
    private void OpenNextLevel(string lastMapId)
    {

        // The id must be "section-map" with numeric parts. An unknown section shows toast 55 and
        // changes nothing.
        string[] ids = lastMapId.Split('-');
        int lastsec = int.Parse(ids[0]);
        int lastmap = int.Parse(ids[1]);

        if (!SectionIndex.ContainsKey(lastsec))
        {
            AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(55), "Canvas");
            return;
        }

        if (lastmap < SectionIndex[lastsec].level.Count)
        {
            string nextMap = lastsec.ToString() + '-' + (lastmap + 1).ToString();

            MapIndex[nextMap].state = Mathf.Max(MapIndex[nextMap].state, 2);
        }

        // The next section opens its first level once total ownStars, not just this section's
        // stars, reach this section's passStar. The check treats section ids as running from 1 to
        // SectionIndex.Count. For example, passStar 10 and 12 owned stars in section 1 open "2-1".
        if (lastsec + 1 <= SectionIndex.Count && ownStars >= SectionIndex[lastsec].passStar)
        {
            string nextSec = (lastsec + 1).ToString() + '-' + '1';
            MapIndex[nextSec].state = Mathf.Max(MapIndex[nextSec].state, 2);
            lastsec += 1;
        }

        SingletonTemplate<GameManager>.Instance.currentSection = lastsec;
        SingletonTemplate<GameManager>.Instance.lastSection = lastsec;

        // Rechecks every section boundary so that earlier passed sections open too; UnLockSection
        // acts only on a section still at state 1.
        for (int i = 1; i <= SectionIndex.Count - 1; i++)
        {
            if (ownStars >= SectionIndex[i].passStar)
            {
                UnLockSection(i + 1);
            }
        }
    }

    public void UnLockSection(int currentSection)
    {
        if (SectionIndex[currentSection].state == 1)
        {
            SectionIndex[currentSection].state = 2;
            SectionIndex[currentSection].level[0].state = 2;
        }
    }

    public void UpdataLevelStatus(string levelId, int[] tasks)
    {
        int currentSec = int.Parse(levelId.Split('-')[0]);
        if (tasks.Length > 0)
        {
            foreach (var item in tasks)
            {
                foreach (LevelTasksModel it in MapIndex[levelId].tasks)
                {
                    // The complete check stops a replayed level from earning the same star twice.
                    if (item == it.task && !it.complete)
                    {
                        it.complete = true;
                        ownStars++;

                        SectionIndex[currentSec].ownStar++;
                    }
                }
            }
        }

        // OpenNextLevel runs before this level is marked 3. Its currentSection is then replaced by
        // the played section, while lastSection keeps any advanced value.
        OpenNextLevel(levelId);

        MapIndex[levelId].state = 3;

        SingletonTemplate<GameManager>.Instance.currentSection = currentSec;
    }

    public void UnLockNextLevel(string currentLevel)
    {
        string targetLevel = null;

        string[] ids = currentLevel.Split('-');
        int currentSec = int.Parse(ids[0]);

        // Sections are looked up by list position currentSec - 1, so levelResult must be ordered
        // by section id starting at 1.
        List<SectionDataModel> fullSections = SectionData.levelResult;

        foreach (var curMap in fullSections[currentSec - 1].level)
        {
            if (curMap.levelId == currentLevel)
            {
                int index = fullSections[currentSec - 1].level.IndexOf(curMap);
                if (index >= fullSections[currentSec - 1].level.Count - 1)
                {
                    break;
                }

                targetLevel = fullSections[currentSec - 1].level[index + 1].levelId;
                MapIndex[targetLevel].state = Mathf.Max(MapIndex[targetLevel].state, 2);

                NextLevelID = targetLevel;
                break;
            }
        }

        if (targetLevel == null)
        {
            NextLevelID = string.Empty;

            if (currentSec + 1 <= SectionIndex.Count)
            {
                targetLevel = (currentSec + 1).ToString() + '-' + '1';
                MapIndex[targetLevel].state = Mathf.Max(MapIndex[targetLevel].state, 2);
            }
            else
            {
                AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(63), "Canvas");
            }
        }
    }

    public string GetNextLevel(string currentLevel)
    {
        // Returns whatever UnLockNextLevel stored last; the argument is not read.
        return NextLevelID;
    }
}
