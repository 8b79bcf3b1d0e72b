-- The mobile database (ObjectFinder): the catalogue, the plan's favourite plants with their symbols, the info row.
-- Plant categories keep the plant types' ids: 1 trees, 2 tall shrubs, 3 perennials.
CREATE TABLE Categories (CategoryID INTEGER PRIMARY KEY, Name TEXT NOT NULL);
CREATE TABLE SubCategories (SubCategoryID INTEGER PRIMARY KEY, CategoryID INTEGER NOT NULL REFERENCES Categories, Name TEXT NOT NULL);
CREATE TABLE Objects (
	ObjectID INTEGER PRIMARY KEY,
	PictureID INTEGER NOT NULL DEFAULT 0,
	SubCategoryID INTEGER NOT NULL REFERENCES SubCategories,
	CommonName TEXT NOT NULL,
	BotanicalName TEXT, MobileName TEXT, Zone TEXT, Size TEXT, Price TEXT,
	Color TEXT, Soil TEXT, Description TEXT, TypicalHeight TEXT, MaximumHeight TEXT, Width TEXT,
	ImageContributor TEXT, ContributorWebSite TEXT,
	ThumbnailUrl TEXT, ImageUrl TEXT);
CREATE TABLE Favorites (ObjectID INTEGER PRIMARY KEY REFERENCES Objects);
-- SymbolID: a raw resource id chosen in the app; 0 means SymbolName names the raw resource.
CREATE TABLE Symbols (ObjectID INTEGER PRIMARY KEY REFERENCES Objects, SymbolID INTEGER NOT NULL DEFAULT 0, SymbolName TEXT);
CREATE TABLE Info (Company TEXT, Address1 TEXT, Address2 TEXT, City TEXT, State TEXT, Zip TEXT, Phone TEXT, Salesperson TEXT, Version TEXT);
