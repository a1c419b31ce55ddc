namespace ALREVIO.WinLibrary
{
    public enum Browser
    {
        IE,
        Chrome,
        Firefox,
        Opera,
        Safari,
        Skype
    }

    /// <summary>
    /// What a browser helper registers its files and folders under; the value indexes the sizes
    /// that BrowserHelper.GetSize returns.
    /// </summary>
    public enum CleanInfoType
    {
        CleanTemporary,
        CleanHistory,
        CleanCookie,
        CleanDownloads,
        CleanForm
    }

    /// <summary>
    /// What to clean.
    /// </summary>
    public class BrowserCleanerInfo
    {
        public bool CleanTemporary { get; set; }
        public bool CleanHistory { get; set; }
        public bool CleanCookie { get; set; }
        public bool CleanDownloads { get; set; }
        public bool CleanForm { get; set; }
        public bool CleanIndex { get; set; }
        public bool CleanSkypeChat { get; set; }
        public bool CleanSkypeReceivedFiles { get; set; }
    }

    public class CleanedObjectInfo
    {
        public bool isDirectory;
        public string path;
    }
}
