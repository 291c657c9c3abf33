namespace Fernwartung_Client.filetransfer
{
    /// <summary>
    /// A drive, or a user folder offered as one: a virtual drive has type "virtual" and the
    /// VirtualPath (DOCUMENTS, DESKTOP, ...) that the file transfer maps to the folder.
    /// </summary>
    public class Drive
    {
        public Drive(string name, string description, string type, string format, long totalSize, long totalFreeSpace, long availableFreeSpace, byte[] icon)
        {
            Name = name;
            Description = description;
            Type = type;
            Format = format;
            TotalSize = totalSize;
            TotalFreeSpace = totalFreeSpace;
            AvailableFreeSpace = availableFreeSpace;
            Icon = icon;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Format { get; set; }
        public long TotalSize { get; set; }
        public long TotalFreeSpace { get; set; }
        public long AvailableFreeSpace { get; set; }
        public byte[] Icon { get; set; }
        public string VirtualPath { get; set; }
    }
}
