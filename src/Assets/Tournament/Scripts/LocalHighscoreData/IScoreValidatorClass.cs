namespace Tournament.Scripts.LocalHighscoreData
{
    // Told by the LeaderboardsManager when the cloud has accepted a score.
    public interface IScoreValidatorClass
    {
        /// <summary>
        /// The object holds only fields parsed back from the published message.
        /// </summary>
        void scoreSuccessfullySubmitted(ScoreValidationObject score);
    }
}
