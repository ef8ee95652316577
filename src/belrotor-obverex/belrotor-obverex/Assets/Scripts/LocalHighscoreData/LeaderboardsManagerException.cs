using System;

namespace TelleRel.Scripts.LambdaFunctions {
	// A failure inside the LeaderboardsManager's talk with the cloud leaderboards.
	public class LeaderboardsManagerException : Exception
	{
		public LeaderboardsManagerException(string message) : base(message)
		{
		}

		public LeaderboardsManagerException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
