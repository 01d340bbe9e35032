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
        /// "array" field. arrayToJson writes that same wrapped form.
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
            return JsonUtility.ToJson(wrapper);
        }
    }

}
