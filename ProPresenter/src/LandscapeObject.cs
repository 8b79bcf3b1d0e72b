/*
 * A landscape object's names, image addresses and ids, made sortable by Name through IComparable.
 */
using System;

namespace ProPresenter
{
	public class LandscapeObject : IComparable<LandscapeObject>
	{
		public string Name;
		public string Botanical;
		public string RemoteThumbnailImageUrl;
		public string RemoteImageUrl;
		public int ObjectID;
		public int PictureID;
		public int CompareTo(LandscapeObject obj) {
			// Uses the culture-sensitive string comparison; a null Name on this instance throws.
			return Name.CompareTo(obj.Name);
		}
		
	}
}
