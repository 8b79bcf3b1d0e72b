/*
 * Holds one design element's data for XML serialization as an "Item" element, with most values
 * written as attributes and Name, ImageDirectory, Type, Position and Size left out. Position and
 * Size read and write the serialized X, Y, Width and Height fields, and Clone copies an item but
 * resets its placement.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace ProPresenter
{
    [XmlType("Item")]
    public class DesignItem : ICloneable
    {
        [XmlIgnore]
        public string Name { get; set; }
        [XmlAttribute("image")]
        public string ImageFileName { get; set; }
        [XmlIgnore]
        public string ImageDirectory { get; set; }
        [XmlIgnore]
        public string Type { get; set; }
        [XmlAttribute("angle")]
        public float Angle { get; set; }
        [XmlAttribute("ispattern")]
        public float IsPattern { get; set; }
        [XmlAttribute("ishidden")]
        public float IsHidden { get; set; }
        [XmlAttribute("islocked")]
        public float IsLocked { get; set; }
        [XmlAttribute("pictureindex")]
        public float PictureIndex { get; set; }
        [XmlAttribute("var1")]
        public float Var1 { get; set; }
        [XmlAttribute("var2")]
        public string Var2 { get; set; }
        [XmlAttribute("objectid")]
        public float ObjectID { get; set; }

        //for plants
        [XmlAttribute("spanish")]
        public string Spanish { get; set; }
        [XmlAttribute("botanical")]
        public string Botanical { get; set; }
        [XmlAttribute("common")]
        public string Common { get; set; }
        [XmlAttribute("x")]
        public float X { get; set; }
        [XmlAttribute("y")]
        public float Y { get; set; }
        [XmlAttribute("width")]
        public float Width { get; set; }
        [XmlAttribute("height")]
        public float Height { get; set; }

        /// <summary>
        /// Each get builds a new PointF, so changing the returned value leaves the item unchanged;
        /// assign a whole PointF to move it.
        /// </summary>
        [XmlIgnore]
        public PointF Position { get { return new PointF(X, Y); } set { X = value.X; Y = value.Y; } }
        [XmlIgnore]
        public SizeF Size { get { return new SizeF(Width, Height); } set { Width = value.Width; Height = value.Height; } }

        #region ICloneable Members

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create items while reading
        /// XML.
        /// </summary>
        public DesignItem()
        {
        }

        public object Clone()
        {
            // A shallow copy: every attribute value, including the plant names, carries over to
            // the clone.
            var m = this.MemberwiseClone() as DesignItem;
            // Through the property setters this sets Width and Height to 200 and X and Y to 0.
            m.Size = new SizeF(200, 200);
            m.Position = PointF.Empty;
            return m;
        }

        #endregion
    }
}
