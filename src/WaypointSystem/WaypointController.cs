/*
 * Lazily created static registry of every Waypoint that has run Awake, with a linear lookup by
 * name and a reset that clears each node's cameFrom link.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WaypointSystem{
    public class WaypointController
    {
		private static bool init = false;
		private static WaypointController _instance = null;
		
		private List<Waypoint> nodes = new List<Waypoint>();
		
		public static WaypointController instance{
			get{
				if(!init){
					init = true;
					_instance = new WaypointController();
				}
				return _instance;
			}
		}
		
		/// <summary>
		/// The next access to instance or Nodes builds a fresh, empty list, so waypoints that
		/// already ran Awake are no longer listed.
		/// </summary>
		public static void Release(){
			init = false;
			_instance = null;
		}
		
        public static List<Waypoint> Nodes
        {
            get { return instance.nodes; }
            set { instance.nodes = value; }
        }
		
		public static void ResetAllNodes()
		{
			for (int i = 0; i < Nodes.Count; i++)
			{
				Nodes[i].cameFrom = null;
			}
		}
		
		public static Waypoint getWaypointByName(string str){
			for (int i = 0; i < Nodes.Count; i++)
			{
				if(str == Nodes[i].name)
					return Nodes[i];
			}
			return null;
		}
	}
}
