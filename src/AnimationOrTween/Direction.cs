namespace AnimationOrTween
{
	// Direction that the animation should play
	public enum Direction
	{
		Reverse = -1,
		/// <summary>
		/// Toggle is zero, between the signed directions.
		/// </summary>
		Toggle = 0,
		Forward = 1,
	}
}
