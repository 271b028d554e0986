using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

namespace Communication.Core
{
    /// <summary>
    /// Interface to communication link with a device
    /// </summary>
    public interface Link
    {
        /// <summary>
        /// Executes an order on the device
        /// </summary>
        /// <param name="order">Order name</param>
        /// <param name="inputs">Rows sent to the device, or null</param>
        /// <param name="outputs">Rows read from the device are added here, or null</param>
        /// <param name="options">Link options</param>
        /// <param name="encoding">Encoding of texts on the device</param>
        /// <param name="parameters">Order parameters, such as From and To of a range, or null</param>
        CommResult Execute(string order, List<IList<object>> inputs, List<IList<object>> outputs, CommOptions options, Encoding encoding, ListDictionary parameters);

        string GetErrorMessage(int errorCode);
    }
}
