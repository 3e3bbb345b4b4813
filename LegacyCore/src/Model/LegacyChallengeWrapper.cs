using System;
using System.Collections.Generic;

namespace LegacyCore.Model
{
    /// <summary>
    /// The saved progression of every challenge.
    /// </summary>
    [Serializable]
    public class LegacyChallengeWrapper
    {
        public LegacyChallengeWrapper()
        {
            Challenges = new List<LegacyChallenge>();
        }

        public List<LegacyChallenge> Challenges { get; set; }

        /// <summary>
        /// Attaches every challenge to the teams of the league now loaded.
        /// </summary>
        public void Load()
        {
            foreach (LegacyChallenge challenge in Challenges)
            {
                challenge.Load();
            }
        }
    }
}
