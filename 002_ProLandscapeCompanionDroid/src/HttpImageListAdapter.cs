using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// The image library's result grid: one cell (thumbnail and name) per catalogue object.
	/// </summary>
	public class HttpImageListAdapter : BaseAdapter
	{
		LayoutInflater _inflater;
		public List<LandscapeObject> list;
		/// <summary>The position of the cell whose thumbnail is loading.</summary>
		public int nPosition = 0;
		/// <summary>Set during a fling; thumbnails are not loaded while it is set.</summary>
		public bool IsScrolling = false;

		public HttpImageListAdapter(LayoutInflater inflater, List<LandscapeObject> objects)
		{
			_inflater = inflater;
			list = objects;
		}

		public override int Count { get { return list.Count; } }
		public override Java.Lang.Object GetItem(int position) { return null; }
		public override long GetItemId(int position) { return list[position].ObjectID; }

		// issue 8: the cell, its thumbnail loaded over HTTP (cancellable).
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			throw new NotImplementedException();
		}

		// issue 8: cancels the thumbnail loads still pending.
		public void CancelPending()
		{
			throw new NotImplementedException();
		}
	}
}
