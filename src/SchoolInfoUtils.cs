using System;
using UnityEngine;

public class SchoolInfoUtils {
    /// <summary>
    /// Returns false and leaves the target untouched when parsing yields null; otherwise overwrites
    /// every field and clears the error flag.
    /// </summary>
    public static bool ParseFromJsonString(string dataStr, ref SchoolInfo m_SchoolInfo) {
        SchoolInfoJson dataJsonObject = JsonUtility.FromJson<SchoolInfoJson>(dataStr);
        if (dataJsonObject != null) {
            m_SchoolInfo.isError = false;
            m_SchoolInfo.name = dataJsonObject.name;
            m_SchoolInfo.splash = dataJsonObject.splash;
            m_SchoolInfo.datFile = dataJsonObject.dat_file;
            m_SchoolInfo.xmlFile = dataJsonObject.xml_file;
            m_SchoolInfo.logoFile = dataJsonObject.logo;

            return true;
        } else {
            return false;
        }
    }

    #region Web Json
    /// <summary>
    /// Field names mirror the server keys; the "logo" key feeds logoFile.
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
