/*
 * Presents the XNA AvailableNetworkSessionCollection returned by Find through the engine's
 * IAvailableSessionCollection, wrapping each entry in an XNAAvailableSession.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;
using Quasar.GameUtils.Network;

namespace Quasar.GameUtils.XBLIG.Network
{
    class XNAAvailableSessionCollection : IAvailableSessionCollection
    {
        AvailableNetworkSessionCollection collection;
        public XNAAvailableSessionCollection(AvailableNetworkSessionCollection collection)
        {
            this.collection = collection;
        }

        #region IAvailableSessionCollection Members

        public int Count
        {
            get { return collection.Count; }
        }

        /// <summary>
        /// Built lazily with yield. Each enumeration and each indexer call creates new wrappers, so
        /// two wrappers for the same session are different objects.
        /// </summary>
        public IEnumerable<IAvailableSession> Sessions
        {
            get {
                foreach (AvailableNetworkSession ans in collection)
                {
                    yield return new XNAAvailableSession(ans);
                }
                yield break;
            }
        }

        public IAvailableSession this[int index]
        {
            get { return new XNAAvailableSession(collection[index]); }
        }

        #endregion
    }
}
