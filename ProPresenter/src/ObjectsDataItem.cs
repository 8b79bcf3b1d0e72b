/*
 * Property bag for one object row: object, picture, category and subcategory ids, plus category
 * names and text fields such as zone, size and price. Every property is auto-implemented with no
 * validation.
 */
namespace ProPresenter
{
    public class ObjectsDataItem
    {
        #region Constructors

        /// <summary>
        /// Unlike ObjectsInfoItem, nothing is initialised here, so every string starts null and
        /// every int starts zero.
        /// </summary>
        public ObjectsDataItem()
        {
        }

        #endregion

        #region Properties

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

        #endregion
    }
}
