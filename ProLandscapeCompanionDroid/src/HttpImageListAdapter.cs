using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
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
		public static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		LayoutInflater _inflater;
		public List<LandscapeObject> list;
		/// <summary>The position of the cell whose thumbnail is loading.</summary>
		public int nPosition = 0;
		/// <summary>Set during a fling; thumbnails are not loaded while it is set.</summary>
		public bool IsScrolling = false;
		readonly Dictionary<int, Bitmap> thumbnails = new Dictionary<int, Bitmap>();
		CancellationTokenSource pending = new CancellationTokenSource();

		public HttpImageListAdapter(LayoutInflater inflater, List<LandscapeObject> objects)
		{
			_inflater = inflater;
			list = objects;
		}

		public override int Count { get { return list.Count; } }
		public override Java.Lang.Object GetItem(int position) { return null; }
		public override long GetItemId(int position) { return list[position].ObjectID; }

		/// <summary>The cell; its thumbnail comes from the cache, else loads over HTTP (not while scrolling).</summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			int nSize = (int)(100 * parent.Context.Resources.DisplayMetrics.Density);
			LinearLayout cell = new LinearLayout(parent.Context) { Orientation = Orientation.Vertical };
			ImageView image = new ImageView(parent.Context);
			cell.AddView(image, new LinearLayout.LayoutParams(nSize, nSize));
			TextView text = new TextView(parent.Context) { Text = list[position].Name, Gravity = GravityFlags.Center };
			text.SetTextColor(Color.Black);
			cell.AddView(text);

			Bitmap bitmap;
			if (thumbnails.TryGetValue(position, out bitmap))
				image.SetImageBitmap(bitmap);
			else if (!IsScrolling && !string.IsNullOrEmpty(list[position].RemoteThumbnailImageUrl))
				Load(position, list[position].RemoteThumbnailImageUrl, image);
			return cell;
		}

		/// <summary>A failed load leaves the cell without a thumbnail.</summary>
		void Load(int position, string sUrl, ImageView image)
		{
			nPosition = position;
			CancellationToken token = pending.Token;
			Task.Run(async () =>
			{
				try
				{
					byte[] data = await Http.GetByteArrayAsync(sUrl, token);
					Bitmap bitmap = BitmapFactory.DecodeStream(new System.IO.MemoryStream(data));
					if (bitmap != null)
						image.Post(() =>
						{
							if (token.IsCancellationRequested) return;
							thumbnails[position] = bitmap;
							image.SetImageBitmap(bitmap);
						});
				}
				catch { }
			});
		}

		/// <summary>Cancels the thumbnail loads still pending.</summary>
		public void CancelPending()
		{
			pending.Cancel();
			pending = new CancellationTokenSource();
		}
	}
}
