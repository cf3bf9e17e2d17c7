/*
 * Keeps a map from panel id to panel data that several threads can share, with every read and
 * write done under one lock object. Lookups and removals give null for an unknown id. GetAndRemove
 * reads and deletes an entry in one locked step, so two callers cannot both receive the same
 * panel.
 */
using System.Collections;
using System.Collections.Generic;

namespace GUIClient
{
    internal class PanelList
    {
        private object cs = new object();

        private Dictionary<int, SysPanelData> panelList = new Dictionary<int, SysPanelData>();

        internal int Count
        {
            get
            {
                lock (cs)
                {
                    return panelList.Count;
                }
            }
        }

        internal SysPanelData this[int panelId]
        {
            get
            {
                lock (cs)
                {
                    SysPanelData panelData;
                    return panelList.TryGetValue(panelId, out panelData) ? panelData : null;
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate id, so a panel must be removed before it can be
        /// added again.
        /// </summary>
        internal void Add( int panelId, SysPanelData panelData )
        {
            lock( cs )
            {
                panelList.Add( panelId, panelData );
            }
        }

        internal SysPanelData GetAndRemove( int panelId )
        {
            lock( cs )
            {
                SysPanelData panelData;
                if( panelList.TryGetValue( panelId, out panelData ) )
                {
                    panelList.Remove( panelId );
                }
                else
                {
                    panelData = null;
                }
                return panelData;
            }
        }

        internal void Remove( int panelId )
        {
            lock( cs )
            {
                panelList.Remove( panelId );
            }
        }

        /// <summary>
        /// An unknown id is ignored; the state is only written while the lock is held.
        /// </summary>
        internal void UpdateAsyncState( int panelId, UdAsyncState state )
        {
            lock( cs )
            {
                SysPanelData panelData;
                if ( panelList.TryGetValue( panelId, out panelData ) )
                {
                    panelData.AsyncState = state;
                }
            }
        }

        /// <summary>
        /// Returns a snapshot of the map that callers can iterate without the lock; the panel data
        /// objects themselves are shared with the list.
        /// </summary>
        internal IDictionary<int, SysPanelData> CloneMap()
		{
            lock( cs )
            {
                return new Dictionary<int, SysPanelData>( panelList );
            }
		}
    }
}
