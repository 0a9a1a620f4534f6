/// <summary>
/// Integer cell coordinate in the level maze; y counts from the bottom row.
/// </summary>
[System.Serializable]
public class Grid
{
	public int x;
	public int y;

	public Grid(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
