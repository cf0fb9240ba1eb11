using System.Runtime.CompilerServices;

// The tests check MediaSession's and MediaCenter's rules directly.
[assembly: InternalsVisibleTo("DeviceMan.Tests")]
