// DataManMS speaks the same VNP protocol as DataMan, its older client: the password coding and the
// byte/struct conversions, the XML bodies (XMLHelper) and the search reply record are DataMan's.
global using Encrypt = DataMan.Utility.Encrypt;
global using ObjectByteArrayConverter = DataMan.Utility.ObjectByteArrayConverter;
global using static DataMan.Utility.ObjectByteArrayConverter;
global using XMLHelper = DataMan.Utility.XMLHelper;
global using XMLHelperEx = DataMan.Utility.XMLHelperEx;
global using VNP_SEARCH_ITEM = DataMan.Structs.VNP_SEARCH_ITEM;
