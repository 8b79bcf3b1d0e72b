// Stand-in of MonoCross.Navigation: application, navigation map, controllers, view map and container.
using System;
using System.Collections.Generic;

namespace MonoCross.Navigation
{
	public static class ViewPerspective
	{
		public const string Default = "";
		public const string Read = "";
	}

	public class MXViewPerspective
	{
		public MXViewPerspective(Type modelType, string perspective) { ModelType = modelType; Perspective = perspective ?? ViewPerspective.Default; }
		public Type ModelType { get; private set; }
		public string Perspective { get; private set; }
		public override bool Equals(object obj) { var o = obj as MXViewPerspective; return o != null && o.ModelType == ModelType && o.Perspective == Perspective; }
		public override int GetHashCode() { return (ModelType == null ? 0 : ModelType.GetHashCode()) ^ Perspective.GetHashCode(); }
	}

	public interface IMXView
	{
		Type ModelType { get; }
		object GetModel();
		void SetModel(object model);
		void Render();
	}

	public interface IMXController
	{
		Dictionary<string, string> Parameters { get; set; }
		Type ModelType { get; }
		object GetModel();
		string Load(Dictionary<string, string> parameters);
	}

	public abstract class MXController<T> : IMXController
	{
		public T Model { get; set; }
		public Dictionary<string, string> Parameters { get; set; }
		public Type ModelType { get { return typeof(T); } }
		public object GetModel() { return Model; }
		public abstract string Load(Dictionary<string, string> parameters);
	}

	public class MXNavigation
	{
		public MXNavigation(string pattern, IMXController controller, Dictionary<string, string> parameters)
		{
			Pattern = pattern; Controller = controller; Parameters = parameters ?? new Dictionary<string, string>();
		}
		public string Pattern { get; private set; }
		public IMXController Controller { get; private set; }
		public Dictionary<string, string> Parameters { get; private set; }

		/// <summary>Matches "a/{b}/c" against a url; on success returns the fixed plus the {named} parameters, else null.</summary>
		public Dictionary<string, string> Match(string url)
		{
			var pp = Pattern.Split('/');
			var up = (url ?? "").Split('/');
			if (pp.Length != up.Length) return null;
			var result = new Dictionary<string, string>(Parameters);
			for (int i = 0; i < pp.Length; i++)
			{
				if (pp[i].StartsWith("{") && pp[i].EndsWith("}")) result[pp[i].Substring(1, pp[i].Length - 2)] = Uri.UnescapeDataString(up[i]);
				else if (!string.Equals(pp[i], up[i], StringComparison.OrdinalIgnoreCase)) return null;
			}
			return result;
		}
	}

	public class NavigationList : List<MXNavigation>
	{
		public void Add(string pattern, IMXController controller) { Add(pattern, controller, null); }
		public void Add(string pattern, IMXController controller, Dictionary<string, string> parameters) { Add(new MXNavigation(pattern, controller, parameters)); }

		public MXNavigation MatchUrl(string url, out Dictionary<string, string> parameters)
		{
			foreach (var n in this)
				if ((parameters = n.Match(url)) != null) return n;
			parameters = null;
			return null;
		}
	}

	public abstract class MXApplication
	{
		protected MXApplication() { NavigationMap = new NavigationList(); }
		public NavigationList NavigationMap { get; private set; }
		public string Title { get; set; }
		public virtual void OnAppLoad() { }
	}

	public class MXViewMap
	{
		readonly Dictionary<MXViewPerspective, Type> types = new Dictionary<MXViewPerspective, Type>();
		readonly Dictionary<MXViewPerspective, IMXView> views = new Dictionary<MXViewPerspective, IMXView>();

		public void Add(MXViewPerspective perspective, Type viewType) { lock (this) types[perspective] = viewType; }
		public void Add(MXViewPerspective perspective, IMXView view) { lock (this) { views[perspective] = view; types[perspective] = view.GetType(); } }

		public Type GetViewType(MXViewPerspective perspective)
		{
			Type t;
			lock (this)
				return perspective != null && (types.TryGetValue(perspective, out t)
					|| types.TryGetValue(new MXViewPerspective(perspective.ModelType, ViewPerspective.Default), out t)) ? t : null;
		}

		/// <summary>The registered view instance for the perspective, or null when only a view type was registered.</summary>
		public IMXView GetView(MXViewPerspective perspective)
		{
			IMXView v;
			lock (this) return perspective != null && views.TryGetValue(perspective, out v) ? v : null;
		}

		public MXViewPerspective GetViewPerspectiveForViewType(Type viewType)
		{
			lock (this)
				foreach (var kv in types)
					if (kv.Value == viewType) return kv.Key;
			return null;
		}
	}

	public abstract class MXContainer
	{
		public static MXContainer Instance { get; protected set; }

		protected MXContainer(MXApplication app) { App = app; Views = new MXViewMap(); ViewModels = new Dictionary<Type, object>(); }
		public MXApplication App { get; private set; }
		public MXViewMap Views { get; private set; }
		/// <summary>The last model loaded for each model type; views read their model from here.</summary>
		public Dictionary<Type, object> ViewModels { get; private set; }

		protected static void InitializeContainer(MXContainer container)
		{
			Instance = container;
			container.App.OnAppLoad();
		}

		public static void AddView<TModel>(Type viewType) { AddView<TModel>(viewType, ViewPerspective.Default); }
		public static void AddView<TModel>(Type viewType, string perspective) { Instance.Views.Add(new MXViewPerspective(typeof(TModel), perspective), viewType); }
		public static void AddView<TModel>(IMXView view) { AddView<TModel>(view, ViewPerspective.Default); }
		public static void AddView<TModel>(IMXView view, string perspective) { Instance.Views.Add(new MXViewPerspective(typeof(TModel), perspective), view); }

		public static void Navigate(string url) { Navigate(null, url, null); }
		public static void Navigate(object fromView, string url) { Navigate(fromView, url, null); }

		/// <summary>Maps the url to its controller, loads it, and shows the view registered for its model.</summary>
		public static void Navigate(object fromView, string url, Dictionary<string, string> parameters)
		{
			var container = Instance;
			if (container == null) return;
			Dictionary<string, string> p;
			var nav = container.App.NavigationMap.MatchUrl(url, out p);
			if (nav == null) throw new ArgumentException("No controller is mapped to the url: " + url);
			if (parameters != null)
				foreach (var kv in parameters) p[kv.Key] = kv.Value;
			container.LoadController(fromView, nav.Controller, p);
		}

		protected virtual void LoadController(object fromView, IMXController controller, Dictionary<string, string> parameters)
		{
			controller.Parameters = parameters;
			string perspective = controller.Load(parameters);
			object model = controller.GetModel();
			lock (ViewModels) ViewModels[controller.ModelType] = model;
			var vp = new MXViewPerspective(controller.ModelType, perspective);
			var view = Views.GetView(vp);
			if (view != null) view.SetModel(model);
			var viewType = Views.GetViewType(vp);
			if (viewType == null) throw new InvalidOperationException("No view is registered for " + controller.ModelType);
			ShowView(viewType, view);
		}

		protected abstract void ShowView(Type viewType, IMXView view);
	}
}
