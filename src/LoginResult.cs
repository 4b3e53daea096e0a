/// <summary>
/// The answer of the last login. isError means the server could not be reached; a refused login
/// leaves it false with isLogin false.
/// </summary>
public class LoginResult
{
    private bool m_IsError = false;
    private bool m_IsLogin = false;
    /// <summary>
    /// After `Clear` this is 0, which requests made before a login send as the school id.
    /// </summary>
    private int m_SchoolId;
    /// <summary>
    /// Starts and resets to an empty string, never null.
    /// </summary>
    private string m_School = string.Empty;
    private bool m_IsStudent;
    private bool m_IsTeacher;
    private bool m_OtherPermission;

    public bool isError
    {
        get { return m_IsError; }
        set { m_IsError = value; }
    }

    public bool isLogin
    {
        get { return m_IsLogin; }
        set { m_IsLogin = value; }
    }

    public int schoolId
    {
        get { return m_SchoolId; }
        set { m_SchoolId = value; }
    }

    public string school
    {
        get { return m_School; }
        set { m_School = value; }
    }

    public bool isStudent
    {
        get { return m_IsStudent; }
        set { m_IsStudent = value; }
    }

    public bool isTeacher
    {
        get { return m_IsTeacher; }
        set { m_IsTeacher = value; }
    }

    public bool otherPermission
    {
        get { return m_OtherPermission; }
        set { m_OtherPermission = value; }
    }

    /// <summary>
    /// Puts every field back to its starting value. `StickmenNetwork` calls it before filling in
    /// each login answer and on logout, so no field is carried over from an earlier login.
    /// </summary>
    public void Clear()
    {
        m_IsError = false;
        m_IsLogin = false;
        m_SchoolId = 0;
        m_School = string.Empty;
        m_IsStudent = false;
        m_IsTeacher = false;
        m_OtherPermission = false;
    }
}
