using System;

namespace LanroLia.Utils
{
    /// <summary>
    /// One lazily built instance of T, made through T's private parameterless constructor.
    /// </summary>
    public abstract class Singleton<T> where T : class
    {
        private static readonly Lazy<T> _instance =
            new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), nonPublic: true));

        public static T Instance => _instance.Value;
    }
}
