using System.Runtime.CompilerServices;

// No ThemeInfo attribute: under Mono, which has no WPF, an assembly attribute of a WPF type makes
// the runtime abort when it reads this assembly's friend list. Themes/Generic.xaml is merged by
// the views and windows that host the controls instead.
[assembly: InternalsVisibleTo("Tests")]
