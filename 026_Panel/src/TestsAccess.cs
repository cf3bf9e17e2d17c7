// The tests (tests/Classic) record the event log upload's buffer as the upload does.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
