/*
 * Holds the result of a scan lookup: an error flag plus a list of entries.
 * ScanInfoUtils.ParseFromJsonString clears the flag and refills the list in place. Clear puts it
 * back into its starting state.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScanInfo {
    /// <summary>
    /// Starts true, so a new or cleared instance reads as failed until a parse succeeds and sets it
    /// false.
    /// </summary>
    private bool m_IsError = true;

    /// <summary>
    /// Created once and never replaced, so every caller holding this list sees later Clear calls
    /// and refills.
    /// </summary>
    private List<ScanInfoItem> m_Items = new List<ScanInfoItem>();

    public bool isError {
        get { return m_IsError; }
        set { m_IsError = value; }
    }

    /// <summary>
    /// The getter gives out the live list, not a copy, so callers add to and clear it directly.
    /// </summary>
    public List<ScanInfoItem> items {
        get { return m_Items; }
    }

    /// <summary>
    /// Restores the constructed state: error flag true and the same list emptied in place.
    /// </summary>
    public void Clear() {
        m_IsError = true;
        m_Items.Clear();
    }

    /// <summary>
    /// Plain data holder that ScanInfoUtils fills, one per entry of the parsed JSON array, keeping
    /// the array's order.
    /// </summary>
    public class ScanInfoItem {
        private int m_Id;

        public int id {
            get { return m_Id; }
            set { m_Id = value; }
        }

        private string m_Name;

        public string name {
            get { return m_Name; }
            set { m_Name = value; }
        }

        private string m_VideoFile;

        public string videoFile {
            get { return m_VideoFile; }
            set { m_VideoFile = value; }
        }

        private string m_ARName;

        public string arName {
            get { return m_ARName; }
            set { m_ARName = value; }
        }

        private string m_Thumb;

        public string thumb {
            get { return m_Thumb; }
            set { m_Thumb = value; }
        }

        private string m_ScanThumb;

        public string scanThumb {
            get { return m_ScanThumb; }
            set { m_ScanThumb = value; }
        }

        private string m_VideoColor;

        public string videoColor {
            get { return m_VideoColor; }
            set { m_VideoColor = value; }
        }

        private bool m_VideoColorOpen;

        public bool videoColorOpen {
            get { return m_VideoColorOpen; }
            set { m_VideoColorOpen = value; }
        }

        private int m_PlayingModel;

        public int playingModel {
            get { return m_PlayingModel; }
            set { m_PlayingModel = value; }
        }

        private int m_PlayingStyle;

        public int playingStyle {
            get { return m_PlayingStyle; }
            set { m_PlayingStyle = value; }
        }

        private bool m_BulletShow;

        public bool bulletShow {
            get { return m_BulletShow; }
            set { m_BulletShow = value; }
        }
    }
}
