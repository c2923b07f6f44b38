/*
 * Exposes an XNA NetworkSessionProperties as the engine's ISessionProperties, forwarding count,
 * indexed get and set, and enumeration of its nullable integer slots. The Properties getter hands
 * back the wrapped object so XBLIGNetworkInterface can pass it to NetworkSession calls.
 */
using System.Collections.Generic;
using Quasar.GameUtils.Network;
using System.Collections;

namespace Quasar.GameUtils.XBLIG.Network
{
    class XBLIGSessionProperties : ISessionProperties, IEnumerable<int?>
    {
        Microsoft.Xna.Framework.Net.NetworkSessionProperties properties;

        public XBLIGSessionProperties(Microsoft.Xna.Framework.Net.NetworkSessionProperties sessionProperties)
        {
            this.properties = sessionProperties;
        }

        public Microsoft.Xna.Framework.Net.NetworkSessionProperties Properties { get { return properties; } }

        public int Count
        {
            get { return properties.Count; }
        }

        public int? this[int index]
        {
            get
            {
                return properties[index];
            }
            // Writes go straight into the XNA object, so they show up in Properties without any
            // copying.
            set
            {
                properties[index] = value;
            }
        }

        public IEnumerator<int?> GetEnumerator()
        {
            return properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return properties.GetEnumerator();
        }
    }
}
