/*
 * Parses a JSON object into a SchoolInfo with JsonUtility. On success it clears the error flag and
 * overwrites all five fields.
 */
using System;
using UnityEngine;

public class SchoolInfoUtils {
    public static bool ParseFromJsonString(string dataStr, ref SchoolInfo schoolInfo) {
        SchoolInfoJson dataJsonObject = JsonUtility.FromJson<SchoolInfoJson>(dataStr);
        // On failure, false is returned and schoolInfo keeps its earlier values.
        if (dataJsonObject != null) {
            schoolInfo.isError = false;
            schoolInfo.name = dataJsonObject.name;
            schoolInfo.splash = dataJsonObject.splash;
            schoolInfo.datFile = dataJsonObject.dat_file;
            schoolInfo.xmlFile = dataJsonObject.xml_file;
            // The JSON key is "logo", not "logo_file".
            schoolInfo.logoFile = dataJsonObject.logo;

            return true;
        } else {
            return false;
        }
    }

    #region Web Json
    /// <summary>
    /// Field names must equal the JSON keys for JsonUtility to fill them.
    /// </summary>
    [Serializable]
    private class SchoolInfoJson
    {
        public string name;
        public string splash;
        public string dat_file;
        public string xml_file;
        public string logo;
    };
    #endregion
}
