/*
 * Turns a JSON string into a ScanInfo through Unity's JsonUtility. The text must be an object
 * whose "array" field lists entries with snake_case keys. Each entry is copied field by field into
 * a new ScanInfoItem. On success the target's items are replaced; on failure the target is left
 * untouched and false is returned.
 */
using System;
using UnityEngine;

public class ScanInfoUtils {
    public static bool ParseFromJsonString(string dataStr, ref ScanInfo scanInfo) {
        ScanInfoJsonRoot dataJsonObject = JsonUtility.FromJson<ScanInfoJsonRoot>(dataStr);
        // Both the root object and its array must be present; otherwise nothing in scanInfo
        // changes.
        if (dataJsonObject != null && dataJsonObject.array != null) {
            scanInfo.isError = false;
            // Clearing first makes a repeated parse replace the old entries rather than append to
            // them.
            scanInfo.items.Clear();
            // For example, an array of two entries leaves items with a count of 2, in the same
            // order.
            for (int i = 0; i < dataJsonObject.array.Length; ++i) {
                var item = new ScanInfo.ScanInfoItem();
                item.id = dataJsonObject.array[i].id;
                item.name = dataJsonObject.array[i].name;
                item.videoFile = dataJsonObject.array[i].video_file;
                item.arName = dataJsonObject.array[i].ar_name;
                item.thumb = dataJsonObject.array[i].thumb;
                item.scanThumb = dataJsonObject.array[i].scan_thumb;
                item.videoColor = dataJsonObject.array[i].video_color;
                item.videoColorOpen = dataJsonObject.array[i].video_color_open;
                item.playingModel = dataJsonObject.array[i].playing_model;
                item.playingStyle = dataJsonObject.array[i].playing_style;
                item.bulletShow = dataJsonObject.array[i].bullet_show;
                scanInfo.items.Add(item);
            }

            return true;
        } else {
            return false;
        }
    }

    #region Web Json
    /// <summary>
    /// JsonUtility matches fields to JSON keys by name, so renaming a field stops that key from
    /// being read; absent keys keep the field's default.
    /// </summary>
    [Serializable]
    private class ScanInfoJson
    {
        public int id;
        public string name;
        public string video_file;
        public string ar_name;
        public string thumb;
        public string scan_thumb;
        public string video_color;
        public bool video_color_open;
        public int playing_model;
        public int playing_style;
        public bool bullet_show;
    };

    /// <summary>
    /// Wrapper needed because JsonUtility cannot parse a bare top-level JSON array; the payload
    /// must wrap it under the key "array".
    /// </summary>
    [Serializable]
    private class ScanInfoJsonRoot
    {
        public ScanInfoJson[] array;
    };
    #endregion
}
