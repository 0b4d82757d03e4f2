namespace AnimationOrTween
{
	/// <summary>
	/// Some animations will be better off if their tweening components get disabled at the end of the tween animation, such as TweenColor that's on the background of a panel. Since it's not going to be active, there is no point in having it continue to update its color.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Sign matches Direction, so the end of a tween can be checked against the direction it
		/// played.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
