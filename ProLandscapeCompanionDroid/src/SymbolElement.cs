using Android.Dialog;
using Android.Graphics;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// A symbol row of the plant symbol dialogs: Tag holds the object id, nIndex the symbol
	/// resource, sName the symbol name.
	/// </summary>
	public class SymbolElement : ImageStringElement
	{
		public SymbolElement(Bitmap image) : base(image)
		{
		}
	}
}
