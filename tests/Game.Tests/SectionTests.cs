using System.Collections;
using System.Linq;
using System.Reflection;
using FancyScrollView;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SectionTests : GameTest
{
    // The "home" scene: the MenuController object, the carousel with its buttons and label, and
    // an inactive card template that the carousel clones.
    class Home
    {
        public MenuController Menu;
        public Button Prev, Next, Shop;
        public Text Info;
    }

    /// <summary>An inspector field, found on the class or its bases.</summary>
    static FieldInfo Inspector(object target, string field)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null)
            {
                return f;
            }
        }
        throw new System.MissingFieldException(target.GetType().Name, field);
    }

    static void Set(object target, string field, object value)
    {
        Inspector(target, field).SetValue(target, value);
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    static GameObject BuildCard(GameObject parent)
    {
        GameObject card = new GameObject("Card", typeof(RectTransform));
        card.transform.SetParent(parent.transform);
        card.SetActive(false);
        SectionScrollViewCell cell = card.AddComponent<SectionScrollViewCell>();
        Set(cell, "animator", card.AddComponent<Animator>());
        Set(cell, "message", Child<Text>(card, "Message"));
        Set(cell, "image", Child<Image>(card, "Image"));
        Set(cell, "BGIMG", Child<Image>(card, "BG"));
        Set(cell, "LockIMG", Child<Image>(card, "Lock"));
        Set(cell, "button", card.AddComponent<Button>());
        Set(cell, "nameText", Child<Text>(card, "Name"));
        Set(cell, "lockText", Child<Text>(card, "LockText").gameObject);
        Text left = Child<Text>(card, "Left");
        Set(cell, "left_text", left);
        Set(cell, "right_text", Child<Text>(left.gameObject, "Right"));
        StarWrap stars = Child<StarWrap>(card, "StarWrap");
        stars.starWrap = Child<Slider>(stars.gameObject, "Slider");
        stars.starText = Child<Text>(stars.gameObject, "Count");
        stars.FinishedIMG = new GameObject("Finished");
        stars.FinishedIMG.transform.SetParent(stars.transform);
        stars.FinishedIMG.SetActive(false);
        Set(cell, "starWrap", stars.gameObject);
        Set(cell, "SerialNum", Child<Text>(card, "Serial"));
        Texture2D tex = new Texture2D(4, 4);
        cell.SectionIMG = new[] { Sprite.Create(tex, new Rect(0, 0, 4, 4), Vector2.zero), Sprite.Create(tex, new Rect(0, 0, 4, 4), Vector2.zero) };
        return card;
    }

    static Home BuildHome()
    {
        Home home = new Home();
        GameObject panel = new GameObject("SectionPanel");
        panel.SetActive(false);
        GameObject view = new GameObject("SectionScrollView", typeof(RectTransform));
        SectionScrollView scroll = view.AddComponent<SectionScrollView>();
        Set(scroll, "scrollPositionController", view.AddComponent<ScrollPositionController>());
        Set(scroll, "scrollView", scroll);
        home.Prev = Child<Button>(view, "Prev");
        home.Next = Child<Button>(view, "Next");
        home.Info = Child<Text>(view, "Info");
        Set(scroll, "prevCellButton", home.Prev);
        Set(scroll, "nextCellButton", home.Next);
        Set(scroll, "shopButton", Child<Button>(view, "ShopCard"));
        Set(scroll, "selectedItemInfo", home.Info);
        Set(scroll, "count", 2);
        Set(scroll, "cellBase", BuildCard(view));

        GameObject menu = new GameObject("MenuController");
        home.Menu = menu.AddComponent<MenuController>();
        Set(home.Menu, "sectionPanel", panel);
        home.Menu.sectionView = scroll;
        home.Shop = Child<Button>(menu, "Shop");
        home.Shop.onClick.AddListener(home.Menu.HandleShopButton);
        return home;
    }

    static SectionScrollViewCell Card(int dataIndex)
    {
        return Object.FindObjectsOfType<SectionScrollViewCell>().Single(c => c.gameObject.activeSelf && c.DataIndex == dataIndex);
    }

    static T Field<T>(object target, string field)
    {
        return (T)Inspector(target, field).GetValue(target);
    }

    static void Tap(Button button)
    {
        button.OnPointerClick(new PointerEventData(EventSystem.current));
    }

    /// <summary>Records finished tasks on the server through the game's own request code.</summary>
    static void Record(string levelId, params int[] tasks)
    {
        JsonData body = new JsonData();
        body["levelId"] = levelId;
        body["tasks"] = new JsonData();
        body["tasks"].SetJsonType(JsonType.Array);
        foreach (int t in tasks)
        {
            body["tasks"].Add(t);
        }
        bool done = false;
        HttpRequest.Instance.POST("/api/teltenia/level", body, false, text => done = true);
        RunUntil(() => done);
    }



    /// <summary>Loads the user again (as after sign-in) so SectionManager merges the records.</summary>
    static void Reload()
    {
        SceneManager.LoadScene("welcome");
        NewCanvas();
        GameManager.Instance.GetUserInfo();
        RunUntil(() => SceneManager.GetActiveScene().name == "lobby");
        SceneManager.LoadScene("home");
        NewCanvas();
    }

    /// <summary>Loads the tasks and then the chapters with these records, as GetUserInfo does.</summary>
    static SectionManager LoadSections(string records)
    {
        NewCanvas();
        LoadTexts(GameManager.Language.English);
        bool done = false;
        SectionManager sections = SectionManager.Instance;
        sections.StartCoroutine(Then(TaskManager.Instance.LoadData(), () =>
            sections.StartCoroutine(Then(sections.LoadData(records == null ? null : JsonMapper.ToObject(records)), () => done = true))));
        RunUntil(() => done);
        return sections;
    }

    static int[] States(SectionManager sections, params string[] levels)
    {
        return levels.Select(l => sections.MapIndex[l].state).ToArray();
    }

    static string LastToast()
    {
        ToastView toast = Object.FindObjectsOfType<ToastView>().LastOrDefault();
        return toast == null ? null : toast.content;
    }

    // The carousel shows each chapter with its stars, centred on the current chapter; tapping
    // the off-centre card centres it, tapping the centred card opens its map.
    [Fact]
    public void HomeShowsChaptersAndOpensTheTappedOne()
    {
        LoadTexts(GameManager.Language.English);
        SignInAsGuest();
        Record("1-1", 1, 2, 3);
        Record("1-2", 1);
        Reload();
        Home home = BuildHome();
        EngineLoop.Frames(30);

        Assert.Equal(2, GameManager.Instance.currentSection);
        Assert.Equal("2 / 2", home.Info.text);
        Assert.False(home.Next.gameObject.activeSelf);
        SectionScrollViewCell first = Card(0), second = Card(1);
        Assert.Equal("Chapter 1 Forest", Field<Text>(first, "nameText").text);
        Assert.Equal("Chapter 2 Snow", Field<Text>(second, "nameText").text);
        Assert.Equal("4/9", Field<GameObject>(first, "starWrap").GetComponent<StarWrap>().starText.text);
        Assert.Equal("0/9", Field<GameObject>(second, "starWrap").GetComponent<StarWrap>().starText.text);

        Tap(Field<Button>(first, "button"));
        EngineLoop.Frames(30);
        Assert.Equal("1 / 2", home.Info.text);
        Assert.False(home.Prev.gameObject.activeSelf);
        Assert.True(home.Next.gameObject.activeSelf);
        Assert.Equal("home", SceneManager.GetActiveScene().name);

        Tap(Field<Button>(first, "button"));
        RunUntil(() => SceneManager.GetActiveScene().name == "map");
        Assert.Equal(1, GameManager.Instance.currentSection);
        Assert.Empty(EngineLoop.Errors);
    }

    // With too few stars the next chapter's card stays locked, says how many stars are
    // missing and ignores taps; the shop button opens the shop.
    [Fact]
    public void LockedChapterShowsStarsNeededAndShopOpens()
    {
        LoadTexts(GameManager.Language.English);
        SignInAsGuest();
        Record("1-1", 1);
        Record("1-2", 2);
        Reload();
        Home home = BuildHome();
        EngineLoop.Frames(30);

        SectionScrollViewCell second = Card(1);
        Assert.Equal("1 / 2", home.Info.text);
        Assert.Equal("2/9", Field<GameObject>(Card(0), "starWrap").GetComponent<StarWrap>().starText.text);
        Assert.Equal("Need 1", Field<Text>(second, "left_text").text);
        Assert.Equal("to unlock", Field<Text>(second, "right_text").text);
        Assert.False(Field<GameObject>(second, "starWrap").activeSelf);

        Tap(Field<Button>(second, "button"));
        EngineLoop.Frames(30);
        Assert.Equal("1 / 2", home.Info.text);

        Tap(home.Shop);
        RunUntil(() => SceneManager.GetActiveScene().name == "newShop");
        Assert.Empty(EngineLoop.Errors);
    }

    // Records in play order: each recorded level is done, the level after the last one opens, a
    // level left behind when the records move on to another chapter opens, enough stars open the
    // next chapter; only task ids of the level's config count as stars.
    [Fact]
    public void RecordsOpenLevelsAndChapters()
    {
        SectionManager sections = LoadSections(null);
        Assert.Equal(new[] { 2, 1, 1, 1 }, States(sections, "1-1", "1-2", "1-3", "2-1"));
        Assert.Equal(18, sections.MaxStars);
        Assert.Equal(1, GameManager.Instance.currentSection);

        EngineLoop.Reset();
        sections = LoadSections("[{\"levelId\":\"1-1\",\"tasks\":[1,2,3,7]},{\"levelId\":\"1-2\",\"tasks\":[]},{\"levelId\":\"2-1\",\"tasks\":[2]}]");
        Assert.Equal(new[] { 3, 3, 2, 2, 1 }, States(sections, "1-1", "1-2", "1-3", "2-2", "2-3"));
        Assert.Equal(4, sections.ownStars);
        Assert.Equal(3, sections.SectionIndex[1].ownStar);
        Assert.Equal(1, sections.SectionIndex[2].ownStar);
        Assert.Equal(2, sections.SectionIndex[2].state);
        Assert.Equal(2, GameManager.Instance.currentSection);

        EngineLoop.Reset();
        sections = LoadSections("[{\"levelId\":\"1-1\",\"tasks\":[1]},{\"levelId\":\"1-2\",\"tasks\":[1]}]");
        Assert.Equal(new[] { 3, 3, 2, 1 }, States(sections, "1-1", "1-2", "1-3", "2-1"));
        Assert.Equal(1, sections.SectionIndex[2].state);
        Assert.Equal(1, GameManager.Instance.currentSection);
    }

    // UpdataLevelStatus after a win: new tasks add stars once, the level is done, the next level
    // opens, and passStar reached opens the next chapter; a finished chapter shows its image.
    [Fact]
    public void WinsCountEachStarOnceAndOpenTheNextLevelAndChapter()
    {
        SectionManager sections = LoadSections(null);

        sections.UpdataLevelStatus("1-1", new[] { 1, 2 });
        Assert.Equal(new[] { 3, 2, 1, 1 }, States(sections, "1-1", "1-2", "1-3", "2-1"));
        Assert.Equal(2, sections.ownStars);

        sections.UpdataLevelStatus("1-1", new[] { 2, 3 });
        Assert.Equal(3, sections.ownStars);
        Assert.Equal(3, sections.SectionIndex[1].ownStar);
        Assert.Equal(2, sections.MapIndex["2-1"].state);
        Assert.Equal(2, sections.SectionIndex[2].state);
        Assert.Equal(2, GameManager.Instance.lastSection);
        Assert.Equal(1, GameManager.Instance.currentSection);

        sections.UpdataLevelStatus("1-2", new int[0]);
        sections.UpdataLevelStatus("1-2", new[] { 1, 2, 3 });
        sections.UpdataLevelStatus("1-3", new[] { 1, 2, 3 });
        Assert.Equal(new[] { 3, 3, 3 }, States(sections, "1-1", "1-2", "1-3"));
        Assert.Equal(9, sections.SectionIndex[1].ownStar);
        // Replaying an earlier level keeps the done levels after it done.
        sections.UpdataLevelStatus("1-1", new[] { 1, 2, 3 });
        Assert.Equal(new[] { 3, 3, 3 }, States(sections, "1-1", "1-2", "1-3"));

        GameObject wrap = new GameObject("StarWrap");
        StarWrap stars = wrap.AddComponent<StarWrap>();
        stars.starWrap = Child<Slider>(wrap, "Slider");
        stars.starText = Child<Text>(wrap, "Count");
        stars.FinishedIMG = new GameObject("Finished");
        stars.FinishedIMG.SetActive(false);
        stars.Init(2);
        Assert.Equal("0/9", stars.starText.text);
        stars.Init(1);
        Assert.False(stars.starText.enabled);
        Assert.True(stars.FinishedIMG.activeSelf);
        stars.Init(2);
        Assert.False(stars.FinishedIMG.activeSelf);
    }

    // "Next" on the result scene: mid-chapter the next level opens and is returned; at a
    // chapter's end none is returned and the next chapter's first level opens; after the last
    // chapter a toast says so.
    [Fact]
    public void NextLevelStopsAtChapterEnd()
    {
        SectionManager sections = LoadSections(null);

        sections.UnLockNextLevel("1-1");
        Assert.Equal("1-2", sections.GetNextLevel("1-1"));
        Assert.Equal(2, sections.MapIndex["1-2"].state);
        // A level already done stays done when the one before it is won again.
        sections.MapIndex["1-2"].state = 3;
        sections.UnLockNextLevel("1-1");
        Assert.Equal(3, sections.MapIndex["1-2"].state);

        sections.UnLockNextLevel("1-3");
        Assert.Equal("", sections.GetNextLevel("1-3"));
        Assert.Equal(2, sections.MapIndex["2-1"].state);
        Assert.Null(LastToast());

        sections.UnLockNextLevel("2-3");
        Assert.Equal("", sections.GetNextLevel("2-3"));
        Assert.Equal("This is the last level", LastToast());
    }

    // A win in a chapter that the index lacks (chapter data error) shows a toast instead of
    // throwing, and the level is still marked done.
    [Fact]
    public void WinInAChapterMissingFromTheIndexShowsDataError()
    {
        SectionManager sections = LoadSections(null);
        sections.SectionIndex.Remove(2);

        sections.UpdataLevelStatus("2-1", new int[0]);

        Assert.Equal("Chapter data error", LastToast());
        Assert.Equal(3, sections.MapIndex["2-1"].state);
    }
}
