/// <summary>
/// One high score entry as the server sends it.
/// </summary>
public class ScoreData {
	public int UserID;
	public string Alias;
	public int Points;
}
