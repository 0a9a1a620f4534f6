/// <summary>
/// Two enums: rules for merging a value, and social service adapters.
/// </summary>
public enum eMergeType
{
	Replace,
	HigherIsBetter,
	LowerIsBetter
}


public enum eSocialAdapter
{
	Test,
	Facebook,
	Twitter,
	LINE,
	WeChat,
	GameCenter,
	GooglePlayServices
}
