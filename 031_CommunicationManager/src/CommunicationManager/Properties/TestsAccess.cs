// The test project (tests/) drives the service's parts the way IocConfiguration joins them.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
