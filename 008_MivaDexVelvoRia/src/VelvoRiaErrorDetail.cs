using System.Collections.Generic;

namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Represents detail information of Open errors when AutoSwitchInterface.
    /// </summary>
    public class VelvoRiaErrorDetail
    {
        private Dictionary<InterfaceType, VelvoRiaException> _autoSwitchInterfaceOpenErrors;

        /// <summary>
        /// Shows the errors of the interface types that failed to be opened by the AutoSwitchInterface feature.
        /// </summary>
        public Dictionary<InterfaceType, VelvoRiaException> AutoSwitchInterfaceOpenErrors { get => _autoSwitchInterfaceOpenErrors; internal set => _autoSwitchInterfaceOpenErrors = value; }
    }
}
