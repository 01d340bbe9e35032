/*
 * Drives the handbook screen's BookManager in a loaded scene. NewHandbook builds the UI objects
 * and fills every inspector field while the component is disabled, then enables it so its start-up
 * sees a complete setup. The test reads texts, sprites, active flags and the model clone after one
 * frame, then again after OnPageClick and OnButtonClick. This pins down how a page's Font strings,
 * ImageModels and ModelVector3 reach the screen, and that each chapter keeps its own page.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HandbookTests : GameTest
{
    /// <summary>
    /// The pivot (0.5, 0.5) centres the sprite; the size matters only for picture, whose 320x240 is
    /// expected back as a rect size.
    /// </summary>
    static Sprite NewSprite(string name, int w, int h)
    {
        Sprite sprite = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// The RectTransform is added before parenting so the object is a UI element under the canvas;
    /// SetParent with false keeps the local position, rotation and scale it was created with.
    /// </summary>
    static T NewUI<T>(Transform parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static BookManager.HandBookModel Page(string model, string[] font, params BookManager.ImageModel[] images)
    {
        // Font holds four strings per page; with English texts loaded the test expects index 2 as
        // the title and index 3 as the body, for example "Move" and "One step\nforward". The
        // second ModelVector3 entry is the value the test expects as the model clone's localScale.
        return new BookManager.HandBookModel
        {
            ObjectModel = new GameObject(model),
            ModelVector3 = new[] { new Vector3(0, -50, 0), new Vector3(80, 80, 80), new Vector3(0, 30, 0) },
            Font = font,
            ImageModels = images
        };
    }

    // The "handbook" scene: chapter buttons, page dots, the notes, the model stage and the picture
    // slots, with two chapters (two pages, then one) in the inspector.
    static BookManager NewHandbook(Sprite[] buttonSprites, Sprite picture, Sprite icon)
    {
        Transform canvas = NewCanvas().transform;
        GameObject audio = new GameObject("Audio");
        // The object stays inactive while the clip list is set, so the controller's Awake, which
        // Unity defers on inactive objects, runs only once the object is activated with the click
        // clip in place.
        audio.SetActive(false);
        telteNiaAudioController audioController = audio.AddComponent<telteNiaAudioController>();
        audioController.clips = new[] { AudioClip.Create("block-click", 4410, 1, 44100, false) };
        audio.SetActive(true);

        BookManager book = new GameObject("BookManager").AddComponent<BookManager>();
        // Start runs only for an enabled component, so BookManager stays disabled until every
        // field below is set and its first read finds the full setup.
        book.enabled = false;
        book.ButtonSprite = buttonSprites;
        book.NoteColor = new[] { Color.gray, Color.white };
        book.ButtonImageArr = new[] { NewUI<Image>(canvas, "Chapter1"), NewUI<Image>(canvas, "Chapter2") };
        book.ButtonNoteText = new[] { NewUI<Text>(book.ButtonImageArr[0].transform, "Text"), NewUI<Text>(book.ButtonImageArr[1].transform, "Text") };
        book.Note = new[] { NewUI<Text>(canvas, "Title"), NewUI<Text>(canvas, "Body") };
        book.NoteRect = (RectTransform)book.Note[0].transform;
        book.Blockshow = (RectTransform)NewUI<Image>(canvas, "Blockshow").transform;
        // Three page dots serve chapters of at most two pages; the test expects the third dot to
        // stay hidden.
        book.PageImageArr = new[] { NewUI<Image>(canvas, "Dot1"), NewUI<Image>(canvas, "Dot2"), NewUI<Image>(canvas, "Dot3") };
        book.AudioController = audioController;
        book.ImageObjectArr = new Image[5];
        for (int i = 0; i < 5; i++)
        {
            book.ImageObjectArr[i] = NewUI<Image>(canvas, "Picture" + i);
        }
        // Only pictures 0 and 2 have tracked rects. The test expects picture 2's rect to slide to
        // the x and y of its ImageAngle (200, 10), and picture 0's rect to take the 320x240 size
        // of the sprite placed in slot 1.
        book.ImageObjectRect = new[] { (RectTransform)book.ImageObjectArr[0].transform, (RectTransform)book.ImageObjectArr[2].transform };
        // ImageObjIndex picks a slot of ImageObjectArr; a slot the open page does not name is
        // expected to be hidden, as slot 1 is on chapter 1, page 1.
        book.HandBookData = new[]
        {
            new BookManager.HandBookModels { HandBookModel = new[]
            {
                Page("MoveBlock", new[] { "移动", "向前\\n一格", "Move", "One step\\nforward" },
                    new BookManager.ImageModel { ImageObjIndex = 2, ImageAngle = new Vector3(200, 10, 0) },
                    new BookManager.ImageModel { ImageObjIndex = 3, ImageAngle = new Vector3(0, 0, 90) }),
                Page("MoveBlock2", new[] { "移动", "两格", "Move twice", "Two steps" })
            } },
            new BookManager.HandBookModels { HandBookModel = new[]
            {
                Page("JumpBlock", new[] { "跳跃", "向上", "Jump", "Up one step" },
                    new BookManager.ImageModel { ImageObjIndex = 1, Sprites = picture },
                    new BookManager.ImageModel { ImageObjIndex = 4, Sprites = icon })
            } }
        };
        book.enabled = true;
        return book;
    }

    // The handbook opens on chapter 1 in the chosen language; page dots and chapter buttons
    // switch the text, pictures and model, and each chapter keeps its last page.
    [Fact]
    public void ChaptersAndPagesShowTheirTextsPicturesAndModel()
    {
        SignInAsGuest();
        LoadTexts(GameManager.Language.English);
        SceneManager.LoadScene("handbook");
        Sprite[] states = { NewSprite("off", 1, 1), NewSprite("on", 1, 1), NewSprite("dot", 1, 1), NewSprite("dotOn", 1, 1) };
        Sprite picture = NewSprite("picture", 320, 240);
        Sprite icon = NewSprite("icon", 64, 64);
        BookManager book = NewHandbook(states, picture, icon);
        // One frame lets Start and the first Update run before the asserts.
        EngineLoop.Frame();

        Assert.Equal("Move", book.ButtonNoteText[0].text);
        Assert.Equal("Jump", book.ButtonNoteText[1].text);
        Assert.Equal("Move", book.Note[0].text);
        // The Font string holds a backslash followed by n, because the C# literal escapes it,
        // while the expected text has a real line break, so the two-character sequence is expected
        // to become a newline.
        Assert.Equal("One step\nforward", book.Note[1].text);
        Assert.Equal(new Vector2(368, 118), book.NoteRect.sizeDelta);
        // states holds button off, button on, dot and current dot, in that order; the open
        // chapter's button and the current page's dot take the "on" sprites.
        Assert.Same(states[1], book.ButtonImageArr[0].overrideSprite);
        // Chapter 1 has two pages, so the second dot is shown and the third is hidden.
        Assert.True(book.PageImageArr[1].gameObject.activeSelf);
        Assert.False(book.PageImageArr[2].gameObject.activeSelf);
        Assert.Same(states[3], book.PageImageArr[0].overrideSprite);
        Assert.Equal("MoveBlock(Clone)", book.Blockshow.GetChild(0).name);
        Assert.Equal(new Vector3(80, 80, 80), book.Blockshow.GetChild(0).localScale);
        Assert.True(book.ImageObjectArr[2].gameObject.activeSelf && book.ImageObjectArr[3].gameObject.activeSelf);
        Assert.False(book.ImageObjectArr[1].gameObject.activeSelf);
        // Picture 3's ImageAngle (0, 0, 90) is expected as its local rotation, compared to three
        // decimals.
        Assert.Equal(90f, book.ImageObjectArr[3].transform.localEulerAngles.z, 3);
        // One frame into the slide, x lies between the start and the target 200; thirty more
        // frames are expected to finish the move.
        Assert.InRange(book.ImageObjectRect[1].anchoredPosition.x, 100f, 150f);
        EngineLoop.Frames(30);
        Assert.Equal(new Vector2(200, 10), book.ImageObjectRect[1].anchoredPosition);

        book.OnPageClick(1);
        Assert.Equal("Move twice", book.Note[0].text);
        // Only the title changed, from "Move" to "Move twice", and the note rect widens from 368
        // to 460 while its height stays 118.
        Assert.Equal(new Vector2(460, 118), book.NoteRect.sizeDelta);
        Assert.Same(states[2], book.PageImageArr[0].overrideSprite);
        Assert.Same(states[3], book.PageImageArr[1].overrideSprite);
        // Switching page replaces the model, so exactly one clone remains under Blockshow.
        Assert.Equal(1, book.Blockshow.childCount);
        Assert.Equal("MoveBlock2(Clone)", book.Blockshow.GetChild(0).name);
        Assert.False(book.ImageObjectArr[2].gameObject.activeSelf);

        book.OnButtonClick(1);
        Assert.Equal("Jump", book.Note[0].text);
        Assert.Same(states[0], book.ButtonImageArr[0].overrideSprite);
        Assert.Same(states[1], book.ButtonImageArr[1].overrideSprite);
        Assert.Equal(Color.white, book.ButtonNoteText[1].color);
        // Chapter 2 has a single page, so even its first dot is hidden.
        Assert.False(book.PageImageArr[0].gameObject.activeSelf);
        Assert.Same(picture, book.ImageObjectArr[1].overrideSprite);
        Assert.Equal(new Vector2(320, 240), book.ImageObjectRect[0].sizeDelta);
        Assert.Same(icon, book.ImageObjectArr[4].overrideSprite);
        Assert.Equal("JumpBlock(Clone)", book.Blockshow.GetChild(0).name);

        // Back to chapter 1 on its last page; tapping the open chapter again changes nothing.
        book.OnButtonClick(0);
        // The second tap on the already open chapter is expected to leave page, text and model
        // untouched; the extra frame below catches a second clone that would show up late.
        book.OnButtonClick(0);
        Assert.Equal("Move twice", book.Note[0].text);
        Assert.Same(states[3], book.PageImageArr[1].overrideSprite);
        EngineLoop.Frame();
        Assert.Equal(1, book.Blockshow.childCount);
        Assert.Empty(EngineLoop.Errors);
    }
}
