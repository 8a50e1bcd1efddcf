namespace MivaDex.VelvoRia.Internal.Util
{
    /// <summary>
    /// A Singleton Pattern Class.
    /// </summary>
    internal class Singleton<T0> where T0 : class, new()
    {
        static private volatile T0 instance;
        static private readonly object mSync = new object();

        /// <summary>
        /// A Singleton Pattern Class Constructor.
        /// </summary>
        protected Singleton()
        {
        }

        /// <summary>
        /// A Singleton Pattern Class Instance Property.
        /// </summary>
        public static T0 Instance
        {
            get
            {
                // This is double-checked locking. The unlocked test skips the lock once the
                // instance exists. The test inside the lock stops two threads from each creating
                // an instance. volatile makes the stored instance visible to other threads.
                if (instance == null)
                {
                    lock (mSync)
                    {
                        if (instance == null)
                        {
                            instance = new T0();

                        }
                    }
                }
                return instance;
            }

        }

    }
}
