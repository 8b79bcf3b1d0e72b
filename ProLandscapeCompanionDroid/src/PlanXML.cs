/*
 * Holds one landscape plan as a flat set of strings so that XmlSerializer can turn it into XML and
 * back. Each value sits in a private field, and a public read-write property exposes it; the
 * serializer works only through those properties. Nothing is parsed or checked here, so any text,
 * including coordinate lists, passes through unchanged. The constructor fills every value with an
 * empty string before the serializer or a caller sets anything.
 */
using System;
using System.Xml.Serialization;

namespace ProLandscapeCompanion.Droid
{
    [Serializable]
    [XmlRoot("Plan")]
    public class PlanXML
    {
        /// <summary>
        /// These private fields are storage only; XmlSerializer ignores non-public fields, so their
        /// names never appear in the XML.
        /// </summary>
        private string title;
        private string date;
        private string description;
        private string scale;
        private string planWidth;
        private string planHeight;
        private string closeShape;
        private string version;
        private string userName;
        private string companyName;
        /// <summary>
        /// From here on, field and property casing are swapped; only the property name matters for
        /// the XML.
        /// </summary>
        private string Propertypoints;
        private string BuildingPoints;
        private string PaverPoints;
        private string EdgingPoints;
        private string SymbolPoints;
        private string SymbolNames;
        private string SymbolTypes;
        private string SymbolIDs;
        private string Symbolcolors;

        public string Title
        {
            set { this.title = value; }
            get { return this.title; }
        }
        public string Date
        {
            set { this.date = value; }
            get { return this.date; }
        }
        public string Description
        {
            set { this.description = value; }
            get { return this.description; }
        }
        public string Scale
        {
            set { this.scale = value; }
            get { return this.scale; }
        }
        public string PlanWidth
        {
            set { this.planWidth = value; }
            get { return this.planWidth; }
        }
        public string PlanHeight
        {
            set { this.planHeight = value; }
            get { return this.planHeight; }
        }
        public string CloseShape
        {
            set { this.closeShape = value; }
            get { return this.closeShape; }
        }
        public string Version
        {
            set { this.version = value; }
            get { return this.version; }
        }
        public string UserName
        {
            set { this.userName = value; }
            get { return this.userName; }
        }
        public string CompanyName
        {
            set { this.companyName = value; }
            get { return this.companyName; }
        }

        /// <summary>
        /// XML element names come from property names exactly as written, so these elements start
        /// lowercase, as in propertyPoints. Renaming any property changes the file format: elements
        /// in older files would no longer match and would stay empty on load.
        /// </summary>
        public string propertyPoints
        {
            set { this.Propertypoints = value; }
            get { return this.Propertypoints; }
        }
        public string buildingPoints
        {
            set { this.BuildingPoints = value; }
            get { return this.BuildingPoints; }
        }
        public string paverPoints
        {
            set { this.PaverPoints = value; }
            get { return this.PaverPoints; }
        }
        public string edgingPoints
        {
            set { this.EdgingPoints = value; }
            get { return this.EdgingPoints; }
        }
        public string symbolPoints
        {
            set { this.SymbolPoints = value; }
            get { return this.SymbolPoints; }
        }
        public string symbolNames
        {
            set { this.SymbolNames = value; }
            get { return this.SymbolNames; }
        }
        public string symbolTypes
        {
            set { this.SymbolTypes = value; }
            get { return this.SymbolTypes; }
        }
        public string symbolIDs
        {
            set { this.SymbolIDs = value; }
            get { return this.SymbolIDs; }
        }
        public string symbolColors
        {
            set { this.Symbolcolors = value; }
            get { return this.Symbolcolors; }
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor and runs it before applying
        /// elements, so a value missing from the XML stays an empty string, not null. On write, a
        /// null string element is left out, while an empty one is written as an empty element.
        /// </summary>
        public PlanXML()
        {
            this.Title = string.Empty;
            this.Date = string.Empty;
            this.Description = string.Empty;
            this.Scale = string.Empty;
            this.PlanWidth = string.Empty;
            this.PlanHeight = string.Empty;
            this.CloseShape = string.Empty;
            this.Version = string.Empty;
            this.UserName = string.Empty;
            this.CompanyName = string.Empty;
            this.propertyPoints = string.Empty;
            this.buildingPoints = string.Empty;
            this.paverPoints = string.Empty;
            this.edgingPoints = string.Empty;
            this.symbolPoints = string.Empty;
            this.symbolNames = string.Empty;
            this.symbolTypes = string.Empty;
            this.symbolIDs = string.Empty;
            this.symbolColors = string.Empty;
        }




    }
}
