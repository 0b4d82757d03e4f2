namespace AnimationOrTween
{
	// What to do if the tweener is disabled when starting to play
	public enum EnableCondition
	{
		/// <summary>
		/// Controls a tweener that is disabled at the moment play is requested.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay = 1,
	}
}
