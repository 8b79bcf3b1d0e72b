/*
 * Checks that XML serialization of a DesignItem keeps the attribute-mapped fields but drops Name,
 * ImageDirectory and Type, and that Clone copies the image while giving the copy a 200x200 size at
 * the origin.
 */
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using ProPresenter;
using Xunit;

namespace ProLandscapeCompanion.Tests
{
	public class DesignItemTests
	{
		[Fact]
		public void XmlKeepsOnlyAttributesAndCloneIsA200SquareAtTheOrigin()
		{
			var item = new DesignItem { Name = "n", ImageFileName = "rose.png", ImageDirectory = "dir", Type = "t",
				Angle = 30, IsLocked = 1, Var2 = "v", Common = "Rose", X = 5, Y = 6, Width = 50, Height = 70 };
			var ser = new XmlSerializer(typeof(DesignItem));
			var sw = new StringWriter();
			ser.Serialize(sw, item);
			var back = (DesignItem)ser.Deserialize(new StringReader(sw.ToString()));

			Assert.Equal("rose.png", back.ImageFileName);
			Assert.Equal(30, back.Angle);
			Assert.Equal(1, back.IsLocked);
			Assert.Equal("Rose", back.Common);
			// Position and Size are compared as whole structs, so X=5, Y=6 and Width=50, Height=70
			// must come back combined into them.
			Assert.Equal(new PointF(5, 6), back.Position);
			Assert.Equal(new SizeF(50, 70), back.Size);
			Assert.Null(back.Name);
			Assert.Null(back.ImageDirectory);
			Assert.Null(back.Type);

			var copy = (DesignItem)item.Clone();
			Assert.Equal(new SizeF(200, 200), copy.Size);
			Assert.Equal(PointF.Empty, copy.Position);
			Assert.Equal("rose.png", copy.ImageFileName);
			// The source still reads 50x70, so Clone resized only the copy.
			Assert.Equal(new SizeF(50, 70), item.Size);
		}
	}
}
