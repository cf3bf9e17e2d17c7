/*
 * Extends the application database initializer with provider and connection string getters, plus a
 * try-style lookup.
 */
using DatabaseProvider;
using RalroLin.Api;

internal interface IDatabaseProviderInitializer : IApplicationDatabaseInitializer
{
    DBProvider GetProvider();
    string GetConnectionString();
    bool TryGetDatabaseProvider(out DBProvider provider);
}
