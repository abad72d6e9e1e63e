namespace L8Version
{

/// <summary>
/// The version that the command's heading shows.
/// </summary>
public static class L8Version
{
	public const string Version5 = "5.0";
}

}
