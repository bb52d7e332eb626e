/// <summary>
/// Hidden string table of the file comparison. The strings are not decoded here: each number
/// stands for the placeholder "s" + number.
/// </summary>
static class StringTable
{
	public static string hz(int number)
	{
		return "s" + number;
	}

	public static string GetString(int number)
	{
		return "s" + number;
	}
}
