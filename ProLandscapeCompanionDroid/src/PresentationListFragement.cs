/*
 * Lists the model's presentation files in a plain ListView, opens a tapped one in another app
 * chosen by MIME type, and deletes one after a confirmation dialog on a long press or on the tap
 * after SetDeleteMode. OnStart registers the fragment in MainActivity.presentationList and
 * renders. OnDestroyView unregisters it and drops the list view. A confirmed delete removes the
 * file, then the model item, then re-renders. The static AskDelete and SendToDropbox helpers take
 * their context as a parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using MonoCross.Droid;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// The presentation files of the presentations folder (the misspelt name is the code's): a tap
	/// opens one in a viewer, a long press (or a tap in delete mode) deletes it after an alert.
	/// </summary>
	public class PresentationListFragement : MXFragmentView<PresentationList>
	{
		ListView listView = null;
		/// <summary>
		/// Set by SetDeleteMode and cleared by the next tap, which then asks to delete instead of
		/// opening, whether or not the user confirms.
		/// </summary>
		bool bDeleteMode = false;

		public PresentationListFragement()
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			listView = new ListView(container.Context);
			listView.SetBackgroundColor(Color.White);
			listView.ItemClick += (s, e) =>
			{
				// Positions match Model.Items because Render builds the adapter rows in the same
				// order.
				Presentation p = Model.Items[e.Position];
				if (bDeleteMode)
				{
					bDeleteMode = false;
					AskDelete(Activity, "Presentation", p.Name, p.FileName, () => { Model.Items.Remove(p); Render(); });
				}
				else Open(p);
			};
			listView.ItemLongClick += (s, e) => { Presentation p = Model.Items[e.Position]; AskDelete(Activity, "Presentation", p.Name, p.FileName, () => { Model.Items.Remove(p); Render(); }); };
			return listView;
		}

		public override void OnStart()
		{
			base.OnStart();
			MainActivity.presentationList = this;
			MainActivity.SetPresentationListBar();
			Render();
		}

		public override void OnDestroyView()
		{
			// Clears the static reference only while it still points here, so a fragment that
			// registered later stays registered.
			if (MainActivity.presentationList == this)
				MainActivity.presentationList = null;
			listView = null;
			base.OnDestroyView();
		}

		public override void Render()
		{
			// Render may run before OnCreateView or after OnDestroyView; it then does nothing.
			if (listView == null || Model == null) return;
			// Each row reads the name, two spaces, then the type in parentheses, e.g. "Spring
			// (PDF)".
			listView.Adapter = new ArrayAdapter<string>(listView.Context, Android.Resource.Layout.SimpleListItem1, Model.Items.Select(p => p.Name + "  (" + p.Type + ")").ToList());
		}

		void Open(Presentation p)
		{
			Intent intent = new Intent(Intent.ActionView);
			intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(p.FileName)), p.Type == PresentionType.PDF ? "application/pdf" : p.Type == PresentionType.Movie ? "video/*" : "image/*");
			try
			{
				StartActivity(intent);
			}
			catch (ActivityNotFoundException)
			{
				Toast.MakeText(Activity, "No app on this device can show " + p.Name + ".", ToastLength.Long).Show();
			}
		}

		/// <summary>
		/// The next tap deletes the file after an alert.
		/// </summary>
		public void SetDeleteMode()
		{
			bDeleteMode = true;
		}

		public void StartDropBox()
		{
			SendToDropbox(Activity, Model.Items.Select(p => p.FileName));
		}

		/// <summary>
		/// Asks before deleting sFile; on Delete removes it and calls deleted.
		/// </summary>
		internal static void AskDelete(Context context, string sKind, string sName, string sFile, Action deleted)
		{
			var builder = new AlertDialog.Builder(context);
			builder.SetTitle("Delete " + sKind);
			builder.SetMessage("Permanently delete '" + sName + "'?");
			// The file is deleted before the callback runs, so if File.Delete throws, the item
			// stays in the model.
			builder.SetPositiveButton("Delete", (s, e) => { System.IO.File.Delete(sFile); deleted(); });
			builder.SetNegativeButton("Cancel", (s, e) => { });
			builder.Create().Show();
		}

		/// <summary>
		/// Hands the files to the Dropbox app (a send-multiple intent).
		/// </summary>
		internal static void SendToDropbox(Activity activity, IEnumerable<string> files)
		{
			var uris = files.Select(f => (IParcelable)Android.Net.Uri.FromFile(new Java.IO.File(f))).ToList();
			// With no files, no intent is sent and only a toast shows.
			if (uris.Count == 0)
			{
				Toast.MakeText(activity, "No files to send to Dropbox.", ToastLength.Long).Show();
				return;
			}
			Intent intent = new Intent(Intent.ActionSendMultiple);
			intent.SetType("*/*");
			// The package restriction means a device without that package throws
			// ActivityNotFoundException, handled below.
			intent.SetPackage("com.dropbox.android");
			intent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
			try
			{
				activity.StartActivity(intent);
			}
			catch (ActivityNotFoundException)
			{
				Toast.MakeText(activity, "Dropbox is not installed on this device.", ToastLength.Long).Show();
			}
		}
	}
}
