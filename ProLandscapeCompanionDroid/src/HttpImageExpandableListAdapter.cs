/*
 * Feeds an Android expandable list from a list of HttpCategories: each entry is a group showing
 * its category name, and its SubCategories are the children, shown as name plus count. Group and
 * child ids come from the category and sub-category ids. Every row is built fresh as a plain black
 * TextView, and only the text size and left indent tell groups from children.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// The image library's categories: one group per category, a row per sub-category.
	/// </summary>
	public class HttpImageExpandableListAdapter : BaseExpandableListAdapter
	{
		LayoutInflater _inflater;
		List<HttpCategories> _list;
		int _nGallerySize;

		public HttpImageExpandableListAdapter(LayoutInflater inflater, List<HttpCategories> list, int nGallerySize)
		{
			_inflater = inflater;
			_list = list;
			_nGallerySize = nGallerySize;
		}

		public override int GroupCount { get { return _list.Count; } }
		public override bool HasStableIds { get { return true; } }
		public override int GetChildrenCount(int groupPosition) { return _list[groupPosition].SubCategories.Count; }
		public override Java.Lang.Object GetGroup(int groupPosition) { return null; }
		public override Java.Lang.Object GetChild(int groupPosition, int childPosition) { return null; }
		public override long GetGroupId(int groupPosition) { return _list[groupPosition].Category.Id; }
		public override long GetChildId(int groupPosition, int childPosition) { return _list[groupPosition].SubCategories[childPosition].SubCategoryId; }
		public override bool IsChildSelectable(int groupPosition, int childPosition) { return true; }

		public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
		{
			// convertView is not reused, so each call builds a new row.
			return Row(parent, _list[groupPosition].Category.CategoryName, 22f, 60);
		}

		public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
		{
			LandscapeSubCategory sub = _list[groupPosition].SubCategories[childPosition];
			// A sub-category named "Shrubs" with Count 12 shows as "Shrubs (12)" at 18sp.
			return Row(parent, sub.SubCategoryName + " (" + sub.Count + ")", 18f, 90);
		}

		static TextView Row(ViewGroup parent, string sText, float fSize, int nIndent)
		{
			TextView text = new TextView(parent.Context);
			text.Text = sText;
			text.TextSize = fSize;
			text.SetTextColor(Color.Black);
			// Only the left padding varies: 60 for groups and 90 for children, so children sit
			// further right.
			text.SetPadding(nIndent, 10, 10, 10);
			return text;
		}
	}
}
