/*
 * Keeps local resource files in step with a remote list of file names and MD5 hashes. Init
 * compares the remote list with the local version.json to build a queue of files to fetch.
 * IEnumeratorQueue downloads them one at a time into the persistent data folder, and once the
 * queue is empty, version.json is rewritten from Helper.GetLocalFileData. needUpdateFiles is the
 * shared queue, and entries leave it only after their download completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;
using LitJson;
using telteNia;

/// <summary>
/// 资源管理
/// </summary>
[Serializable]
public class FileDataModel
{
    /// <summary>
    /// 文件全称
    /// </summary>
    public string file;

    /// <summary>
    /// Md5校验码
    /// </summary>
    public string MD5;

    /// <summary>
    /// Download address for the file; CreateMD5File does not write it to version.json.
    /// </summary>
    public string url;
}

/// <summary>
/// 文件数据列表
/// </summary>
public class FileDataModelList
{
    public List<FileDataModel> files = new List<FileDataModel>();
}

public class VersionManager : SingletonTemplate<VersionManager>
{
    //需要更新的文件列表
    private List<FileDataModel> needUpdateFiles = new List<FileDataModel>();

    /// <summary>
    /// 更新本地MD5列表文件
    /// </summary>
    /// <param name="filePath">文件目录路径</param>
    /// <param name="data">本地文件数据列表</param>
    public void CreateMD5File(string filePath, FileDataModelList data)
    {
        // The output has the shape {"files":[{"file":...,"MD5":...}]}, which Init reads back into
        // FileDataModelList with JsonUtility.
        string name = "version.json";

        //序列化写入C#对象的记录
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);
        writer.WriteObjectStart();
        writer.WritePropertyName("files");
        writer.WriteArrayStart();
        //写入所有资源对象的名字
        foreach (FileDataModel item in data.files)
        {
            //写入字段
            writer.WriteObjectStart();
            writer.WritePropertyName("file");
            writer.Write(item.file);
            writer.WritePropertyName("MD5");
            writer.Write(item.MD5);
            writer.WriteObjectEnd();
        }
        writer.WriteArrayEnd();
        writer.WriteObjectEnd();

        //创建json文件
        FileStream fileStream = new FileStream(filePath + "//" + name, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
        StreamWriter sw = new StreamWriter(fileStream);
        // Closing the writer flushes the text before the stream is closed.
        sw.WriteLine(sb.ToString());
        sw.Close();
        fileStream.Close();
        fileStream.Dispose();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(FileDataModelList remoteMD5, Action OnComplete)
    {
        string filePath = Helper.GetPersistentDataPath();
        string pathName = filePath + "/version.json";
        FileDataModelList localMD5 = new FileDataModelList();
        Debug.Log(pathName);
        // With no local version.json this is a first run: every file of remoteMD5 is queued.
        if (!File.Exists(pathName))
        {
            //如果本地的Md5文件不存在，直接下载资源
            if (remoteMD5 != null)
            {
                needUpdateFiles.AddRange(remoteMD5.files);
            }
            // After the downloads, version.json is built from Helper.GetLocalFileData rather than
            // from remoteMD5.
            IEnumeratorQueue(delegate
            {
                //更新完成，本地保存新的MD5文件
                CreateMD5File(filePath, Helper.GetLocalFileData());
                if (OnComplete != null)
                {
                    OnComplete();
                }
            });
        }
        else
        {
            //更新
            if (remoteMD5 == null)
            {
                print("remote md5 file is empty");
                OnComplete();
                return;
            }
            StartCoroutine(Helper.LoadMD5File("version.json", delegate (string json) {

                localMD5 = JsonUtility.FromJson<FileDataModelList>(json);
                // Each remote entry is queued and then removed if a local entry has the same name
                // and hash; a remote file that is missing locally or whose MD5 differs stays in
                // the queue.
                foreach (FileDataModel remoteItem in remoteMD5.files)
                {
                    needUpdateFiles.Add(remoteItem);
                    foreach (FileDataModel localItem in localMD5.files)
                    {
                        if (remoteItem.file == localItem.file && remoteItem.MD5 == localItem.MD5)
                        {
                            needUpdateFiles.Remove(remoteItem);
                        }
                    }
                }
                IEnumeratorQueue(delegate
                {
                    //更新完成，本地保存新的MD5文件
                    CreateMD5File(filePath, Helper.GetLocalFileData());
                    if (OnComplete != null)
                    {
                        OnComplete();
                    }
                });
            }));
        }
    }

    /// <summary>
    /// 队列下载
    /// </summary>
    public void IEnumeratorQueue(Action OnComplete = null)
    {
        // Called again after each download, so the queue drains front to back, and OnComplete runs
        // once the queue is empty.
        if (needUpdateFiles.Count <= 0)//如果文件列表为空，执行下载完成回调
        {
            if (OnComplete != null)
            {
                OnComplete();
            }
            return;
        }

        string url = needUpdateFiles[0].url;
        string name = needUpdateFiles[0].file;
        StartCoroutine(DownLoadJsonFile(url, name, delegate ()
        {
            if (needUpdateFiles.Count > 0)
            {
                // The head entry is removed only after its download reports success; if a download
                // fails, this callback is not reached, so the queue stops there and the final
                // callback never runs.
                needUpdateFiles.Remove(needUpdateFiles[0]);
                IEnumeratorQueue(OnComplete);
            }
        }));
    }

    /// <summary>
    /// 下载Josn文件
    /// </summary>
    public static IEnumerator DownLoadJsonFile(string url, string name, Action OnComplete)
    {
        string targetPath;
        // The name from the remote list must resolve inside the persistent data folder; otherwise
        // this download stops with an alert.
        if (!TryGetPathInFolder(Helper.GetPersistentDataPath(), name, out targetPath))
        {
            Debug.Log("invalid file name: " + name);
            AlertViewManager.ShowAlertView("提示", true).SetMessage("文件名错误");
            yield break;
        }

        WWW www = new WWW(url);
        yield return www;
        // On a network error, an alert is shown and OnComplete is not invoked.
        if (www.error != null)
        {
            Debug.Log(www.error);
            AlertViewManager.ShowAlertView("提示", true).SetMessage("文件名错误");
        }
        else
        {
            Debug.Log("下载完成");
            byte[] data;
            data = www.bytes;
            // FileMode.Create overwrites any existing copy with the downloaded bytes.
            FileStream fs = new FileStream(targetPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            BinaryWriter bw = new BinaryWriter(fs);
            bw.Write(data);
            bw.Close();
            fs.Close();
            OnComplete();
        }
        www.Dispose();
    }

    /// <summary>
    /// 获取目录下文件的完整路径，文件必须位于该目录内
    /// </summary>
    private static bool TryGetPathInFolder(string folder, string name, out string fullPath)
    {
        fullPath = null;
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        try
        {
            // baseFull ends with exactly one separator, so a sibling folder such as 'data2' does
            // not pass the prefix test against 'data/'.
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string candidate = Path.GetFullPath(Path.Combine(baseFull, name));
            // A name that resolves to the folder itself, like '.', or to a path outside it, like
            // '../x', is rejected; errors from GetFullPath on malformed names also return false.
            if (!candidate.StartsWith(baseFull, StringComparison.Ordinal) || candidate.Length == baseFull.Length)
            {
                return false;
            }
            fullPath = candidate;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }


}
