/*
 * Authentication protocol choices, Plaintext or MsChapV2, numbered zero and one.
 */
namespace WELVALIA.Services.Interfaces
{
    public enum AuthProtocolType
    {
        Plaintext,
        MsChapV2
    }
}
