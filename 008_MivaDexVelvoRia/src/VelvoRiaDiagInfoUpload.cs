namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Entrance to manage sending diagnostic information.
    /// </summary>
    public class VelvoRiaDiagInfoUpload
    {
        private static readonly object _mutex = new object();
        private static volatile VelvoRiaDiagInfoUpload _instance;

        internal static bool Enabled
        {
            get => _isEnabled;
            private set => _isEnabled = value;
        }
        private static bool _isEnabled = true;

        /// <summary>
        /// The instance of <see cref="VelvoRiaDiagInfoUpload" />.
        /// </summary>
        public static VelvoRiaDiagInfoUpload Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_mutex)
                    {
                        if (null == _instance)
                        {
                            _instance = new VelvoRiaDiagInfoUpload();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Gets or sets whether the output destination currently available is enabled.
        /// Default value is true.
        /// </summary>
        public bool IsEnabled { get => Enabled; set => Enabled = value; }
    }
}
