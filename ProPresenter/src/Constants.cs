namespace ProPresenter
{
	public static class Constants
	{
		/// <summary>
		/// Plan draw modes (PlanViewFragment.nDrawMode): odd values draw a layer, the next even value
		/// edits it; 0 means no layer selected.
		/// </summary>
		public enum DrawModes
		{
			NONE = 0,
			PROPERTYLINE = 1,
			PROPERTYLINEEDIT = 2,
			HOUSELINE = 3,
			HOUSELINEEDIT = 4,
			PLANT = 5,
			PLANTEDIT = 6,
			EDGING = 7,
			EDGINGEDIT = 8,
			PAVER = 9,
			PAVEREDIT = 10
		}

		// Quote mail (Api.SendEmail): what the attached image is, and the text formats.
		public const int EMAIL_BITMAP_ONLY = 1;
		public const int EMAIL_BLUEPRINT_ONLY = 2;
		public const string _EMAIL_3D_FORMAT = "{0}";
		public const string _EMAIL_3D_FORMAT_QUOTE = "{0}";
	}

	/// <summary>
	/// Plant types, as LandscapeFavObject.nCategoryID and the plan's symbol type.
	/// </summary>
	public enum CategoryID
	{
		trees = 1,
		tall_shrubs = 2,
		perennials = 3
	}

	/// <summary>
	/// Plant tools, valued as the plant draw modes: 5 places plants, 6 selects and changes them.
	/// </summary>
	public enum EToolType
	{
		SelectAll = 5,
		PlantChange = 6
	}
}
