/*
 * Checks the config update, which compares the server's file list from client_config.json with the
 * version.json in the persistent folder. Init takes that list and a completion callback, runs
 * inside the engine loop because downloads take frames, and is awaited by polling the done flag.
 * The first fact seeds version.json through CreateMD5File to set up a partial update, then adds a
 * name that points outside the folder. The second fact starts from a folder without version.json.
 * Downloaded contents are compared with the copies under StreamingAssets/Config.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class ConfigUpdateTests : GameTest
{
    // The server's file list is compared with the persistent version.json; only the files that
    // are new or whose MD5 changed are downloaded, then version.json lists the local files. A name
    // leading out of the persistent folder is refused with a notice and stops the queue.
    [Fact]
    public void ChangedFilesAreDownloaded()
    {
        NewCanvas();
        FileDataModelList remote = RemoteList();
        string folder = Application.persistentDataPath;
        Directory.CreateDirectory(folder);
        FileDataModelList local = new FileDataModelList();
        foreach (FileDataModel file in remote.files.Where(f => f.file == "avatar.json" || f.file == "item.json" || f.file == "map.json"))
        {
            // map.json gets a wrong MD5 so it counts as changed, while avatar.json and item.json
            // keep the server's MD5 and must not be fetched.
            local.files.Add(new FileDataModel { file = file.file, MD5 = file.file == "map.json" ? "old" : file.MD5 });
        }
        // Writes version.json from this list; Init compares the server's list against it.
        VersionManager.Instance.CreateMD5File(folder, local);

        bool done = false;
        EngineLoop.Run(() => VersionManager.Instance.Init(remote, () => done = true));
        RunUntil(() => done);

        string shipped = Path.Combine(Application.streamingAssetsPath, "Config");
        // These files stay absent even though version.json lists them, which shows that unchanged
        // files are skipped rather than copied.
        Assert.False(File.Exists(Path.Combine(folder, "avatar.json")));
        Assert.False(File.Exists(Path.Combine(folder, "item.json")));
        Assert.Equal(File.ReadAllText(Path.Combine(shipped, "map.json")), File.ReadAllText(Path.Combine(folder, "map.json")));
        Assert.Equal(File.ReadAllText(Path.Combine(shipped, "text_EN.json")), File.ReadAllText(Path.Combine(folder, "text_EN.json")));
        string version = File.ReadAllText(Path.Combine(folder, "version.json"));
        // After the update, version.json holds the server's MD5 for map.json. Avatar.json is
        // dropped from it because the file is not on disk.
        Assert.Contains(remote.files.Single(f => f.file == "map.json").MD5, version);
        Assert.DoesNotContain("avatar.json", version);

        done = false;
        // Inserted at index 0 so that the bad name is met before any other file. Its url is copied
        // from a real entry.
        remote.files.Insert(0, new FileDataModel { file = "../outside.json", MD5 = "x", url = remote.files[0].url });
        EngineLoop.Run(() => VersionManager.Instance.Init(remote, () => done = true));
        RunUntil(() => Object.FindObjectOfType<AlertView>() != null);
        EngineLoop.Frames(5);
        // The alert carries the fixed file-name message checked here. Nothing is written above the
        // folder, and done stays false because the queue stops at this entry.
        Assert.Equal("文件名错误", Object.FindObjectOfType<AlertView>().msg);
        Assert.False(File.Exists(Path.Combine(folder, "..", "outside.json")));
        Assert.False(done);
        Assert.Empty(EngineLoop.Errors);
    }

    // On a first run (no version.json yet): every file of the server's list is downloaded.
    [Fact]
    public void FirstRunDownloadsEveryListedFile()
    {
        FileDataModelList remote = RemoteList();
        bool done = false;
        EngineLoop.Run(() => VersionManager.Instance.Init(remote, () => done = true));
        RunUntil(() => done);

        string folder = Application.persistentDataPath;
        // Both name lists are sorted so that order does not matter, and version.json is left out.
        // The folder must then hold exactly the server's files.
        Assert.Equal(remote.files.Select(f => f.file).OrderBy(f => f), Directory.GetFiles(folder).Select(Path.GetFileName).Where(f => f != "version.json").OrderBy(f => f));
        Assert.Equal(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Config", "map.json")), File.ReadAllText(Path.Combine(folder, "map.json")));
        Assert.Contains(remote.files[0].MD5, File.ReadAllText(Path.Combine(folder, "version.json")));
    }

    static FileDataModelList RemoteList()
    {
        using (HttpClient client = new HttpClient())
        {
            // .Result blocks until the JSON list arrives, and the using block disposes the client
            // afterwards.
            return JsonUtility.FromJson<FileDataModelList>(client.GetStringAsync(Server.Url + "client_config.json").Result);
        }
    }
}
