// Stand-in for Stan's Assets iOS Native Pro, Game Center (SA.iOS.GameKit, SA.Foundation.Templates): score and
// achievement reports record into the local score store for the stand-in player and call back success.
using System;
using StandIns;

namespace SA.Foundation.Templates
{
    public class SA_Result
    {
        public SA_Error Error { get; }

        public bool IsSucceeded
        {
            get { return Error == null; }
        }
    }

    public class SA_Error
    {
        public int Code { get; }
        public string Message { get; }
    }
}

namespace SA.iOS.GameKit
{
    using SA.Foundation.Templates;

    public class ISN_GKScore
    {
        readonly string board;

        public ISN_GKScore(string leaderboardIdentifier)
        {
            board = leaderboardIdentifier;
        }

        public long Value { get; set; }

        public void Report(Action<SA_Result> callback)
        {
            long value = Value;
            Engine.Later(() =>
            {
                LocalScoreStore.Record(board, StandInSettings.Player, value);
                callback(new SA_Result());
            });
        }
    }

    public class ISN_GKAchievement
    {
        readonly string identifier;

        public ISN_GKAchievement(string identifier)
        {
            this.identifier = identifier;
        }

        public float PercentComplete { get; set; }

        public void Report(Action<SA_Result> callback)
        {
            // PercentComplete is cut toward zero to a whole number before it is stored, so 99.9
            // percent is recorded as 99. Game Center keeps a fractional percentage.
            long percent = (long)PercentComplete;
            Engine.Later(() =>
            {
                LocalScoreStore.Record("achievement:" + identifier, StandInSettings.Player, percent);
                callback(new SA_Result());
            });
        }
    }
}
