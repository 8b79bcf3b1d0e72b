/*
 * Holds the same fields as ObjectsDataItem plus descriptive details such as colour, soil, heights,
 * width and image credit, but does not inherit from it. Callers create an instance with the
 * constructor and then fill it through the setters.
 */
namespace ProPresenter
{
    public class ObjectsInfoItem
    {
        #region Constructors

        /// <summary>
        /// Only the eight detail strings start empty, so they read as non-null until set.
        /// CommonName, Price and the other shared strings still start null.
        /// </summary>
        public ObjectsInfoItem()
        {
            this.Color = string.Empty;
            this.Soil = string.Empty;
            this.Description = string.Empty;
            this.TypicalHeight = string.Empty;
            this.MaximumHeight = string.Empty;
            this.Width = string.Empty;
            this.ImageContributor = string.Empty;
            this.ContributorWebSite = string.Empty;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The ids default to zero until they are assigned.
        /// </summary>
        public int ID { get; set; }
        public int ObjectID { get; set; }
        public int PictureID { get; set; }
        public int CategoryID { get; set; }
        public int SubcategoryID { get; set; }
        public string Category { get; set; }
        public string Subcategory { get; set; }
        public string CommonName { get; set; }
        public string BotanicalName { get; set; }
        public string MobileName { get; set; }
        public string Zone { get; set; }
        public string Size { get; set; }
        public string Price { get; set; }
        public string Color { get; set; }
        public string Soil { get; set; }
        public string Description { get; set; }
        public string TypicalHeight { get; set; }
        public string MaximumHeight { get; set; }
        public string Width { get; set; }
        public string ImageContributor { get; set; }
        public string ContributorWebSite { get; set; }

        #endregion
    }
}
