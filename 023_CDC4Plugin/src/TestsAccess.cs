// The test project (tests/) drives the plug-in's managers the way the plug-in class registers them.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
