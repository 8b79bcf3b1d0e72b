namespace ProPresenter
{
	/// <summary>
	/// The info row of the mobile database: the contractor's card and the database version.
	/// </summary>
	public class InfoDataItem
	{
		public string Company { get; set; }
		public string Address1 { get; set; }
		public string Address2 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }
		public string Phone { get; set; }
		public string Salesperson { get; set; }
		public string Version { get; set; }
	}
}
