/*
 * Plain data holder for a finished level's outcome: stars, score parts, life and first-time flags,
 * and the level's save data.
 */
using ZenraTra.BalanceData;

namespace ZenraTra
{
    public class Results
    {
        public int Stars;
        public int StarsFlag;
        public int Score;
        public int ScoreStarBonus;
        public int ScoreTimeBonus;
        public int FullScore;
        public bool Decreaselife;
        public bool IsNeedToEndForce;
        public bool First3Star;
        public bool FirstCompleted;
        public LevelSaveData LevelSaveData;
    
    }
}
