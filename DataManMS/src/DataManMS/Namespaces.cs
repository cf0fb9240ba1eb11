// Namespaces the DataManMS files name in their usings without using a type of them (the XML schema
// classes of schedules, files, master data and collections, and the library's exceptions and property
// classes); declared so the usings resolve.
namespace DataManMS.Exceptions { }
namespace DataManMS.PropertyClass { }
namespace DataManXML.Schedule { }
namespace DataManXML.Files { }
namespace DataManXML.DataMaster { }
namespace DataManXML.Collections { }
