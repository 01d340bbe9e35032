using UnityEngine;

namespace telteNia
{
    public class JsonHelper
    {
        [System.Serializable]
        private class Wrapper<T>
        {
            public T[] array;
        }

        /// <summary>
        /// JsonUtility cannot read a top-level array, so the text is wrapped in an object with an
        /// "array" field. arrayToJson writes the bare array, which reads back here.
        /// </summary>
        public static T[] getJsonArray<T>(string json)
        {
            string newJson = "{ \"array\": " + json + "}";
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
            return wrapper.array;
        }

        public static string arrayToJson<T>(T[] array)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.array = array;
            string json = JsonUtility.ToJson(wrapper);
            return json.Substring(json.IndexOf(':') + 1, json.LastIndexOf('}') - json.IndexOf(':') - 1);
        }
    }

}
