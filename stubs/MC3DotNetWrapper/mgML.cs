// Stand-in for the host's usage-data library (MC3DotNetWrapper): waypoints with states, recorded
// in memory when reached and never sent anywhere.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MC3DotNetWrapper
{
    public class mgMLState
    {
        public mgMLState(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class mgMLWaypoint
    {
        private readonly List<mgMLState> m_states = new List<mgMLState>();

        public mgMLWaypoint(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IReadOnlyList<mgMLState> States => m_states;

        public void AddState(mgMLState state)
        {
            m_states.Add(state);
        }
    }

    /// <summary>One reached waypoint: its name, the states it had then, and the add-in id.</summary>
    public class mgMLReachedWaypoint
    {
        internal mgMLReachedWaypoint(string name, IReadOnlyList<mgMLState> states, int addinId)
        {
            Name = name;
            States = states;
            AddinId = addinId;
        }

        public string Name { get; }
        public IReadOnlyList<mgMLState> States { get; }
        public int AddinId { get; }
    }

    public static class mgMLFacade
    {
        private static readonly List<mgMLReachedWaypoint> s_reached = new List<mgMLReachedWaypoint>();

        /// <summary>The waypoints reached so far, oldest first.</summary>
        public static ReadOnlyCollection<mgMLReachedWaypoint> ReachedWaypoints { get; } = s_reached.AsReadOnly();

        /// <summary>Records the waypoint with a snapshot of its states.</summary>
        public static void WaypointReached(mgMLWaypoint waypoint, int addinId)
        {
            lock (s_reached)
            {
                s_reached.Add(new mgMLReachedWaypoint(waypoint.Name, new List<mgMLState>(waypoint.States).AsReadOnly(), addinId));
            }
        }
    }
}
