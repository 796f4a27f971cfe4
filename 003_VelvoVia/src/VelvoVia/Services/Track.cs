/*
 * Keeps an ordered list of locations under a server id; Start and End return its first and last
 * point, or null when the list is empty.
 */
using System;
using System.Collections.Generic;
using Common;

namespace VelvoVia
{
	public class Track : BaseModel
	{
		public int ServerId;
		public List<Location> Points = new List<Location>();
		public Track(int serverId)
		{
			ServerId = serverId;
		}

		public Track(List<Location> coords, int serverId) : this(serverId)
		{
			Points = coords;
		}

		/// <summary>
		/// One point is not enough: a track needs at least two.
		/// </summary>
		public bool IsValid => Points.Count > 1;

		public Location Start
		{
			get
			{
				if (Points.Count <= 0)
				{
					return null;
				}
				else
				{
					return Points[0];
				}
			}
		}

		public Location End
		{
			get
			{
				if (Points.Count <= 0)
				{
					return null;
				}
				else
				{
					return Points[Points.Count - 1];
				}
			}
		}
	}
}
