/// <summary>
/// Account-related constants; Platform is sent to the server as an int ("plat").
/// </summary>
public class User
{
	public enum Platform
	{
		apple = 0,
		android = 1,
		windows = 2
	}
}
