using System;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// The view of one design object (DesignItem) on the design screen: its image drawn in the item's
	/// rectangle turned by its angle, or, for a pattern, tiled inside its outline.
	/// </summary>
	public class DesignItemView : ImageView
	{
		public DesignItem Item = null;
		public Bitmap Image = null;

		public DesignItemView(Context context, DesignItem item) : base(context)
		{
			Item = item;
		}

		public string Label { get { return Item.Common ?? Item.Name ?? System.IO.Path.GetFileNameWithoutExtension(Item.ImageFileName ?? "Object"); } }

		/// <summary>A design point in the item's own unturned rectangle (0..Width, 0..Height).</summary>
		public PointF ToLocal(float x, float y)
		{
			double a = -Item.Angle * Math.PI / 180, dx = x - Item.X - Item.Width / 2, dy = y - Item.Y - Item.Height / 2;
			return new PointF((float)(dx * Math.Cos(a) - dy * Math.Sin(a)) + Item.Width / 2, (float)(dx * Math.Sin(a) + dy * Math.Cos(a)) + Item.Height / 2);
		}

		public bool Contains(float x, float y)
		{
			PointF p = ToLocal(x, y);
			return p.X >= 0 && p.Y >= 0 && p.X <= Item.Width && p.Y <= Item.Height;
		}

		/// <summary>Draws the object in design coordinates; with fLine > 0 it is marked as selected.</summary>
		public void DrawItem(Canvas canvas, float fLine)
		{
			canvas.Save();
			canvas.Rotate(Item.Angle, Item.X + Item.Width / 2, Item.Y + Item.Height / 2);
			if (Image != null && Item.IsPattern != 0)
			{
				Path path = new Path();
				float[] p = (Item.Var2 ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				for (int i = 0; i + 1 < p.Length; i += 2)
					if (i == 0) path.MoveTo(Item.X + p[i], Item.Y + p[i + 1]); else path.LineTo(Item.X + p[i], Item.Y + p[i + 1]);
				path.Close();
				Paint fill = new Paint { AntiAlias = true };
				fill.SetShader(new BitmapShader(Image, Shader.TileMode.Repeat, Shader.TileMode.Repeat));
				canvas.DrawPath(path, fill);
			}
			else if (Image != null)
				canvas.DrawBitmap(Image, null, new Rect((int)Item.X, (int)Item.Y, (int)(Item.X + Item.Width), (int)(Item.Y + Item.Height)), null);
			if (fLine > 0)
			{
				Paint mark = new Paint { Color = Color.Blue, StrokeWidth = 3 * fLine };
				mark.SetStyle(Paint.Style.Stroke);
				canvas.DrawRect(Item.X, Item.Y, Item.X + Item.Width, Item.Y + Item.Height, mark);
			}
			canvas.Restore();
		}

		/// <summary>The object's data from the mobile database (ObjectsInfoItem), or a note that there is none.</summary>
		public void ShowObjectInfoDialog()
		{
			ObjectsInfoItem info = new ObjectsInfoItem();
			string sText = "No information is available for this object.";
			if (ObjectFinder.Instance.GetObjectInfo(info, (int)Item.ObjectID))
				sText = string.Join("\n", new[] { ("Common Name", info.CommonName), ("Botanical Name", info.BotanicalName), ("Category", info.Category + " / " + info.Subcategory),
					("Zone", info.Zone), ("Size", info.Size), ("Price", info.Price), ("Color", info.Color), ("Soil", info.Soil), ("Typical Height", info.TypicalHeight),
					("Maximum Height", info.MaximumHeight), ("Width", info.Width), ("Description", info.Description), ("Image", info.ImageContributor) }
					.Where(f => !string.IsNullOrEmpty(f.Item2)).Select(f => f.Item1 + ": " + f.Item2));
			new AlertDialog.Builder(Context).SetTitle(Label).SetMessage(sText).SetPositiveButton("OK", (o, e) => { }).Create().Show();
		}
	}
}
