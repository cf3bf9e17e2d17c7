// tests/Monitor and tests/GUIClient connect services from behind Init's licence check.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
