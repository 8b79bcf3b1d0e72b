/*
 * Groups a list of products or plan symbols by category for an Android expandable list and builds
 * its group and row views. The constructor splits the list once into category names and a parallel
 * list of items per category, so a group position indexes both. Each row records its item when
 * touched and leaves the touch unhandled, so a child click handler can read that item through
 * GetSelectedProduct.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// The product gallery list: one group per category, a row (image and name) per product.
	/// </summary>
	public class ProductExpandableListAdapter : ProductExpandableListAdapter<Product>
	{
		public ProductExpandableListAdapter(LayoutInflater inflater, List<Product> list, int nGallerySize) : base(inflater, list, nGallerySize)
		{
		}
	}

	/// <summary>
	/// A gallery list of products or plan symbols: one group per category, a row (image and name) per item.
	/// </summary>
	public class ProductExpandableListAdapter<T> : BaseExpandableListAdapter where T : Product
	{
		LayoutInflater _inflater;
		int _nGallerySize;
		List<string> categories;
		List<List<T>> products;
		T selectedProduct = null;

		public ProductExpandableListAdapter(LayoutInflater inflater, List<T> list, int nGallerySize)
		{
			_inflater = inflater;
			_nGallerySize = nGallerySize;
			// Distinct keeps first-seen order: items in categories A, B, A give groups A then B.
			categories = list.Select(p => p.Category).Distinct().ToList();
			// Each category's items keep their input order, in the same order as categories.
			products = categories.Select(c => list.Where(p => p.Category == c).ToList()).ToList();
		}

		/// <summary>The row the user touched last (the list's handlers pass no position).</summary>
		public T GetSelectedProduct()
		{
			return selectedProduct;
		}

		public override int GroupCount { get { return categories.Count; } }
		public override bool HasStableIds { get { return true; } }
		public override int GetChildrenCount(int groupPosition) { return products[groupPosition].Count; }
		public override Java.Lang.Object GetGroup(int groupPosition) { return null; }
		public override Java.Lang.Object GetChild(int groupPosition, int childPosition) { return null; }
		public override long GetGroupId(int groupPosition) { return groupPosition; }
		/// <summary>
		/// Group 2, child 3 gives 20003; ids stay distinct while every group has fewer than 10000
		/// rows.
		/// </summary>
		public override long GetChildId(int groupPosition, int childPosition) { return groupPosition * 10000 + childPosition; }
		public override bool IsChildSelectable(int groupPosition, int childPosition) { return true; }

		public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
		{
			// convertView is not reused, so each call builds a new view.
			TextView text = new TextView(parent.Context);
			text.Text = categories[groupPosition];
			text.TextSize = 20f;
			text.SetTextColor(Color.Black);
			text.SetPadding(60, 10, 10, 10);
			return text;
		}

		public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
		{
			T product = products[groupPosition][childPosition];

			LinearLayout row = new LinearLayout(parent.Context);
			row.Orientation = Orientation.Horizontal;
			ImageView image = new ImageView(parent.Context);
			image.SetImageBitmap(product.Image);
			// The image is a square of the gallery size on each side.
			row.AddView(image, new LinearLayout.LayoutParams(_nGallerySize, _nGallerySize));
			TextView text = new TextView(parent.Context);
			text.Text = product.Name;
			text.SetTextColor(Color.Black);
			row.AddView(text);

			// The touch comes before the list's click, so selectedProduct is set by the time
			// ChildClick runs.
			row.Touch += (sender, e) =>
			{
				selectedProduct = product;
				// Leaving the touch unhandled lets the list still raise its child click.
				e.Handled = false;
			};
			return row;
		}
	}
}
