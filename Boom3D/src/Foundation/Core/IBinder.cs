namespace Foundation.Core
{
    /// <summary>
    /// Registers types with the service container.
    /// </summary>
    public interface IBinder
    {
        /// <summary>
        /// Maps TInterface to TImplementation: one shared instance when singleton is true, a new
        /// instance on every request otherwise.
        /// </summary>
        void Bind<TInterface, TImplementation>(bool singleton) where TImplementation : TInterface;

        /// <summary>
        /// Registers T as its own single shared instance.
        /// </summary>
        void BindSingleton<T>();

        /// <summary>
        /// Registers T as itself, created anew on every request.
        /// </summary>
        void BindToSelf<T>();
    }
}
