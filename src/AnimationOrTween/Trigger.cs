namespace AnimationOrTween
{
	/// <summary>
	/// Trigger event types to detect
	/// </summary>
	
	public enum Trigger
	{
		/// <summary>
		/// Values are implicit, so reordering changes settings stored by number.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}
