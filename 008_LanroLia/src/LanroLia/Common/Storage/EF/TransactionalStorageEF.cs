using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Common.Storage.EF
{
    /// <summary>
    /// Object storage over an EF Core context: every call works on a context of its own, and each
    /// change is committed as one transaction. Loaded objects keep their context, so virtual
    /// navigations still load lazily after the call returns.
    /// </summary>
    public abstract class TransactionalStorageEF<TContext> where TContext : DbContext
    {
        protected readonly string _connectionString;

        protected TransactionalStorageEF(string connectionString)
        {
            _connectionString = connectionString;
        }

        protected abstract TContext CreateDbContext();

        public IEnumerable<T> LoadObjects<T>() where T : class
        {
            return CreateDbContext().Set<T>().ToList();
        }

        public T LoadObject<T>(object id) where T : class
        {
            return CreateDbContext().Set<T>().Find(id);
        }

        public T SaveObject<T>(T obj) where T : class
        {
            Commit(context => context.Add(obj));
            return obj;
        }

        public T UpdateObject<T>(T obj) where T : class
        {
            Commit(context => context.Update(obj));
            return obj;
        }

        public void RemoveObject<T>(object id) where T : class
        {
            Commit(context =>
            {
                var obj = context.Set<T>().Find(id);
                if (obj != null)
                {
                    context.Remove(obj);
                }
            });
        }

        private void Commit(System.Action<TContext> change)
        {
            using var context = CreateDbContext();
            using var transaction = context.Database.BeginTransaction();
            change(context);
            context.SaveChanges();
            transaction.Commit();
        }
    }
}
