namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// Told when a PlanPopover shows and dismisses.
	/// </summary>
	public interface IPlanPopoverListener
	{
		void PopoverWillShow(PlanPopover popover);
		void PopoverDidShow(PlanPopover popover);
		void PopoverWillDismiss(PlanPopover popover);
		void PopoverDidDismiss(PlanPopover popover);
	}
}
