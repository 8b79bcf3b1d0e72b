namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// Told when a Popover shows and dismisses.
	/// </summary>
	public interface IPopoverListener
	{
		void PopoverWillShow(Popover popover);
		void PopoverDidShow(Popover popover);
		void PopoverWillDismiss(Popover popover);
		void PopoverDidDismiss(Popover popover);
	}
}
