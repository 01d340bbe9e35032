/*
 * Uploads level config JSON and thumbnail images in two stages. It first requests an upload token,
 * bucket URL and file name for a key prefix, then uploads the bytes with the Qiniu client. success
 * receives bucket_url/filename, and failure is called without detail when either the token request
 * or the upload fails.
 */
using UnityEngine;
using LitJson;
using Qiniu.IO;
using Qiniu.Http;

public class UploadManager : MonoBehaviour
{
    /// <summary>
    /// Prefixes put in front of the level id, so a config and a thumbnail for the same id get
    /// distinct keys.
    /// </summary>
    public const string uploadPrefix_consumer_level_config = "consumer-config-";
    public const string uploadPrefix_consumer_level_thumbnail = "consumer-thumbnail-";
    public static void UploadLevelConfig(string id, byte[] data, System.Action<string> success, System.Action failure)
    {
        UploadFile(uploadPrefix_consumer_level_config + id, "json", data, success, failure);
    }

    public static void UploadLevelThumbnail(string id, byte[] data, System.Action<string> success, System.Action failure)
    {
        UploadFile(uploadPrefix_consumer_level_thumbnail + id, "jpg", data, success, failure);
    }

    private static void GetZendenixQiniuToken(int count, string prefix, string type, System.Action<string, string, string> success, System.Action failure)
    {
        SingletonTemplate<HttpRequest>.Instance.GET(
            "https://api.boxhost.example/tiger/cdn/token/" + count + "?prefix=teltenia/" + prefix + "&type=" + type,
            true,
            (string text) =>
            {
                // Only bucket_url and the token and filename of the first entry in data are read
                // from the reply.
                JsonData data = LitJson.JsonMapper.ToObject(text);

                success.Invoke(data["bucket_url"].ToString(), data["data"][0]["token"].ToString(), data["data"][0]["filename"].ToString());
            },
            (string error, string message) =>
            {
                failure.Invoke();
            }
        );
    }

    private static void UploadFile(string id, string type, byte[] data, System.Action<string> success, System.Action failure)
    {
        GetZendenixQiniuToken(1, id, type, (string bucket_url, string token, string filename) =>
        {
            // The 10 * 1024 * 1024 byte value goes to the uploader's constructor; the upload runs
            // synchronously inside the token callback, and any result code other than 200 counts
            // as failure.
            Qiniu.IO.UploadManager uploader = new Qiniu.IO.UploadManager(10 * 1024 * 1024, false);
            HttpResult result = uploader.UploadData(data, filename, token);
            if (result.Code != 200)
            {
                failure.Invoke();
                Debug.Log("上传失败");
            }
            else
            {
                success(bucket_url + "/" + filename);
            }
        }, () =>
        {
            failure.Invoke();
        });
    }
}
