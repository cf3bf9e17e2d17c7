// The test project (tests/Ixrirel) checks the part's internal rules directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
