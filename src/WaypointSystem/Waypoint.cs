/*
 * Graph node with a neighbor list that adds itself to WaypointController.Nodes on Awake; distance
 * and cameFrom are unserialized runtime fields.
 */
using UnityEngine;
using System.Collections.Generic;


namespace WaypointSystem{
    public class Waypoint : MBehaviour
    {
		[System.NonSerialized]
		public float distance;
		[System.NonSerialized]
		public Waypoint cameFrom;
		
        public List<Waypoint> neighbor = new List<Waypoint>();

        void Awake()
        {
            WaypointController.Nodes.Add(this);
        }
    }
}
