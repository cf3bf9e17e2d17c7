// The test project (tests/GUIClient) drives the client through its own registrations and forms.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
