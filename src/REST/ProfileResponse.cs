using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

namespace REST
{
	/// <summary>
	/// The server's answer about the player's gems (inventory and purchase replies).
	/// </summary>
	public class ProfileResponse
	{
		/// Which part of the profile a change is about.
		public enum eInclude
		{
			LEVEL,
			PACKS,
		}

		public int gems;

		/// Reads the reply; throws when it holds no gem count.
		public void ConvertFromString(string details)
		{
			var reply = JsonReader.Deserialize<Dictionary<string, object>>(details);
			object value;
			if (reply == null || !reply.TryGetValue("gems", out value) || value == null)
			{
				throw new FormatException("The reply holds no gems: " + details);
			}
			gems = Convert.ToInt32(value);
		}
	}
}
