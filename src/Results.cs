/// <summary>
/// Plain holder for a finished level's outcome: stars, score parts, save data, and first-time and
/// life flags.
/// </summary>
public class Results
{
    public int Stars;
    public int StarsFlag;
    public int Score;
    public int ScoreStarBonus;
    public int ScoreTimeBonus;
    public int FullScore;
    public LevelSaveData LevelSaveData;
    public bool Decreaselife;

    public bool IsNeedToEndForce;
    public bool First3Star;
    public bool FirstCompleted;
}
