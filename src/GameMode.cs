/// <summary>
/// The kind of run the menu starts: a normal run or a daily run.
/// </summary>
public enum GameMode {
	Normal,
	DailyRun
}
