/*
 * Describes a user's provisioning state as two read-only flags, plus a settable secret, counter,
 * phone number, URL and OTP switch.
 */
namespace WELVALIA.Management.ADUC.Provisioning
{
    public interface IUserProvisioningInfo
    {
        bool IsProvisioned { get; }
        bool IsOTPEnabled { get; set; }
        bool HasValidated { get; }
        string SharedSecret { get; set; }
        long Counter { get; set; }
        string PhoneNumber { get; set; }
        string ProvisioningURL { get; set; }
    }
}
