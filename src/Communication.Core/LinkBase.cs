using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

namespace Communication.Core
{
    /// <summary>
    /// Base class of communication links
    /// </summary>
    public abstract class LinkBase : Link
    {
        /// <summary>
        /// Devices that this link talks to
        /// </summary>
        public abstract DeviceVersion[] SupportedDevices { get; }

        public abstract CommResult Execute(string order, List<IList<object>> inputs, List<IList<object>> outputs, CommOptions options, Encoding encoding, ListDictionary parameters);

        public abstract string GetErrorMessage(int errorCode);
    }
}
