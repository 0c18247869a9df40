/*
 * Records which second-factor methods are on as five flags, and carries a count of enabled methods
 * so that methods unknown to this build are not lost on a round trip. When serialized, the private
 * EnabledCount data member is set to the known flags plus any remembered unknown ones. When
 * deserialized, the part of the received count that the known flags do not explain is kept in
 * UnknownEnabledCount and added back to every later count. HasAnyEnabled and the filter for older
 * components read that combined count. AuthenticationTypes_Optional mirrors the flags as nullable
 * values.
 */
using WELVALIA.Services.Interfaces.DTOs;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using SwaggerWcf.Attributes;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    [DataContract]
    public class AuthenticationTypes
    {
        /// <summary>
        /// Runs just before serialization, so the count that is sent matches the flags at that
        /// moment plus the preserved unknown part.
        /// </summary>
        [OnSerializing]
        internal void FillEnabledCount(StreamingContext context)
        {
            EnabledCount = GetCurrentEnabledCount();
        }
        /// <summary>
        /// Runs after deserialization, while UnknownEnabledCount still holds its default of zero,
        /// so the subtraction yields only the excess. Example: a peer sends EnabledCount 6 with
        /// Sms, SoftTokens, HardTokens and FIDO true, and 6 - 4 gives UnknownEnabledCount 2. A
        /// missing count leaves it at zero.
        /// </summary>
        [OnDeserialized]
        internal void FillUnknown(StreamingContext context)
        {
            if (EnabledCount.HasValue)
            {
                UnknownEnabledCount = EnabledCount.Value - GetCurrentEnabledCount();
            }
        }

        [DataMember]
        [Description("Authentication type: SMS.")]
        public bool Sms { get; set; }
        [DataMember]
        [Description("Authentication type: mobile application OTP.")]
        public bool SoftTokens { get; set; }
        [DataMember]
        [Description("Authentication type: mobile application push.")]
        public bool SoftTokensPush { get; set; }
        [DataMember]
        [Description("Authentication type: hard token.")]
        public bool HardTokens { get; set; }
        [DataMember]
        [Description("Authentication type: FIDO.")]
        public bool FIDO { get; set; }
        [DataMember]
        [Description("Count of enabled authentication types")]
        private int? EnabledCount { get; set; }
        private int UnknownEnabledCount { get; set; }

        public override string ToString()
        {
            return $"Sms={Sms}, SoftTokens={SoftTokens}, SoftTokensPush={SoftTokensPush}, HardTokens={HardTokens}, FIDO={FIDO}, Unknown count={UnknownEnabledCount}";
        }

        /// <summary>
        /// ORs the matching TwoFactorAuthenticationTypes value for each true flag. All flags false
        /// gives None, and the unknown count has no counterpart in the enum, so it is dropped.
        /// </summary>
        public TwoFactorAuthenticationTypes ToOldTwoFactorAuthenticationTypesEnum()
        {
            TwoFactorAuthenticationTypes types = TwoFactorAuthenticationTypes.None;
            if (Sms)
            {
                types |= TwoFactorAuthenticationTypes.TextMessage;
            }
            if (SoftTokens)
            {
                types |= TwoFactorAuthenticationTypes.Application;
            }
            if (SoftTokensPush)
            {
                types |= TwoFactorAuthenticationTypes.ApplicationPush;
            }
            if (HardTokens)
            {
                types |= TwoFactorAuthenticationTypes.HardToken;
            }
            if (FIDO)
            {
                types |= TwoFactorAuthenticationTypes.FIDO;
            }
            return types;
        }

        private int GetCurrentEnabledCount()
        {
            int toReturn = 0;
            if (Sms)
            {
                toReturn++;
            }
            if (SoftTokens)
            {
                toReturn++;
            }
            if (SoftTokensPush)
            {
                toReturn++;
            }
            if (HardTokens)
            {
                toReturn++;
            }
            if (FIDO)
            {
                toReturn++;
            }
            // Ensure that unknown EnabledCount is kept if any
            toReturn += UnknownEnabledCount;
            return toReturn;
        }

        public bool HasAnyEnabled()
        {
            return GetCurrentEnabledCount() > 0;
        }

        /// <summary>
        /// MemberwiseClone copies every field, including both private counts, and all of them are
        /// value types, so the copy's flags can be changed without touching this instance.
        /// </summary>
        public AuthenticationTypes Clone()
        {
            return (AuthenticationTypes)MemberwiseClone();
        }

        /// <summary>
        /// Adjusts the flags for a component that cannot handle push or FIDO. A profile with
        /// nothing enabled is left as it is; otherwise the unsupported flags are cleared, and
        /// SoftTokens is turned on if nothing is left. Example: only FIDO is on and supportsFido is
        /// false, so FIDO is cleared, the count drops to 0 and SoftTokens becomes true.
        /// </summary>
        public void FilterAuthenticationTypesForOldComponents(bool supportsPush, bool supportsFido)
        {
            if (!HasAnyEnabled())
            {
                return;
            }
            if (!supportsPush)
            {
                SoftTokensPush = false;
            }
            if (!supportsFido)
            {
                FIDO = false;
            }
            // The count includes UnknownEnabledCount, so a nonzero unknown part prevents the
            // SoftTokens fallback.
            if (!HasAnyEnabled())
            {
                SoftTokens = true;
            }
        }
    }
    /// <summary>
    /// Nullable copy of the five flags, where null stays distinct from false.
    /// </summary>
    [DataContract]
    public class AuthenticationTypes_Optional
    {
        [DataMember]
        [Description("Authentication type: SMS.")]
        public bool? Sms { get; set; }
        [DataMember]
        [Description("Authentication type: mobile application OTP.")]
        public bool? SoftTokens { get; set; }
        [DataMember]
        [Description("Authentication type: mobile application push.")]
        public bool? SoftTokensPush { get; set; }
        [DataMember]
        [Description("Authentication type: hard token.")]
        public bool? HardTokens { get; set; }
        [DataMember]
        [Description("Authentication type: FIDO.")]
        public bool? FIDO { get; set; }
    }
}
