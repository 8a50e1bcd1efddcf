using System;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    /// <summary>
    /// TemplateExtensionParameter
    /// </summary>
    public class TemplateExtensionParameter
    {
        private bool _enableArrayFieldData;

        /// <summary>
        /// Enable Array field data
        /// </summary>
        public bool EnableArrayFieldData
        {
            get => _enableArrayFieldData;
            private set => _enableArrayFieldData = value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TemplateExtensionParameter()
        {
        }

        /// <summary>
        /// SetEnableArrayFieldData
        /// </summary>
        /// <param name="enableArrayFieldData">Enable Array field data</param>
        public TemplateExtensionParameter SetEnableArrayFieldData(bool enableArrayFieldData)
        {
            EnableArrayFieldData = enableArrayFieldData;
            return this;
        }
    }
}
