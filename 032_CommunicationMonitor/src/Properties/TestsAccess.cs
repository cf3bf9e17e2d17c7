// The monitor's forms and helpers are internal; tests/Monitor drives them.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
