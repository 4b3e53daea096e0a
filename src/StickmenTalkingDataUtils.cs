/// <summary>
/// Names of the analytics events.
/// </summary>
public class StickmenTalkingDataUtils
{
    public enum CustomEvent
    {
        AR_Scan,
    }
}
