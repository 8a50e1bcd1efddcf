/*
 * Decodes one status byte from a WLAN setting service into four flags: infrastructure mode, wired
 * LAN connected, WLAN disabled, and access-point connection succeeded. The class is marked for
 * data-contract serialization under the names given in its DataMember attributes. The constructor
 * tests each flag at a bit position taken from ResponseConstants, and ToString uses the shared
 * object formatter.
 */
using System.Runtime.Serialization;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.WlanSetting
{
    /// <summary>
    /// Only members marked DataMember are serialized, each under its explicit name. For example,
    /// IsAPConnectionSucceeded is written as isAPConnectionSucceeded, while the backing fields are
    /// left out.
    /// </summary>
    [DataContract]
    // ReSharper disable once InconsistentNaming
    internal class WLanSettingServiceStatus
    {
        private bool _isInfrastructureMode;

        /// <summary>
        /// Infrastructure(true) or Ad-hoc(false) (Wired LAN is always Infrastructure)
        /// </summary>
        [DataMember(Name = "isInfrastructureMode")]
        public bool IsInfrastructureMode
        {
            get { return _isInfrastructureMode; }
            set { _isInfrastructureMode = value; }
        }

        private bool _isConnectedWiredLan;

        /// <summary>
        /// LAN physically connected? (true) or not? (false)
        /// </summary>
        [DataMember(Name = "isConnectedWiredLan")]
        public bool IsConnectedWiredLan
        {
            get { return _isConnectedWiredLan; }
            set { _isConnectedWiredLan = value; }
        }

        private bool _isWlanDisabled;

        /// <summary>
        /// Wireless LAN Disabled: normally "false"
        /// </summary>
        [DataMember(Name = "isWlanDisabled")]
        public bool IsWlanDisabled
        {
            get { return _isWlanDisabled; }
            set { _isWlanDisabled = value; }
        }

        private bool _isApConnectionSucceeded;

        /// <summary>
        /// AP Connection Succeeded? (true) or not? (false) (set in Infrastructure mode)
        /// </summary>
        [DataMember(Name = "isAPConnectionSucceeded")]
        public bool IsAPConnectionSucceeded
        {
            get { return _isApConnectionSucceeded; }
            set { _isApConnectionSucceeded = value; }
        }

        /// <summary>
        /// Each property is read independently from the same byte, so any combination of the four
        /// bits is accepted. The bit positions come from ResponseConstants, not from literals here.
        /// </summary>
        public WLanSettingServiceStatus(byte @byte)
        {
            // The public setters still let these values be changed after decoding, for example
            // when an instance is populated by data-contract deserialization.
            IsInfrastructureMode = ByteFlagExtensions.HasFlag(@byte, ResponseConstants.BitPositionOfIsInfrastructureMode);
            IsConnectedWiredLan = ByteFlagExtensions.HasFlag(@byte, ResponseConstants.BitPositionOfIsConnectedWiredLan);
            IsWlanDisabled = ByteFlagExtensions.HasFlag(@byte, ResponseConstants.BitPositionOfIsWlanDisabled);
            IsAPConnectionSucceeded = ByteFlagExtensions.HasFlag(@byte, ResponseConstants.BitPositionOfIsAPConnectionSucceeded);
        }

        public override string ToString()
        {
            return ObjectFormatter.ObjectToString(this);
        }
    }
}
