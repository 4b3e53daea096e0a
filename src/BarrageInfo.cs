using System.Collections.Generic;

/// <summary>
/// The barrages of this run, in the order they were sent.
/// </summary>
public class BarrageInfo
{
    private List<BarrageInfoItem> m_Items = new List<BarrageInfoItem>();

    public List<BarrageInfoItem> items
    {
        get { return m_Items; }
    }

    public class BarrageInfoItem
    {
        private string m_Text;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }
}
