using System;

namespace Tournament.Scripts.LambdaFunctions {
	/// <summary>
	/// Thrown by the leaderboards manager for bad arguments, missing setup and failed service
	/// calls.
	/// </summary>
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
