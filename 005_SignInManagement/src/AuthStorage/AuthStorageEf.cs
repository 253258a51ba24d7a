/*
 * Opens the sign-in database through the context and creates its schema before first use. A null
 * or empty connection string is replaced by a SQLite file in the application's base directory.
 */
using LanroLia.Common.Storage.EF;

namespace SignInManagement.AuthStorage;

public class AuthStorageEf : TransactionalStorageEF<AuthStorageContext>
{
    /// <summary>
    /// Used beside the assembly when the connection string is empty.
    /// </summary>
    private const string DataBaseFileName = "AuthStorage.db";

    private static readonly string _defaultConnectionString =
        "Filename = " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DataBaseFileName);

    public AuthStorageEf(string connectionString)
        : base(string.IsNullOrEmpty(connectionString) ? _defaultConnectionString : connectionString)
    {
        // EnsureCreated leaves a database that already exists as it is.
        using var context = CreateDbContext();
        context.Database.EnsureCreated();
    }

    protected override AuthStorageContext CreateDbContext()
    {
        return new AuthStorageContext(_connectionString);
    }
}
