/// <summary>
/// Names three values, numbered 0 to 2 in declaration order.
/// </summary>
public enum GPGSAchievementType
{
	Recoil,
	Zalrizo_AJA,
	Zalrizo_ROW
}
