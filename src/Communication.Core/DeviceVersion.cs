namespace Communication.Core
{
    /// <summary>
    /// Model and version of a device, such as a cash register
    /// </summary>
    /// <remarks>
    /// Two versions with the same name and numbers are equal, so they can be looked up in dictionaries built apart
    /// </remarks>
    public class DeviceVersion
    {
        public DeviceVersion(string name, int majorVersion, int minorVersion)
        {
            Name = name;
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
        }

        public string Name { get; private set; }

        public int MajorVersion { get; private set; }

        public int MinorVersion { get; private set; }

        public override bool Equals(object obj)
        {
            DeviceVersion other = obj as DeviceVersion;
            return other != null && Name == other.Name && MajorVersion == other.MajorVersion && MinorVersion == other.MinorVersion;
        }

        public override int GetHashCode()
        {
            return (Name ?? string.Empty).GetHashCode() ^ (MajorVersion << 16) ^ MinorVersion;
        }
    }
}
