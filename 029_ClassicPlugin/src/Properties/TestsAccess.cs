// The tests (tests/Classic) call the plug-in's internal services as the host does.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
