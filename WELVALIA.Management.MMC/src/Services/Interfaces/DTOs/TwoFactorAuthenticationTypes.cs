/*
 * Flags enum of single bits: Application | TextMessage is 3, and None (0) means no method.
 */
using System;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [Flags]
    public enum TwoFactorAuthenticationTypes
    {
        None = 0,

        Application = 1,
        TextMessage = 2,
        HardToken = 4,
        WhiteListed = 8,
        ApplicationPush = 16,
        MRKOnly = 32,
        FIDO = 64
    }
}
