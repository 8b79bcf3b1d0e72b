// Stand-in of MonoCross.Droid: the Android container and the fragment view base.
using System;
using Android.Content;
using MonoCross.Navigation;

namespace MonoCross.Droid
{
	public class MXDroidContainer : MXContainer
	{
		/// <summary>Set by the activity that shows views; receives the view type to show, on the main thread.</summary>
		public static Action<Type> NavigationHandler { get; set; }

		protected MXDroidContainer(MXApplication app, Context context) : base(app) { Context = context; }
		public Context Context { get; private set; }

		public static void Initialize(MXApplication app, Context context) { InitializeContainer(new MXDroidContainer(app, context)); }

		protected override void ShowView(Type viewType, IMXView view)
		{
			Android.Host.AndroidHost.Post(() =>
			{
				if (view != null) view.Render();
				var handler = NavigationHandler;
				if (handler != null) handler(viewType);
			});
		}
	}

	public abstract class MXFragmentView<T> : Android.App.Fragment, IMXView
	{
		T model;
		/// <summary>The model set on this view, else the one its controller loaded last.</summary>
		public T Model
		{
			get
			{
				object o;
				if (model == null && MXContainer.Instance != null)
					lock (MXContainer.Instance.ViewModels)
						if (MXContainer.Instance.ViewModels.TryGetValue(typeof(T), out o)) model = (T)o;
				return model;
			}
			set { model = value; }
		}
		public string Title { get; set; }
		public Type ModelType { get { return typeof(T); } }
		public object GetModel() { return Model; }
		public void SetModel(object model) { Model = (T)model; }
		public virtual void Render() { }
	}
}
