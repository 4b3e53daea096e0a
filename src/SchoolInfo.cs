/*
 * Holds one school record parsed from JSON, together with an error flag. SchoolInfoUtils fills it,
 * and Clear resets it.
 */
using UnityEngine;

public class SchoolInfo {
    private string m_Name;
    private string m_Splash;
    private string m_DatFile;
    private string m_XmlFile;
    private string m_LogoFile;

    /// <summary>
    /// Starts true, so an instance reads as failed until a parse succeeds.
    /// </summary>
    private bool m_IsError = true;

    public bool isError {
        get { return m_IsError; }
        set { m_IsError = value; }
    }

    public string name {
        get { return m_Name; }
        set { m_Name = value; }
    }

    public string splash {
        get { return m_Splash; }
        set { m_Splash = value; }
    }

    public string datFile {
        get { return m_DatFile; }
        set { m_DatFile = value; }
    }

    public string xmlFile {
        get { return m_XmlFile; }
        set { m_XmlFile = value; }
    }

    public string logoFile {
        get { return m_LogoFile; }
        set { m_LogoFile = value; }
    }

    /// <summary>
    /// Unlike a new instance, whose strings stay null, Clear leaves every string empty.
    /// </summary>
    public void Clear() {
        m_IsError = true;
        m_Name = string.Empty;
        m_Splash = string.Empty;
        m_DatFile = string.Empty;
        m_XmlFile = string.Empty;
        m_LogoFile = string.Empty;
    }
}
