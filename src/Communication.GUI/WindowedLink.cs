using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Windows;
using Communication.Core;

namespace Communication.GUI
{
    /// <summary>
    /// Executes orders on a communication link for a window of the program
    /// </summary>
    public class WindowedLink
    {
        private readonly Link link;

        /// <param name="link">Link to the device</param>
        /// <param name="owner">Window that waits for the orders, or null; no window of its own is shown</param>
        public WindowedLink(Link link, Window owner)
        {
            this.link = link;
        }

        /// <summary>
        /// Runs the order on the link
        /// </summary>
        /// <returns>Result given by the link</returns>
        public CommResult Execute(string order, List<IList<object>> inputs, List<IList<object>> outputs, CommOptions options, Encoding encoding, ListDictionary parameters)
        {
            return link.Execute(order, inputs, outputs, options, encoding, parameters);
        }
    }
}
