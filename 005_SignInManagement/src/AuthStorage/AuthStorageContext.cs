using Microsoft.EntityFrameworkCore;

namespace SignInManagement.AuthStorage;

/// <summary>
/// The sign-in database: users, their sessions, refresh tokens and token families, navigations loaded lazily.
/// </summary>
public class AuthStorageContext : DbContext
{
    private readonly string _connectionString;

    public DbSet<Entities.User> Users { get; set; }
    public DbSet<Entities.Session> Sessions { get; set; }
    public DbSet<Entities.RefreshToken> RefreshTokens { get; set; }
    public DbSet<Entities.TokenFamily> TokenFamilies { get; set; }

    public AuthStorageContext(string connectionString)
    {
        _connectionString = connectionString;
    }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.UseLazyLoadingProxies().UseSqlite(_connectionString);
    }

    /// <summary>
    /// A session's user and a token's family are added with them; where one is stored already, it is
    /// updated instead of added again.
    /// </summary>
    public override int SaveChanges(bool acceptAllChangesOnSuccess)
    {
        foreach (var entry in ChangeTracker.Entries<Entities.User>().Where(p => p.State == EntityState.Added).ToList())
        {
            if (Users.AsNoTracking().Any(p => p.Id == entry.Entity.Id))
                entry.State = EntityState.Modified;
        }

        foreach (var entry in ChangeTracker.Entries<Entities.TokenFamily>().Where(p => p.State == EntityState.Added).ToList())
        {
            if (TokenFamilies.AsNoTracking().Any(p => p.Uid == entry.Entity.Uid))
                entry.State = EntityState.Modified;
        }

        return base.SaveChanges(acceptAllChangesOnSuccess);
    }
}
