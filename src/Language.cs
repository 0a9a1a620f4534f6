
/// <summary>
/// Languages of the string table, in the order of its columns and of Options' language cycle.
/// </summary>
public class Language
{
	public enum LanguageId
	{
		English,
		French,
		Italian,
		German,
		Spanish,
		Portugal,
		Russian,
		Korean,
		Chinese,
		Japanese,
	}
}
