// The tests (tests/Classic) check the configuration editor's value rules, which are internal.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
