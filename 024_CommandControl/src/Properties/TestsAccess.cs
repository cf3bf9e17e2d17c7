// The tests (tests/Classic) run the walk test's form, router and controller as the command and control view does.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
