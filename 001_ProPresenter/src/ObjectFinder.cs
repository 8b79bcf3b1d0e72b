using System;
using System.Collections.Generic;

namespace ProPresenter
{
	/// <summary>
	/// Look-ups and edits in the mobile database (DatabaseFile, set by App with the folders).
	/// </summary>
	public class ObjectFinder
	{
		public static readonly ObjectFinder Instance = new ObjectFinder();
		public static string DatabaseFile;

		// issue 6: all members below read or write the mobile database.
		public List<LandscapeFavObject> GetFavoriteObjects() { throw new NotImplementedException(); }
		public bool GetObjectData(ObjectsDataItem item, int nObjectID, string sName) { throw new NotImplementedException(); }
		public bool GetInfoData(InfoDataItem item) { throw new NotImplementedException(); }
		public bool EditPrice(int nObjectID, string sName, string sPrice) { throw new NotImplementedException(); }
		public bool EditDescription(int nObjectID, string sName, string sDescription) { throw new NotImplementedException(); }
		public bool EditSize(int nObjectID, string sName, string sSize) { throw new NotImplementedException(); }
		public bool EditSymbolID(int nObjectID, string sSymbolName, int nSymbolID) { throw new NotImplementedException(); }
		public bool DeleteSymbol(int nObjectID) { throw new NotImplementedException(); }
		public bool CreateSymbol(int nObjectID, int nSymbolID) { throw new NotImplementedException(); }
		public List<HttpCategories> GetCategories() { throw new NotImplementedException(); }
		public List<LandscapeObject> GetObjects(int nSubCategoryID) { throw new NotImplementedException(); }
		public List<LandscapeObject> FindObjects(string sName) { throw new NotImplementedException(); }
		public bool GetObjectInfo(ObjectsInfoItem item, int nObjectID) { throw new NotImplementedException(); }
	}
}
