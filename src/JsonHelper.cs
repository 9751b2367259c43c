using UnityEngine;

public static class JsonHelper
{
    // Wraps a JSON array inside an object so Unity can parse it
    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] array;
    }

    // Converts: "[ {...}, {...} ]"
    // Into: { "array": [ {...}, {...} ] }
    public static T[] FromJson<T>(string json)
    {
        // JsonUtility cannot parse a top-level array. The key must match the field name "array".
        string wrapped = "{ \"array\": " + json + "}";

        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(wrapped);
        return wrapper.array;
    }
}
