/// <summary>
/// A user as the game knows it: server ID (-1 when none), name, login mode (null when unknown),
/// alias and whether the server answered.
/// </summary>
public class UserInfo {
	public enum LoginMode { Manual, Social }

	public UserInfo(int userID, string userName, LoginMode? mode, string alias, bool isOnline){
		UserID = userID;
		UserName = userName;
		Mode = mode;
		Alias = alias;
		IsOnline = isOnline;
	}

	public int UserID { get; set; }
	public string UserName { get; set; }
	public LoginMode? Mode { get; set; }
	public string Alias { get; set; }
	public bool IsOnline { get; set; }
}
