// The test project (tests/) reaches the configuration table loader's reader behind the connection's stops.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
