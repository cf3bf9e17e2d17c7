/*
 * Hands out services from one shared list to each panel in turn, keeping a separate cursor index
 * per panel id. A panel needs AddSession before any lookup; GetService reads the current entry,
 * and GetNextService advances first and then reads. Replacing the list leaves every cursor where
 * it was.
 */
using System;
using System.Collections.Generic;
namespace ServicesManager
{
    public class OHServicesSelection
    {
        private readonly List<ICommunicationServiceClientData> services;
        private readonly Dictionary<int, int> positions;
        public OHServicesSelection()
        {
            this.services = new List<ICommunicationServiceClientData>();
            this.positions = new Dictionary<int, int>();
        }

        public void SetupOHServicesList(IEnumerable<ICommunicationServiceClientData> servicesWithOHdefined)
        {
            this.services.Clear();
            this.services.AddRange(servicesWithOHdefined);
        }

        [Obsolete("Use SetupOHServicesList")]
        public ICollection<ICommunicationServiceClientData> OHServicesList
        {
            get
            {
                return this.services.AsReadOnly();
            }
            set { this.SetupOHServicesList(value); }
        }

        public ICommunicationServiceClientData GetNextService(int panelId)
        {
            if (!this.MoveToNext(panelId)) return null;
            return this.GetService(panelId);
        }

        public void AddSession(int panelId)
        {
            // A repeated AddSession keeps the existing cursor rather than resetting it to 0.
            if (!this.positions.ContainsKey(panelId)) this.positions.Add(panelId, 0);
        }

        public void RemoveSession(int panelId)
        {
            this.positions.Remove(panelId);
        }

        public ICommunicationServiceClientData GetService(int panelId)
        {
            // A cursor past the end gives null; an unregistered panel id throws
            // KeyNotFoundException from the dictionary indexer.
            if (this.services.Count <= this.positions[panelId]) return null;
            return this.services[this.positions[panelId]];
        }

        public bool MoveToNext(int panelId)
        {
            // The cursor grows even past the end, so with 2 services and a start at 0 it goes 1,
            // 2, 3 and returns true, false, false.
            this.positions[panelId]++;
            return this.services.Count > this.positions[panelId];
        }
    }
}
